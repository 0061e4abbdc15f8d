/*
 * Shows the settings page: two fixed "about" texts and, for student users, a picker for choosing a
 * study group loaded from the server. The constructor starts the group load without awaiting it,
 * so the picker, its label and the save button are made visible later, and only when more than one
 * group comes back. The loaded groups stay in _dataStudentGroups, and SaveGroup uses them to turn
 * the picked name back into a group id. Exiting replaces the main page with the registration page
 * and removes the stored sign-in values.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using System.Threading.Tasks;
using CyleFen.CommonClass;
using CyleFen.Constants;
using CyleFen.Models.Dto.Request;
using Newtonsoft.Json;
using Page = Xamarin.Forms.Page;

namespace CyleFen
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Settings : ContentPage
    {

        /// <summary>
        /// Set only after a response parses in GetGroupsStudents. SaveGroup reads it to map the
        /// picked name to its Id, and the save button is made visible only after it has been
        /// filled.
        /// </summary>
        private StudentGroupRequestDto _dataStudentGroups;


        public Settings()
        {

            InitializeComponent();

            TextAbout.Text = "Учебный помощник - мобильное приложение, предназначенное для сопровождения учебного процесса" +
            " в Примерном университете." + "С его помощью вы можете получать актуальную информацию о расписании и успеваемости, а также" +
            " общаться с преподавателями в специальном разделе " + '"' + "Чат" + '"' + ".";

            TextAbout2.Text = "Приложение находится на этапе разработки и постоянно дополняется новым функционалом." +
                              " Информацию для связи с разработчиками для предложений и пожеланий по развитию приложения представлены" +
                              " в разделе " + '"' + "Обратная связь" + '"' + ".";



            if (SavingData.UserType == Enums.UserType.Student) {
                // GetGroupsStudents is async void, so the constructor returns before the request
                // finishes. Its failures are caught and shown inside it rather than thrown here.
                GetGroupsStudents();
            }

        }

        /// <summary>
        /// Runs request, empty check, parse, then fill, in that order. Each failure step logs
        /// through SendErrorMessage where an exception occurred, shows an alert and stops, leaving
        /// the picker untouched.
        /// </summary>
        private async void GetGroupsStudents()
        {
            string dataGroupsResult;

            try {
                dataGroupsResult = await SendRequest_GetGroupsStudents();
            }
            catch (Exception e) {
                CommonMethods.SendErrorMessage(
                    $"{GetType()}.{nameof(GetGroupsStudents)}: {e.Message}");

                await DisplayAlert("Произошла ошибка", "Не удалось получить доступные группы обучения.", "Ок");
                return;
            }

            // A null or empty body and a literal empty JSON array are all reported as "no groups",
            // so none of them reaches deserialization.
            if (dataGroupsResult == "[]" || string.IsNullOrEmpty(dataGroupsResult)) {
                await DisplayAlert("Произошла ошибка", "По вашему направлению не нашлось ни одной группы обучения.", "Ок");
                return;
            }

            // The server returns a bare JSON array; wrapping it as the value of "Groups" lets it
            // deserialize into StudentGroupRequestDto's Groups property, e.g. [{...},{...}]
            // becomes {"Groups":[{...},{...}]}. A body that is not such an array is reported like
            // a failed request.
            string finalString = "{\"Groups\":" + dataGroupsResult + "}";
            try {
                _dataStudentGroups = JsonConvert.DeserializeObject<StudentGroupRequestDto>(finalString);
            }
            catch (Exception e) {
                CommonMethods.SendErrorMessage(
                    $"{GetType()}.{nameof(GetGroupsStudents)}: {e.Message}");

                await DisplayAlert("Произошла ошибка", "Не удалось получить доступные группы обучения.", "Ок");
                return;
            }

            // Zero or one group leaves the picker, label, save button and BoxView1 untouched.
            // Items are added in server order, so picker indexes follow that order.
            if (_dataStudentGroups.Groups.Length > 1) {
                foreach (Group arrayItem in _dataStudentGroups.Groups) {
                    PikGroup.Items.Add(arrayItem.Name);
                }

                TextNumberGroup.IsVisible = true;
                PikGroup.IsVisible = true;
                Save_Button.IsVisible = true;
                BoxView1.IsVisible = true;
            }
        }

        /// <summary>
        /// Sends the student's form, speciality and course with an empty teacher field. The action
        /// value selects the group list on the server, and the awaited string is the raw response
        /// body that GetGroupsStudents parses.
        /// </summary>
        private async Task<string> SendRequest_GetGroupsStudents() =>
            await OperationWithServer.SendRequestDictionary(
                new Dictionary<string, string> {
                    { "form", SavingData.StudentFormsOfStudy },
                    { "speciality", SavingData.SpecialtyOfStudyStudent },
                    { "course", SavingData.StudentCourseOfStudy },
                    { "teacher", "" },
                    { "action", "lau_shedule_students_show_groups" }
                }
            );


        private async void SaveGroup(object sender, EventArgs e)
        {
            // SelectedIndex is -1 while nothing is picked, so saving is refused until the user
            // chooses a group.
            if (PikGroup.SelectedIndex == -1)
            {
                await DisplayAlert("Ошибка сохранения", "Необходимо выбрать группу из списка!", "Ок");
            }
            else
            {
                // Matches by display name, not index. The loop doesn't break, so if two groups
                // share a name, the last one's Id wins. If none match, StudentGroupNumber keeps
                // its old value.
                foreach(Group arrayItem in _dataStudentGroups.Groups)
                {
                    if (PikGroup.Items[PikGroup.SelectedIndex] == arrayItem.Name)
                    {
                        SavingData.StudentGroupNumber = arrayItem.Id;
                    }
                }

                // A saved sign-in keeps the new group for the next start, and the cached schedule
                // of the old group goes.
                if (Application.Current.Properties.ContainsKey("Group"))
                {
                    Application.Current.Properties["Group"] = SavingData.StudentGroupNumber;
                }
                // Removing a key that is absent does nothing, so this runs whether or not a
                // schedule was cached.
                Application.Current.Properties.Remove("ScheduleData");

                await DisplayAlert("Уведомление", "Ваша выбранная группа была сохранена.", "Ок");
            }
        }


        // ССЫЛКИ НА САЙТЫ И СОЦИАЛКИ
        public async void OpenSite(object sender, EventArgs e)
        {
            // The address comes from Url.OfficialSite. The other handlers below pass their
            // addresses inline.
            await Launcher.OpenAsync(new Uri(Url.OfficialSite));
        }

        public async void OpenVk(object sender, EventArgs e)
        {
            await Launcher.OpenAsync(new Uri("https://vk.com/example_university"));
        }

        public async void OpenInstagram(object sender, EventArgs e)
        {
            await Launcher.OpenAsync(new Uri("https://www.instagram.com/example_university/"));
        }

        public async void OpenYoutube(object sender, EventArgs e)
        {
            await Launcher.OpenAsync(new Uri("https://www.youtube.com/channel/EXAMPLE_CHANNEL_ID"));
        }

        public async void OpenFacebook(object sender, EventArgs e)
        {
            await Launcher.OpenAsync(new Uri("https://www.facebook.com/ExampleUniversity"));
        }

        private async void Button_Exit(object sender, EventArgs e)
        {
            var answer = await DisplayAlert("Выход", "Вы действительно хотите выйти из аккаунта?", "Да", "Нет");

            if (answer)
            {
                // The page swap happens before the cleanup, so the user lands on the registration
                // page even when no saved sign-in exists.
                Application.Current.MainPage = new NavigationPage(
                new CyleFen.Service.Register())
                {
                    BarBackgroundColor = Color.FromHex(AppSettings.DefaultBarBackgroundColor) // устанавливаем цвет фона для панели навигации с помощью объекта Color
                };

                // The value is discarded; only the presence of "login" decides whether the whole
                // set of saved sign-in, study and schedule keys is removed.
                if (Application.Current.Properties.TryGetValue("login", out _))
                {
                    Application.Current.Properties.Remove("login");
                    Application.Current.Properties.Remove("password");
                    Application.Current.Properties.Remove("TeachingForm");
                    Application.Current.Properties.Remove("StudentSpecialty");
                    Application.Current.Properties.Remove("StudentCourse");
                    Application.Current.Properties.Remove("Group");
                    Application.Current.Properties.Remove("Name_student");
                    Application.Current.Properties.Remove("LastName_student");
                    Application.Current.Properties.Remove("ScheduleData");
                }
            }
        }
    }
}
