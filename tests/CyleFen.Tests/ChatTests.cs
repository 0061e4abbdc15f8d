/*
 * Drives the chat pages through a signed-in session: the dialog list with cut previews and paging,
 * the refresh count, one conversation with date separators and paging, sending, and the poll that
 * finds new messages. Each test starts from a fresh install, taps through the app by commands, and
 * checks the screen text, the toasts on the console, or the server's `Data` lists directly.
 */
using System.Globalization;
using CyleFen.Server;
using Xunit;

namespace CyleFen.Tests;

public class ChatTests : AppTest
{
    /// <summary>
    /// Every seeded password is the login followed by "123"; this signs in on a fresh install and
    /// returns the dialog list reached from the menu.
    /// </summary>
    string OpenChat(string login)
    {
        SignIn(login, login + "123");
        return Run("menu", "tap ЧАТ");
    }

    [Fact]
    public void Chat_list_cuts_previews_names_the_developers_and_opens_a_conversation()
    {
        var screen = OpenChat("ivanov");

        // A short preview is shown whole, while a longer one is cut and ends in "..."; the
        // developers' dialog has a fixed title in place of a user's name.
        Assert.Contains("1. Петров Пётр Сергеевич | И не опаздывайте.", screen);
        Assert.Contains("2. Разработчики приложения | Добро пожаловать в мобильное приложе...", screen);
        Assert.Contains("3. Соколова Мария Ивановна | Мария Ивановна, можно ли пересда...", screen);
        // Three dialogs fit on one page, so the load-more button is not drawn at all.
        Assert.DoesNotContain("[button Загрузить еще]", screen);
        Assert.StartsWith("== Петров Пётр Сергеевич ==", Run("row 1"));
    }

    [Fact]
    public void More_than_ten_dialogs_load_in_full_on_request()
    {
        var screen = OpenChat("petrov");

        // This account has more than ten dialogs: the first page stops at row 10, and after
        // load-more row 11 appears and the button goes away.
        Assert.Contains("10. ", screen);
        Assert.DoesNotContain("11. ", screen);
        screen = Run("tap Загрузить еще");
        Assert.Contains("11. Алексеев Денис", screen);
        Assert.DoesNotContain("[button Загрузить еще]", screen);
    }

    [Fact]
    public void Refresh_tells_how_many_senders_wait_with_new_messages()
    {
        OpenChat("ivanov");
        // The toast counts the senders with waiting messages and picks the Russian word form by
        // number: 2 gives "сообщения", 1 gives "сообщение", and none gives a separate text.
        Run("tap Обновить");
        Assert.Contains("[toast] У вас 2 новых сообщения.", Device.ToString());

        OpenChat("orlov");
        Run("tap Обновить");
        Assert.Contains("[toast] У вас 1 новое сообщение.", Device.ToString());

        SignInWithGroup(1);
        Run("menu", "tap ЧАТ", "tap Обновить");
        Assert.Contains("[toast] Нет новых сообщений", Device.ToString());
    }

    [Fact]
    public void A_conversation_has_date_separators_and_loads_ten_more()
    {
        OpenChat("ivanov");
        // A conversation opens on its latest messages, with a date row before each day's messages
        // and the time after a leading space.
        var screen = Run("row 1");

        Assert.Contains("1. 02 Декабря 2026 г.\n2.  14:30 | Когда можно сдать лабораторную работу? Напоминаю: в среду, не забудьте отчёт.", screen);
        Assert.Contains("[button Загрузить 10 сообщений]", screen);
        // The older page is added above, so the earliest day's date row becomes row 1; the button
        // is then no longer shown.
        screen = Run("tap Загрузить 10 сообщений");
        Assert.Contains("1. 01 Декабря 2026 г.\n2.  09:25 | Здравствуйте, Пётр Сергеевич!", screen);
        Assert.DoesNotContain("[button Загрузить 10 сообщений]", screen);
    }

    [Fact]
    public void A_message_is_sent_and_an_empty_one_is_refused()
    {
        OpenChat("ivanov");

        // An empty editor is refused with an alert before anything is sent.
        Assert.Contains("!! Введите сообщение [Ок]", Run("row 3", "tap ic_send_message"));
        var screen = Run("tap Ок", "type TextEditor Можно прийти в четверг?", "tap ic_send_message");
        // The time of day varies, so the new row is matched by pattern: row 4, marked unread, with
        // the current HH:mm.
        Assert.Matches(@"\n4\. Непрочитано \|  \d\d:\d\d \| Можно прийти в четверг\?", screen);
        // The message is stored on the server from the signed-in student's id to the third
        // dialog's id.
        Assert.Contains(Server.Data.Messages, m => m.From == "1001" && m.To == "2002" && m.Body == "Можно прийти в четверг?");
    }

    [Fact]
    public void A_conversation_keeps_its_messages_after_the_details_page_and_a_sent_message()
    {
        SignIn("ivanov", "ivanov123");
        Assert.Contains("19. ", Run("menu", "tap ПРЕПОДАВАТЕЛИ", "row 1", "tap Загрузить 10 сообщений"));

        // Visiting the details page and coming back must not reset the conversation to its latest
        // ten: the oldest date row stays first and the sent message lands at row 21, after the 19
        // rows shown before.
        var screen = Run("tap Дополнительная информация", "back", "type TextEditor Спасибо", "tap ic_send_message");

        Assert.Contains("1. 01 Декабря 2026 г.", screen);
        Assert.Matches(@"\n21\. Непрочитано \|  \d\d:\d\d \| Спасибо", screen);
    }

    [Fact]
    public void The_poll_finds_each_message_that_comes_while_the_conversation_is_open()
    {
        SignIn("ivanov", "ivanov123");
        Run("menu", "tap ПРЕПОДАВАТЕЛИ", "row 3", "tap Дополнительная информация", "back");

        // Adds an unread message (`View` "0") straight to the server's data, stamped with the
        // current time in the server's "yyyy-MM-dd HH:mm:ss" form.
        void Receive(string body) => Server.Data.Messages.Add(new Message
        {
            From = "2003", To = "1001", Body = body, View = "0",
            Datetime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
        });
        Receive("Консультация в пятницу.");
        // Waiting 61 seconds lets the poll find the message, which is announced by an alert.
        Assert.Contains("!! Уведомление: У вас новое сообщение! [Ок]", Run("wait 61"));
        var screen = Run("tap Ок");
        Assert.DoesNotContain("!!", screen);
        Assert.Contains("| Консультация в пятницу.", screen);

        // A second message must be found too, so the poll keeps running after its first find.
        Receive("Аудитория 101.");
        Assert.Contains("!! Уведомление: У вас новое сообщение! [Ок]", Run("wait 61"));
        Assert.Contains("| Аудитория 101.", Run("tap Ок"));
    }
}
