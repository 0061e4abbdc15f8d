/*
 * Checks the pages other than chat and sign-in: contacts, the menu of each role and its unread
 * mark, the update page, the schedule and its cache, teachers and their details, grades, orders,
 * group settings, exit, feedback, and how a failing server answer is shown and reported. Schedule
 * dates are worked out from the current week's Monday, and lesson checks from ISO week parity, so
 * the assertions hold on whatever day the tests run.
 */
using System.Globalization;
using CyleFen.Constants;
using CyleFen.Server;
using Xunit;

namespace CyleFen.Tests;

public class PagesTests : AppTest
{
    /// <summary>
    /// `DayOfWeek` counts Sunday as 0, so (day + 6) % 7 gives the days since Monday: a Sunday gives
    /// 6 and a Monday 0, and subtracting that lands on this week's Monday.
    /// </summary>
    static readonly DateTime Monday = DateTime.Today.AddDays(-(((int)DateTime.Today.DayOfWeek + 6) % 7));

    /// <summary>
    /// Formats the day that many days after Monday as dd.MM.yyyy, as the schedule headings show it;
    /// Day(4) is this week's Friday and Day(-7) the Monday before.
    /// </summary>
    static string Day(int fromMonday) => Monday.AddDays(fromMonday).ToString("dd.MM.yyyy", CultureInfo.InvariantCulture);

    /// <summary>
    /// The seeded lessons alternate by ISO week number, so whether a lesson shows depends on this
    /// parity.
    /// </summary>
    static bool OddWeek(int fromMonday) => ISOWeek.GetWeekOfYear(Monday.AddDays(fromMonday)) % 2 == 1;

    [Fact]
    public void Contacts_page_lists_the_contacts_but_the_filtered_ones()
    {
        Start();
        // The contacts page is reached from the sign-in page, so no sign-in is needed.
        var screen = Run("tap Нет входных данных?");

        // Fields of a contact are joined with " | "; some seeded contacts are filtered out and
        // must never show.
        Assert.Contains("1. Приёмная комиссия | Сидорова Наталья Петровна | ул. Примерная, 1, каб. 105 | +7 (000) 000-01-05 | priem@university.example", screen);
        Assert.Contains("3. Студенческий отдел кадров", screen);
        Assert.DoesNotContain("Библиотека", screen);
        Assert.DoesNotContain("Институт Примеров", screen);
        // Tapping the Vivod label copies the support address, seen on the console as the clipboard
        // line.
        Run("tap Vivod");
        Assert.Contains("[clipboard] support@app.example", Device.ToString());
    }

    [Fact]
    public void Each_role_sees_its_menu_items()
    {
        // `Menu` keeps, in this array's order, only the items that are whole lines of the menu
        // screen, so each expected string checks which items are present, not the order the menu
        // shows them in.
        var items = new[] { "РАСПИСАНИЕ", "ЧАТ", "ПРЕПОДАВАТЕЛИ", "МОИ ОЦЕНКИ", "МОИ ПРИКАЗЫ", "НАСТРОЙКИ" };
        string Menu(string login)
        {
            SignIn(login, login + "123");
            var menu = Run("menu").Split('\n');
            return string.Join(",", items.Where(menu.Contains));
        }

        // The student sees all six items, the teacher only schedule, chat and settings, and the
        // manager only chat and settings.
        Assert.Equal(string.Join(",", items), Menu("ivanov"));
        Assert.Equal("РАСПИСАНИЕ,ЧАТ,НАСТРОЙКИ", Menu("petrov"));
        Assert.Equal("ЧАТ,НАСТРОЙКИ", Menu("orlov"));
    }

    [Fact]
    public void The_chat_item_is_marked_while_new_messages_wait()
    {
        SignIn("ivanov", "ivanov123");
        // The mark image sits on the line right after the chat item while unread messages wait;
        // the two-group student has none waiting.
        Assert.Contains("ЧАТ\n[image ImageNewMessage]", Run("menu"));

        SignInWithGroup(1);
        Assert.DoesNotContain("[image ImageNewMessage]", Run("menu"));
    }

    [Fact]
    public void A_newer_version_on_the_server_opens_the_update_page()
    {
        // A server version above the app's sends sign-in to the update page in place of the
        // schedule.
        Server.Data.Version = "1.0.10";

        Assert.StartsWith("== Необходимо обновить приложение ==", SignIn("ivanov", "ivanov123"));
    }

    [Fact]
    public void Schedule_shows_the_lessons_by_day_over_three_weeks()
    {
        // Sign-in of the one-group student lands on the current week: a heading per weekday with
        // its date, then numbered rows of time, type in parentheses, discipline, teacher, and room
        // with building.
        var screen = SignIn("ivanov", "ivanov123");

        Assert.Contains($"-- Понедельник ({Day(0)})\n1. 09:00-10:30 |  (лекция) | Математический анализ | Петров Пётр Сергеевич | 101 - Главный корпус", screen);
        Assert.Contains($"-- Пятница ({Day(4)})", screen);
        // Each button picks a week relative to today, not a step from the week shown: tapping
        // "Следующая" after "Прошлая" shows +7, not the current week.
        foreach (var (button, week) in new[] { ("Прошлая", -7), ("Следующая", 7), ("Текущая", 0) })
        {
            screen = Run("tap " + button);
            Assert.Contains($"-- Понедельник ({Day(week)})", screen);
            // The programming lesson shows only in odd ISO weeks and the remote history lesson
            // only in even ones.
            Assert.Equal(OddWeek(week), screen.Contains("Программирование | Волков Андрей Николаевич"));
            Assert.Equal(!OddWeek(week), screen.Contains("История (Дистанционно) | Соколова Мария Ивановна | Дистанционно"));
        }
    }

    [Fact]
    public void A_week_without_lessons_says_so()
    {
        SignInWithGroup(1);
        const string empty = "Расписание на данный период не загружено.";

        // Group 1 has lessons only in even weeks, so an odd week shows the empty message.
        Assert.Equal(OddWeek(0), Run("tap Текущая").Contains(empty));
        Assert.Equal(OddWeek(7), Run("tap Следующая").Contains(empty));

        // This lesson has no room, place or type. After it is added, both the current and the
        // previous week show the empty message, although one of them differs in parity from the
        // other and had lessons before.
        Server.Data.Lessons.Add(new Lesson { Id = "9", Discipline = "Консультация", Weekday = "6", Time = "10:00-11:30", Group = "601", Teacher = "9999" });
        Assert.Contains(empty, SignInWithGroup(1));
        Assert.Contains(empty, Run("tap Прошлая"));
    }

    [Fact]
    public void The_schedule_is_kept_until_it_is_refreshed()
    {
        SignIn("ivanov", "ivanov123");
        Server.Data.Lessons.Add(new Lesson
        {
            Id = "9", Discipline = "Консультация", Weekday = "6", Time = "10:00-11:30", Classroom = "101",
            Place = "Главный корпус", Type = "консультация", Group = "501", Teacher = "2001",
        });

        // The schedule saved at sign-in is shown again from the menu, so the lesson added to the
        // server afterwards is missing.
        var kept = Run("menu", "tap РАСПИСАНИЕ");
        Assert.DoesNotContain("Консультация", kept);
        Assert.Contains("Математический анализ | Петров Пётр Сергеевич", kept);
        // Refresh fetches again: weekday "6" lands under Saturday, Day(5), as row 5 of that week.
        Assert.Contains($"-- Суббота ({Day(5)})\n5. 10:00-11:30 |  (консультация) | Консультация", Run("tap Обновить"));
        Assert.Contains("[toast] Расписание было обновлено.", Device.ToString());
    }

    [Fact]
    public void Teachers_list_shows_every_teacher_and_their_details()
    {
        SignIn("ivanov", "ivanov123");
        Assert.Contains("3. Волков Андрей Николаевич", Run("menu", "tap ПРЕПОДАВАТЕЛИ"));

        // The details list their entries, numbered, under the "Дисциплины" heading, and the mail
        // line comes before them.
        var screen = Run("row 1", "tap Дополнительная информация");
        Assert.Contains("Почта: petrov@university.example\nДисциплины\n1. Кафедра информатики\n2. Лаборатория анализа данных", screen);
        // Tapping the mail label copies the address.
        Run("tap email");
        Assert.Contains("[clipboard] petrov@university.example", Device.ToString());

        // Two backs return to the list; the second teacher has no mail, so the whole mail line is
        // left out.
        screen = Run("back", "back", "row 2", "tap Дополнительная информация");
        Assert.Contains("Дисциплины\n1. Кафедра физики", screen);
        Assert.DoesNotContain("Почта:", screen);

        // With the third teacher's user removed, the details request fails with the default error,
        // and after "Ок" no loading indicator is left.
        Server.Data.Users.RemoveAll(user => user.Id == "2003");
        Assert.Contains("!! Произошла ошибка: " + ErrorMessage.DefaultBodyError, Run("back", "back", "row 3", "tap Дополнительная информация"));
        Assert.DoesNotContain("[loading]", Run("tap Ок"));
    }

    [Fact]
    public void Grades_are_filtered_by_semester_and_failed_ones_are_marked()
    {
        SignIn("ivanov", "ivanov123");
        var screen = Run("menu", "tap МОИ ОЦЕНКИ");

        // The picker lists the semesters as "n) n", and the page opens on the first one.
        Assert.Contains("1) 1 ", screen);
        Assert.Contains("3) 3 ", screen);
        Assert.Contains("1. Математический анализ | Отлично\n", screen);
        // Failing marks get the ARGB background #FFFA8072, and a grade with a work type shows it
        // in brackets after the discipline.
        Assert.Contains("5. Физика | Неудовлетворительно  (background #FFFA8072)", screen);
        Assert.Contains("6. История | Незачет  (background #FFFA8072)", screen);
        Assert.Contains("7. Учебная практика [Практика] | Хорошо", screen);

        // Picking entry 2 filters again: semester 2 holds three grades, so there is no row 4.
        screen = Run("pick Picker_grades 2");
        Assert.Contains("1. Программирование [Курсовая работа] | Отлично\n2. Физика", screen);
        Assert.DoesNotContain("4. ", screen);

        // With no grades for the student, the page still opens on its title, with no rows and no
        // loading indicator left.
        Server.Data.Grades.RemoveAll(grade => grade.Student == "1001");
        screen = Run("menu", "tap МОИ ОЦЕНКИ");
        Assert.StartsWith("== Оценки ==", screen);
        Assert.DoesNotContain("1. ", screen);
        Assert.DoesNotContain("[loading]", screen);
    }

    [Fact]
    public void Orders_show_their_dates_as_day_month_year()
    {
        SignIn("ivanov", "ivanov123");
        var screen = Run("menu", "tap МОИ ПРИКАЗЫ");

        // Dates show as day.month.year, and a missing end date shows as "-".
        Assert.Contains("1. 125-С | О зачислении | 01.09.2025 | -", screen);
        Assert.Contains("2. 310-С | О назначении стипендии | 01.02.2026 | 30.06.2026", screen);
    }

    [Fact]
    public void A_student_changes_the_group_in_settings()
    {
        SignInWithGroup(2);
        Run("menu");

        // The group chosen at sign-in is not preselected, so saving at once asks for a group.
        Assert.Contains("Необходимо выбрать группу из списка!", Run("tap НАСТРОЙКИ", "tap Сохранить"));
        // Picking group 1 stores "601" both in memory and in the app's saved properties, and the
        // schedule then drops the lesson that group 2 has.
        Assert.Contains("Ваша выбранная группа была сохранена.", Run("tap Ок", "pick PikGroup 1", "tap Сохранить"));
        Assert.Equal("601", SavingData.StudentGroupNumber);
        Assert.Equal("601", Phone.App.Properties["Group"]);
        Assert.DoesNotContain("Анализ данных", Run("tap Ок", "menu", "tap РАСПИСАНИЕ"));

        SignIn("ivanov", "ivanov123");
        // A one-group student gets no group picker in settings.
        Assert.DoesNotContain("[picker", Run("menu", "tap НАСТРОЙКИ"));
        Run("tap vk_logo.png");
        Assert.Contains("[open] https://vk.com/example_university", Device.ToString());
    }

    [Fact]
    public void Exit_asks_first_then_clears_the_session_and_opens_sign_in()
    {
        SignIn("ivanov", "ivanov123");

        // Exit asks first; "Нет" stays on settings, while "Да" opens sign-in and removes the saved
        // login and the cached schedule.
        Assert.Contains("!! Выход: Вы действительно хотите выйти из аккаунта? [Да] [Нет]", Run("menu", "tap НАСТРОЙКИ", "tap Выход"));
        Assert.StartsWith("== Настройки ==", Run("tap Нет"));
        Assert.StartsWith("== Register ==", Run("tap Выход", "tap Да"));
        Assert.DoesNotContain("login", Phone.App.Properties.Keys);
        Assert.DoesNotContain("ScheduleData", Phone.App.Properties.Keys);
        // After a quit, the next start still opens sign-in, since no session is left.
        Run("quit");
        Assert.StartsWith("== Register ==", Start());
    }

    [Fact]
    public void Feedback_copies_the_email_opens_the_form_and_the_developers_chat()
    {
        SignIn("ivanov", "ivanov123");
        // Vivod copies the feedback mail with a toast, and the next button opens the feedback form
        // in the browser.
        Run("menu", "tap ОБРАТНАЯ СВЯЗЬ", "tap Vivod", "tap Перейти к заполнению");

        Assert.Contains("[clipboard] help@feedback-app.example", Device.ToString());
        Assert.Contains("[toast] Почта скопирована", Device.ToString());
        Assert.Contains("[open] https://forms.yandex.ru/u/000000000000000000000000/", Device.ToString());
        // The developers' dialog opens as a conversation showing their welcome message.
        var screen = Run("tap Диалог с разработчиком");
        Assert.StartsWith("== Разработчики приложения ==", screen);
        Assert.Contains("Добро пожаловать в мобильное приложение! Пишите нам о любых ошибках.", screen);
    }

    [Fact]
    public void A_failing_server_answer_is_reported_with_the_failing_place()
    {
        SignIn("ivanov", "ivanov123");
        // A grade row with only a student and a semester makes the grades load fail.
        Server.Data.Grades.Add(new Grade { Student = "1001", Semester = "летний" });

        // The user sees only the default error, while the server's error reports get the failing
        // method's full name with a reason.
        Assert.Contains("!! Произошла ошибка: " + ErrorMessage.DefaultBodyError, Run("menu", "tap МОИ ОЦЕНКИ"));
        Assert.Contains("CyleFen.Grades.LoadingDataGrades: gradesData was empty", Server.ErrorReports);
    }
}
