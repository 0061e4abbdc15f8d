/*
 * Builds the signed-in app's flyout shell. On construction it starts a message-polling loop and a
 * one-time version check, fills the user name and version labels, and then picks a menu layout by
 * the saved user type and opens that type's first page. Menu taps clear the highlights, mark their
 * own item (Feedback excepted) and replace Detail with a new NavigationPage around a new page.
 * Server calls post the saved login, password and a method name, and read JSON whose Access value
 * "false" means rejected credentials.
 */
using CyleFen.CommonClass;
using CyleFen.Constants;
using CyleFen.Enums;
using CyleFen.Models.Dto.Request;
using CyleFen.Models.Dto.Response;
using CyleFen.Service;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyleFen
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Main : FlyoutPage
    {
        public Main()
        {
            // Must run first: it creates the named elements (Name_user, Stack_*, Text_*, Tap*)
            // that every later line and both server callbacks touch.
            InitializeComponent();

            // ИНТЕРВАЛ ПОИСК НОВЫХ СООБЩЕНИЙ
            CheckingNewMessagesLoop();

            // ПРОВЕРКА АКТУАЛЬНОГО ВРЕМЕНИ И ВЕРСИИ
            CheckingCurrentDateAndVersion();

            // Only has an effect while this page sits inside a NavigationPage; it keeps a second
            // bar from showing above the flyout's own Detail bars.
            NavigationPage.SetHasNavigationBar(this, false);

            Name_user.Text = SavingData.Name;
            // The label is the two strings joined with no separator, so any spacing must already
            // be in AlertVersion.
            Label_version.Text = AppSettings.AlertVersion + AppSettings.Version;

            // Only Manager and Teacher get their own layouts; every other UserType value, students
            // included, falls to the student menu.
            switch (SavingData.UserType)
            {
                case UserType.Manager:
                    StartMenuManager();
                    break;
                case UserType.Teacher:
                    StartMenuTeacher();
                    break;
                default:
                    StartMenuStudent();
                    break;
            }

            // Handlers are attached after the start page is opened above, so opening it never
            // depends on a tap.
            TapSchedule.Tapped += (s, e) =>
            {
                Button_Schedule();
            };
            TapChatting.Tapped += (s, e) =>
            {
                Button_Chatting();
            };
            TapGrades.Tapped += (s, e) =>
            {
                Button_Grades();
            };
            TapDocuments.Tapped += (s, e) =>
            {
                Button_Documents();
            };
            TapTeachers.Tapped += (s, e) =>
            {
                Button_Teachers();
            };
            TapSettings.Tapped += (s, e) =>
            {
                Button_Settings();
            };
            TapFeedBack.Tapped += (s, e) =>
            {
                Button_Feedback();
            };
        }

        // СТУДЕНТ
        private void StartMenuStudent()
        {
            // Only the presence of "Group" is checked; the other three keys are read with the
            // indexer, which throws KeyNotFoundException if any of them was not saved together
            // with Group.
            if (Application.Current.Properties.TryGetValue("Group", out _))
            {
                SavingData.StudentFormsOfStudy = Convert.ToString(Application.Current.Properties["TeachingForm"]);
                SavingData.SpecialtyOfStudyStudent = Convert.ToString(Application.Current.Properties["StudentSpecialty"]);
                SavingData.StudentCourseOfStudy = Convert.ToString(Application.Current.Properties["StudentCourse"]);
                SavingData.StudentGroupNumber = Convert.ToString(Application.Current.Properties["Group"]);
            }

            // Without a saved "Group", the four SavingData fields keep whatever values they
            // already held before the schedule page opens.
            Button_Schedule();
        }

        // ПРЕПОДАВАТЕЛЬ
        private void StartMenuTeacher()
        {
            if (Application.Current.Properties.TryGetValue("TeacherScheduleId", out _))
            {
                SavingData.TeacherScheduleId = Convert.ToString(Application.Current.Properties["TeacherScheduleId"]);
            }

            // Teachers keep Schedule and Chatting, so they start on the schedule like students.
            Stack_Teachers.IsVisible = false;
            Stack_Grades.IsVisible = false;
            Stack_Documents.IsVisible = false;

            Button_Schedule();
        }

        // РУКОВОДИТЕЛЬ
        private void StartMenuManager()
        {
            // Managers also lose Schedule, which is why their start page is Chat instead.
            Stack_Schedule.IsVisible = false;
            Stack_Teachers.IsVisible = false;
            Stack_Grades.IsVisible = false;
            Stack_Documents.IsVisible = false;

            Button_Chatting();
        }

        // ПРОВЕРКА АКТУАЛЬНОГО ВРЕМЕНИ И ВЕРСИИ
        private async void CheckingCurrentDateAndVersion()
        {
            // ПРОВЕРКА АКТУАЛЬНОГО ВРЕМЕНИ И ВЕРСИИ
            var currentDataResult = string.Empty;
            // A thrown request (for example no network) logs, alerts and then leaves for the
            // update page, so the app cannot be used without a completed check.
            try
            {
                currentDataResult = await SendRequest_CheckingCurrentDateAndVersion();
            }
            catch (Exception ex)
            {
                CommonMethods.SendErrorMessage($"{this.GetType()}.{nameof(CheckingCurrentDateAndVersion)}: {ex.Message}");
                const string messageError = "Не удалось проверить текущую версию приложения, необходимо подключение к интернету.";
                await DisplayAlert("Произошла ошибка", messageError, "Ок");
                GotoUpdateProgramMenu();
                return;
            }

            // An empty reply only alerts, showing the id returned by SendErrorMessage, and the
            // user stays on this page.
            if (string.IsNullOrWhiteSpace(currentDataResult))
            {
                var errorSavedId = CommonMethods.SendErrorMessage($"{this.GetType()}.{nameof(CheckingCurrentDateAndVersion)}: {nameof(currentDataResult)}");
                await DisplayAlert("Произошла ошибка", errorSavedId, "Ок");
                return;
            }

            // Access is a string compared with "false"; any other value, including null, lets the
            // version check go ahead.
            var currentDateAndVersion = JsonConvert.DeserializeObject<CheckActualInfoRequestDto>(currentDataResult);
            if (currentDateAndVersion.Access == "false")
            {
                await DisplayAlert("Ошибка входа", "Вы ввели неправильные входные данные. Пожалуйста, проверьте логин и пароль.", "Ок");
                return;
            }

            // Example: server "1.1.0" against app "1.0.8" is newer, so MainPage is swapped for the
            // update page.
            if (ServerVersionIsNewer(currentDateAndVersion.VersionApp))
            {
                GotoUpdateProgramMenu();
            }
        }

        /// <summary>
        /// Отправить запрос 
        /// </summary>
        private async Task<string> SendRequest_CheckingCurrentDateAndVersion()
        {
            // The reply is returned as raw text; parsing and the Access check are left to the
            // caller.
            return await OperationWithServer.SendRequest(new BaseAuthorizationResponseDto
            {
                AuthorizationData = new AuthorizationData
                {
                    Login = SavingData.Login,
                    Password = SavingData.Password
                },
                Method = NameServerMethod.CurrentDatetime
            },
            Url.RequestUrl);
        }

        /// <summary>
        /// Compares dot-separated parts from left to right as whole numbers, so "10" counts as more
        /// than "8". The first part that differs decides the result. Examples against 1.0.8:
        /// "1.0.10" gives true at the third part, "1.1.0" gives true at the second, "0.9.9" gives
        /// false at the first, and "1.0.8" reaches the end and gives false. A part that the app's
        /// version lacks counts as 0, so "1.0.8.1" gives true at the fourth.
        /// </summary>
        private static bool ServerVersionIsNewer(string versionFromServer)
        {
            // Convert.ToInt32 throws FormatException for a part that is not a whole number, such
            // as "1.0b".
            string[] versionNumbersWithDotFromServer = versionFromServer.Split('.');
            string[] versionNumbersWithDotFromApp = AppSettings.Version.Split('.');

            // The loop runs only over the server's parts, so extra app parts are never read:
            // server "1.0" against app "1.0.8" ends the loop equal and gives false.
            for (int i = 0; i < versionNumbersWithDotFromServer.Length; i++)
            {
                // ElementAtOrDefault gives null past the app's last part, and Convert.ToInt32
                // turns a null string into 0.
                if (Convert.ToInt32(versionNumbersWithDotFromServer[i]) > Convert.ToInt32(versionNumbersWithDotFromApp.ElementAtOrDefault(i)))
                {
                    return true;
                }

                if (Convert.ToInt32(versionNumbersWithDotFromServer[i]) < Convert.ToInt32(versionNumbersWithDotFromApp.ElementAtOrDefault(i)))
                {
                    return false;
                }
            }

            return false;
        }

        private void GotoUpdateProgramMenu()
        {
            // Assigning MainPage replaces the whole page stack, so there is no back navigation
            // from the update page to this flyout.
            var startMenu = new BetaTestEnd();
            var navstartMenu = new NavigationPage(startMenu)
            {
                BarBackgroundColor = Color.FromHex(AppSettings.DefaultBarBackgroundColor)
            };
            Application.Current.MainPage = navstartMenu;
        }

        // ИНТЕРВАЛ ПОИСК НОВЫХ СООБЩЕНИЙ
        private async void CheckingNewMessagesLoop()
        {
            // The flag is read only once per cycle, so the loop can run for up to 30 seconds after
            // ProgramIsLive becomes false.
            while (SavingData.ProgramIsLive == true)
            {
                // Not awaited: each cycle starts a request and waits the full 30 seconds no matter
                // how long that request takes, so a slow reply can overlap the next one.
                SearchNewMessage();

                // 30000 ms is 30 seconds between the starts of two searches.
                await Task.Delay(30000);
            }
        }

        // ПОИСК НОВЫХ СООБЩЕНИЙ
        private async void SearchNewMessage()
        {
            // ПОИСК НОВЫХ СООБЩЕНИЙ
            var newMessageResult = string.Empty;
            // An exception is only logged; the result stays empty and falls into the empty check
            // below, so while offline an error alert appears every cycle.
            try
            {
                newMessageResult = await SendRequest_SearchNewMessage();
            }
            catch (Exception ex)
            {
                CommonMethods.SendErrorMessage($"{this.GetType()}.{nameof(SearchNewMessage)}: {ex.Message}");
            }

            if (string.IsNullOrWhiteSpace(newMessageResult))
            {
                var errorSavedId = CommonMethods.SendErrorMessage($"{this.GetType()}.{nameof(SearchNewMessage)}: {nameof(newMessageResult)} was empty");
                await DisplayAlert("Произошла ошибка", errorSavedId, "Ок");
                return;
            }

            var NewMessageData = JsonConvert.DeserializeObject<NewMessageListRequestDto>(newMessageResult);
            if (NewMessageData.Access == "false")
            {
                await DisplayAlert("Ошибка входа", "Вы ввели неправильные входные данные. Пожалуйста, проверьте логин и пароль.", "Ок");
                return;
            }

            // The new-message icon shows for any non-empty list; a null NewMessageList would throw
            // here instead of hiding it.
            if (NewMessageData.NewMessageList.Length == 0)
            {
                ImageNewMessage.IsVisible = false;
            }
            else
            {
                ImageNewMessage.IsVisible = true;
            }
        }

        /// <summary>
        /// Отправить запрос 
        /// </summary>
        private async Task<string> SendRequest_SearchNewMessage()
        {
            // Uses the same credential envelope as the version check; only the method name
            // differs.
            return await OperationWithServer.SendRequest(new BaseAuthorizationResponseDto
            {
                AuthorizationData = new AuthorizationData
                {
                    Login = SavingData.Login,
                    Password = SavingData.Password
                },
                Method = NameServerMethod.NewMessage
            },
            Url.RequestUrl);
        }

        /// <summary>
        /// Every menu method follows this order: clear all highlights, mark its own item, then
        /// build the page, so only one item is highlighted at a time.
        /// </summary>
        private void Button_Schedule()
        {
            Style_Clear();

            Stack_Schedule.BackgroundColor = Color.LightGray;
            Text_Schedule.TextColor = Color.Green;

            // A new page is built on every tap, so any state in the previously shown Schedule page
            // is discarded.
            var mainMenu = new Schedule();
            var navMainMenu = new NavigationPage(mainMenu)
            {
                BarBackgroundColor = Color.FromHex(AppSettings.DefaultBarBackgroundColor)
            };
            Detail = navMainMenu;
            // Closes the flyout so the newly set detail page is visible straight away.
            IsPresented = false;
        }

        private void Button_Chatting()
        {
            Style_Clear();

            Stack_Chatting.BackgroundColor = Color.LightGray;
            Text_Chatting.TextColor = Color.Green;

            // Chat is rebuilt on each tap as well; the new-message icon is refreshed only by the
            // polling loop, not by opening the chat.
            var mainMenu = new Chat();
            var navMainMenu = new NavigationPage(mainMenu)
            {
                BarBackgroundColor = Color.FromHex(AppSettings.DefaultBarBackgroundColor)
            };
            Detail = navMainMenu;
            IsPresented = false;
        }

        private void Button_Grades()
        {
            Style_Clear();

            Stack_Grades.BackgroundColor = Color.LightGray;
            Text_Grades.TextColor = Color.Green;

            // Teachers and managers reach this only if the hidden Grades item can still be tapped;
            // visibility is the only thing that blocks it.
            var mainMenu = new Grades();
            var navMainMenu = new NavigationPage(mainMenu)
            {
                BarBackgroundColor = Color.FromHex(AppSettings.DefaultBarBackgroundColor)
            };
            Detail = navMainMenu;
            IsPresented = false;
        }

        private void Button_Documents()
        {
            Style_Clear();

            Stack_Documents.BackgroundColor = Color.LightGray;
            Text_Documents.TextColor = Color.Green;

            // The Documents item opens the page type named Order.
            var mainMenu = new Order();
            var navMainMenu = new NavigationPage(mainMenu)
            {
                BarBackgroundColor = Color.FromHex(AppSettings.DefaultBarBackgroundColor)
            };
            Detail = navMainMenu;
            IsPresented = false;
        }

        private void Button_Teachers()
        {
            Style_Clear();

            Stack_Teachers.BackgroundColor = Color.LightGray;
            Text_Teachers.TextColor = Color.Green;

            // Teachers opens the teacher list page; it is hidden for teacher and manager accounts.
            var mainMenu = new Teachers();
            var navMainMenu = new NavigationPage(mainMenu)
            {
                BarBackgroundColor = Color.FromHex(AppSettings.DefaultBarBackgroundColor)
            };
            Detail = navMainMenu;
            IsPresented = false;
        }

        private void Button_Settings()
        {
            Style_Clear();

            Stack_Settings.BackgroundColor = Color.LightGray;
            Text_Settings.TextColor = Color.Green;

            // Settings stays visible for every user type, since none of the start-menu methods
            // hide it.
            var mainMenu = new Settings();
            var navMainMenu = new NavigationPage(mainMenu)
            {
                BarBackgroundColor = Color.FromHex(AppSettings.DefaultBarBackgroundColor)
            };
            Detail = navMainMenu;
            IsPresented = false;
        }

        private void Button_Feedback()
        {
            // Feedback sets no highlight of its own, so after this call no menu item is
            // highlighted while the feedback page is shown.
            Style_Clear();

            var mainMenu = new Feedback();
            var navMainMenu = new NavigationPage(mainMenu)
            {
                BarBackgroundColor = Color.FromHex(AppSettings.DefaultBarBackgroundColor)
            };
            Detail = navMainMenu;
            IsPresented = false;
        }

        /// <summary>
        /// Resets six items (Schedule, Chatting, Grades, Teachers, Settings, Documents) to
        /// transparent and black; Feedback is not among them.
        /// </summary>
        private void Style_Clear()
        {
            Stack_Schedule.BackgroundColor = Color.Transparent;
            Text_Schedule.TextColor = Color.Black;
            Stack_Chatting.BackgroundColor = Color.Transparent;
            Text_Chatting.TextColor = Color.Black;
            Stack_Grades.BackgroundColor = Color.Transparent;
            Text_Grades.TextColor = Color.Black;
            Stack_Teachers.BackgroundColor = Color.Transparent;
            Text_Teachers.TextColor = Color.Black;
            Stack_Settings.BackgroundColor = Color.Transparent;
            Text_Settings.TextColor = Color.Black;
            Stack_Documents.BackgroundColor = Color.Transparent;
            Text_Documents.TextColor = Color.Black;
        }
    }
}
