/*
 * Covers sign-in and the first page each role lands on: restoring a saved session, group choice
 * for students, the schedule id for teachers, the chat for managers, and refusals for a wrong
 * password, empty fields, an unknown role or an unreachable server. It also checks that "save
 * data" keeps the login and password encrypted under the saved key, and that turning it off
 * forgets the session. Each test starts from a fresh install and reads the screen, the saved
 * properties or the console.
 */
using CyleFen.CommonClass;
using CyleFen.Constants;
using CyleFen.Enums;
using CyleFen.Server;
using Xunit;

namespace CyleFen.Tests;

public class SignInTests : AppTest
{
    [Fact]
    public void Without_a_saved_session_the_app_opens_sign_in()
    {
        Assert.Contains("[button Вход]", Start());
    }

    [Fact]
    public void With_a_saved_session_the_app_opens_the_main_menu_of_that_role()
    {
        SignIn("orlov", "orlov123");
        Run("quit");
        // The role in memory is reset, so the role after restart must come from the saved session,
        // which opens the manager's dialogs.
        SavingData.UserType = UserType.Unknown;

        Assert.StartsWith("== Диалоги ==", Start());
        Assert.Equal(UserType.Manager, SavingData.UserType);
    }

    [Fact]
    public void A_student_with_one_group_goes_straight_to_its_schedule()
    {
        var screen = SignIn("ivanov", "ivanov123");

        Assert.StartsWith("== Расписание ==", screen);
        Assert.Contains("Математический анализ | Петров Пётр Сергеевич", screen);
        // Sign-in saves the student's only group, "501", with no choice asked.
        Assert.Equal("501", Phone.App.Properties["Group"]);
    }

    [Fact]
    public void A_student_with_several_groups_picks_one_before_going_on()
    {
        // Several groups are announced by an alert, then listed in the picker; continuing with
        // none picked gives a warning.
        Assert.Contains("нашлось несколько групп", SignIn("smirnova", "smirnova123"));
        Assert.Contains("[picker PikGroup] Выберите группу: 1) ЭК-11  2) ЭК-12", Run("tap Ок"));
        Assert.Contains("!! Уведомление: Выберите корректную группу!", Run("tap Продолжить"));

        // Picking group 2 saves "602" and shows that group's lesson.
        var screen = Run("tap Ок", "pick PikGroup 2", "tap Продолжить");

        Assert.Contains("Анализ данных", screen);
        Assert.Equal("602", Phone.App.Properties["Group"]);
    }

    [Fact]
    public void A_student_whose_course_has_no_group_stays_at_sign_in()
    {
        // With no group on the course, "Ок" returns to sign-in.
        Assert.Contains("По вашему направлению не нашлось ни одной группы обучения.", SignIn("kuznetsov", "kuznetsov123"));
        Assert.StartsWith("== Register ==", Run("tap Ок"));
    }

    [Fact]
    public void A_teacher_gets_the_schedule_id_saved_and_one_without_a_schedule_is_told_so()
    {
        var screen = SignIn("petrov", "petrov123");

        // A teacher's schedule rows show the group and course in place of a teacher, and the
        // schedule id "77" is saved.
        Assert.Contains("Математический анализ | ИВТ-21, Информатика и вычислительная техника 2 курс", screen);
        Assert.Equal("77", Phone.App.Properties["TeacherScheduleId"]);

        // A teacher without a schedule is told so and stays at sign-in.
        Assert.Contains("Для вашей учетной записи не найдено расписание", SignIn("sokolova", "sokolova123"));
        Assert.StartsWith("== Register ==", Run("tap Ок"));
    }

    [Fact]
    public void A_manager_starts_in_the_chat()
    {
        Assert.StartsWith("== Диалоги ==", SignIn("orlov", "orlov123"));
    }

    [Fact]
    public void A_wrong_password_is_refused()
    {
        Assert.Contains("!! Ошибка авторизации: Вы ввели неправильные входные данные.", SignIn("ivanov", "wrong"));
        Assert.Contains("[button Вход]", Run("tap Ок"));
    }

    [Fact]
    public void A_user_of_no_known_role_or_an_unreachable_server_gets_an_error_at_sign_in()
    {
        // This user has no role data, so sign-in ends in the default error, and after "Ок" no
        // loading indicator is left.
        Server.Data.Users.Add(new User { Id = "5001", Login = "graduate", Password = "graduate123", Family = "Носов", Name = "Илья" });

        Assert.Contains("!! Произошла ошибка: " + ErrorMessage.DefaultBodyError, SignIn("graduate", "graduate123"));
        Assert.DoesNotContain("[loading]", Run("tap Ок"));
        // With the server down, the next sign-in tap fails with the same default error and sign-in
        // stays open.
        StopServer();
        Assert.Contains("!! Произошла ошибка: " + ErrorMessage.DefaultBodyError, Run("tap Вход"));
        Assert.Contains("[button Вход]", Run("tap Ок"));
    }

    [Fact]
    public void An_empty_login_or_password_is_asked_for_before_any_request()
    {
        Start();

        // An empty login is asked for before the password is checked.
        Assert.Contains("!! Ошибка авторизации: Логин является обязательным полем!", Run("type Entry_Password secret", "tap Вход"));
        // Typing Entry_Password with no text empties the field.
        Assert.Contains("!! Ошибка авторизации: Пароль является обязательным полем!",
            Run("tap Ок", "type Entry_Login ivanov", "type Entry_Password", "tap Вход"));
        // The console also carries the server's log, so the missing API path shows that no request
        // was sent.
        Assert.DoesNotContain("api-mobile.php", Device.ToString());
    }

    [Fact]
    public void Save_data_keeps_the_login_and_password_encrypted()
    {
        SignIn("ivanov", "ivanov123");
        var properties = Phone.App.Properties;
        // The saved key lives in the properties beside the encrypted login and password.
        var key = (string)properties["KeyEncrypt"];

        Assert.NotEqual("ivanov", properties["login"]);
        Assert.Equal("ivanov", DataEncryption.DecryptString(key, (string)properties["login"]));
        Assert.Equal("ivanov123", DataEncryption.DecryptString(key, (string)properties["password"]));
    }

    [Fact]
    public void Without_save_data_the_next_start_asks_to_sign_in_again()
    {
        Start();
        // Switching "swit" off turns "save data" off, so after the quit the next start opens
        // sign-in again.
        Run("type Entry_Login ivanov", "type Entry_Password ivanov123", "switch swit off", "tap Вход", "quit");

        Assert.Contains("[button Вход]", Start());
    }
}
