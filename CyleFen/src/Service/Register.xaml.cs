/*
 * Runs the login page: it checks that a login and password were typed, sends them to the server
 * and routes the user by the user group in the reply. Students get their groups fetched by form,
 * speciality and course; a single group is taken at once, while several go into the PikGroup
 * picker, which ManyGroupsAuthUser reads back. Teachers get a schedule id looked up by full name,
 * and managers go straight on. Each successful path ends in OpenMainMenu, which replaces the app's
 * main page, after writing the collected data to Application.Current.Properties when the swit
 * toggle is on. Data passes between steps through SavingData, and each failure shows an alert and
 * hides the loading indicator.
 */
using HtmlAgilityPack;
using CyleFen.CommonClass;
using CyleFen.Constants;
using CyleFen.Enums;
using CyleFen.Models.Dto.Request;
using CyleFen.Models.Dto.Response;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyleFen.Service
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Register : ContentPage
    {
        /// <summary>
        /// Holds the parsed group list between GetStudentGroups and ManyGroupsAuthUser; the
        /// picker's items are added in the same order as its Groups array, which lets the picker's
        /// names be mapped back to ids.
        /// </summary>
        private CyleFen.Models.Dto.Request.StudentGroupRequestDto _dataGroupsStudent;
        /// <summary>
        /// Raw body of the latest server call; the login reply and then the teacher lookup both
        /// write to it.
        /// </summary>
        private string _dataResult;

        public Register()
        {
            InitializeComponent();
            Application.Current.UserAppTheme = OSAppTheme.Light; //Ставим светлую тему
        }

        //Авторизация пользователя
        private async void UserAuthorization(object sender, EventArgs e)
        {
            // Login is checked before password, so with both empty only the login alert appears
            // and nothing is sent.
            if (String.IsNullOrWhiteSpace(Entry_Login.Text))
            {
                await DisplayAlert("Ошибка авторизации", "Логин является обязательным полем!", "Ок");
                return;
            }

            if (String.IsNullOrWhiteSpace(Entry_Password.Text))
            {
                await DisplayAlert("Ошибка авторизации", "Пароль является обязательным полем!", "Ок");
                return;
            }

            // The indicator is hidden again only on error paths and in the many-groups branch;
            // paths that replace the main page leave it on.
            DataLoadingIndicator.IsVisible = true; //Включаем индикатор загрузки

            try
            {
                // A thrown exception here (network or server failure) is logged through
                // CommonMethods.SendErrorMessage and its returned text is shown to the user.
                _dataResult = await SendRequest_UserAuthorization();
            }
            catch (Exception ex)
            {
                string errorMessage = CommonMethods.SendErrorMessage($"{this.GetType()}.{nameof(UserAuthorization)}: {ex.Message}");
                await DisplayAlert("Произошла ошибка", errorMessage, "Ок");
                DataLoadingIndicator.IsVisible = false; //Выключаем индикатор загрузки
                return;
            }

            // An empty or whitespace-only body counts as a failure; the reported message names the
            // field instead of an exception.
            if (String.IsNullOrWhiteSpace(_dataResult))
            {
                string errorMessage = CommonMethods.SendErrorMessage($"{this.GetType()}.{nameof(UserAuthorization)}: {nameof(_dataResult)}");
                await DisplayAlert("Произошла ошибка", errorMessage, "Ок");
                DataLoadingIndicator.IsVisible = false; //Выключаем индикатор загрузки
                return;
            }

            // A body that is not user JSON, or a user group of no known role, is reported like a
            // failed request.
            try
            {
                var data = JsonConvert.DeserializeObject<CyleFen.Models.Dto.Request.UserInfoRequestDto>(_dataResult);

                // Access is compared as the string "false"; any other value, including a missing
                // one, is treated as a successful login.
                if(data.Access == "false")
                {
                    await DisplayAlert("Ошибка авторизации", "Вы ввели неправильные входные данные. Пожалуйста, проверьте логин и пароль.", "Ок");
                    DataLoadingIndicator.IsVisible = false; //Выключаем индикатор загрузки
                    return;
                }

                SelectUserType(data);
            }
            catch (Exception ex)
            {
                string errorMessage = CommonMethods.SendErrorMessage($"{this.GetType()}.{nameof(UserAuthorization)}: {ex.Message}");
                await DisplayAlert("Произошла ошибка", errorMessage, "Ок");
                DataLoadingIndicator.IsVisible = false; //Выключаем индикатор загрузки
            }
        }
        /// <summary>
        /// Builds the Init request with the typed credentials and returns the server's response
        /// body unparsed, for UserAuthorization to check and deserialize.
        /// </summary>
        private async System.Threading.Tasks.Task<string> SendRequest_UserAuthorization()
        {
            return await OperationWithServer.SendRequest(new BaseAuthorizationResponseDto()
            {
                Method = NameServerMethod.Init,
                AuthorizationData = new CyleFen.Models.Dto.Response.AuthorizationData
                {
                    Login = Entry_Login.Text,
                    Password = Entry_Password.Text
                }
            }, Url.RequestUrl);
        }
        private void SelectUserType(UserInfoRequestDto data)
        {


            // The typed credentials are kept here because OpenMainMenu encrypts and stores them
            // later, after the role-specific steps.
            SavingData.Login = Entry_Login.Text; //Логин для входа в ЭИОС
            SavingData.Password = Entry_Password.Text; //Пароль для входа в ЭИОС

            SavingData.Name = data.User.name;
            SavingData.LastName = data.User.family;
            SavingData.UserType = data.User.userGroup;

            // Each role branch finishes the login on its own; for the teacher and student branches
            // that includes further server calls.
            switch (data.User.userGroup)

            {
                case UserType.Student: StartSettingsStudent(data); break;

                case UserType.Manager: OpenMainMenu(); break;

                case UserType.Teacher: StartSettingsTeacher(); break;

                // An unknown user group raises an exception here, which UserAuthorization catches
                // and shows as an error.
                case UserType.Unknown: throw new Exception();

            }
        }


        //Настройка пользователя-преподавателя
        private async void StartSettingsTeacher()
        {
            try
            {
                // Reuses _dataResult, so the login reply is overwritten by the schedule lookup's
                // body.
                _dataResult = await SendRequest_StartSettingsTeacher();
            }
            catch (Exception ex)
            {
                string errorMessage = CommonMethods.SendErrorMessage($"{this.GetType()}.{nameof(StartSettingsTeacher)}: {ex.Message}");
                await DisplayAlert("Произошла ошибка", errorMessage, "Ок");
                DataLoadingIndicator.IsVisible = false; //Выключаем индикатор загрузки
                return;
            }

            if (String.IsNullOrWhiteSpace(_dataResult))
            {
                await DisplayAlert("Не удалось получить ответ от сервера", "Не удалось получить данные об аккаунте. Попробуйте повторить позже.", "Ок");
                DataLoadingIndicator.IsVisible = false; //Выключаем индикатор загрузки
                return;
            }

            // A literal "0" body means no schedule exists for this teacher; it is checked before
            // deserializing because it does not fit GetTeacherIdRequestDto.
            if (_dataResult == "0")
            {
                await DisplayAlert("Произошла ошибка", "Для вашей учетной записи не найдено расписание, на данный момент доступа к приложению ограничен.", "Ок");
                DataLoadingIndicator.IsVisible = false; //Выключаем индикатор загрузки
                return;
            }

            // The parsed Id is what later screens read as the teacher's schedule.
            SavingData.TeacherScheduleId = JsonConvert.DeserializeObject<GetTeacherIdRequestDto>(_dataResult).Id;

            // Only the schedule id is written here; OpenMainMenu writes the credentials and name
            // when the same toggle is on.
            if (swit.IsToggled)
            {
                Application.Current.Properties["TeacherScheduleId"] = SavingData.TeacherScheduleId;
            }

            OpenMainMenu();
        }
        /// <summary>
        /// The server matches a teacher by family name and first name joined with one space, in
        /// that order.
        /// </summary>
        private async Task<string> SendRequest_StartSettingsTeacher()
        {
            return await OperationWithServer.SendRequestDictionary(new Dictionary<string, string>
            {
                {"teacher_name", SavingData.LastName + " "+ SavingData.Name },
                {"action", "lau_shedule_teacher_show" }
            });
        }

        //Настройка пользователя-студента
        private void StartSettingsStudent(UserInfoRequestDto data)
        {
            // These values must be in SavingData before GetStudentGroups runs, because
            // SendRequest_GetStudentGroups reads them from there.
            SavingData.StudentFormsOfStudy = data.User.Form.id;
            SavingData.SpecialtyOfStudyStudent = data.User.Speciality.id;
            SavingData.StudentCourseOfStudy = data.User.course;

            GetStudentGroups();
        }
        private async void GetStudentGroups()
        {
            string dataGroupListResult = String.Empty;
            try
            {
                dataGroupListResult = await SendRequest_GetStudentGroups();
            }
            catch (Exception ex)
            {
                string errorMessage = CommonMethods.SendErrorMessage($"{this.GetType()}.{nameof(GetStudentGroups)}: {ex.Message}");
                await DisplayAlert("Произошла ошибка", errorMessage, "Ок");
                DataLoadingIndicator.IsVisible = false; //Выключаем индикатор загрузки
                return;
            }

            // Exact text comparison on the raw body, done before wrapping; an empty array written
            // with spaces inside misses this check but lands in case 0 below.
            if (dataGroupListResult == "[]")
            {
                await DisplayAlert("Ошибка входа", "По вашему направлению не нашлось ни одной группы обучения.", "Ок");
                DataLoadingIndicator.IsVisible = false; //Выключаем индикатор загрузки
                return;
            }

            // The server returns a bare JSON array, so it is wrapped in an object with a "Groups"
            // property to match StudentGroupRequestDto. For example, [{...}] becomes
            // {"Groups":[{...}]}. A body that is not such an array is reported like a failed
            // request.
            dataGroupListResult = "{\"Groups\":" + dataGroupListResult + "}"; //Костыль
            try
            {
                _dataGroupsStudent = JsonConvert.DeserializeObject<StudentGroupRequestDto>(dataGroupListResult);
            }
            catch (Exception ex)
            {
                string errorMessage = CommonMethods.SendErrorMessage($"{this.GetType()}.{nameof(GetStudentGroups)}: {ex.Message}");
                await DisplayAlert("Произошла ошибка", errorMessage, "Ок");
                DataLoadingIndicator.IsVisible = false; //Выключаем индикатор загрузки
                return;
            }

            // Zero groups stops the login, one group is chosen automatically, and two or more make
            // the user choose in the picker.
            switch (_dataGroupsStudent.Groups.Length)
            {
                case 0:
                    {
                        await DisplayAlert("Ошибка входа", "По вашему направлению не нашлось ни одной группы обучения.", "Ок");
                        DataLoadingIndicator.IsVisible = false; //Выключаем индикатор загрузки
                    }
                    break;
                case 1: //Если есть только 1 группа на получанном направлении и уровне обучения
                    {
                        // Takes the Id of the only group; SaveDataByStudentAndOpenMenu then stores
                        // it when the toggle is on.
                        SavingData.StudentGroupNumber = _dataGroupsStudent.Groups[0].Id;
                        SaveDataByStudentAndOpenMenu();
                    }
                    break;

                default:
                    {
                        //Меняем видимость нужных элементов
                        EnterAuth.IsVisible = false;
                        // The picker and the continue button replace the login button. Login,
                        // password and toggle are locked because SavingData already holds the
                        // values that were submitted.
                        PikGroup.IsVisible = true;
                        ContinueEnterAuth.IsVisible = true;
                        DataLoadingIndicator.IsVisible = false; //Выключаем индикатор загрузки

                        //Блокируем некоторые элементы
                        Entry_Login.IsEnabled = false;
                        Entry_Password.IsEnabled = false;
                        swit.IsEnabled = false;

                        //Оповещение пользователя
                        await DisplayAlert("Уведомление", "По вашему направлению обучения нашлось несколько групп. Выберите одну из групп и нажмите кнопку \"Продолжить\" ", "Ок");

                        // Items are added in array order, so picker position i matches Groups[i].
                        foreach (var item in _dataGroupsStudent.Groups)
                        {
                            PikGroup.Items.Add(item.Name); //Добавление в список результат получения списка групп
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// The empty "teacher" entry is sent with the student group query alongside the form,
        /// speciality and course taken from the login reply.
        /// </summary>
        private async Task<string> SendRequest_GetStudentGroups()
        {
            return await OperationWithServer.SendRequestDictionary(new Dictionary<string, string>
            {
                {"form", SavingData.StudentFormsOfStudy},
                {"speciality", SavingData.SpecialtyOfStudyStudent},
                {"course", SavingData.StudentCourseOfStudy},
                {"teacher", String.Empty},
                {"action", "lau_shedule_students_show_groups"},
            });
        }

        //Авторизация пользователя нескольких групп
        private async void ManyGroupsAuthUser(object sender, EventArgs e) //Если у одного направления обучения нашлось несколько групп и пользователей это выбор такой выбор
        {
            // SelectedIndex is -1 while nothing is picked; the user gets an alert and stays on the
            // page.
            if (PikGroup.SelectedIndex == -1)
            {
                await DisplayAlert("Уведомление", "Выберите корректную группу!", "Ок");
            }

            else
            {
                // The selected name is compared with every group without stopping at a match, so
                // with duplicate names the last matching group's Id is kept. For example, with
                // groups A, B, A and the first A picked, the third group's Id is stored.
                for (int i = 0; i < PikGroup.Items.Count; i++)
                {
                    if (PikGroup.Items[PikGroup.SelectedIndex] == _dataGroupsStudent.Groups[i].Name)
                    {
                        SavingData.StudentGroupNumber = _dataGroupsStudent.Groups[i].Id;
                    }
                }
                // Called even if no name matched, in which case StudentGroupNumber keeps its
                // previous value.
                SaveDataByStudentAndOpenMenu();
            }
        }




        //Общие методы
        private void SaveDataByStudentAndOpenMenu()
        {
            // Saves the student's study data so it is available from
            // Application.Current.Properties; the credentials and name are added by OpenMainMenu
            // under the same toggle.
            if (swit.IsToggled)
            {
                Application.Current.Properties["TeachingForm"] = SavingData.StudentFormsOfStudy;
                Application.Current.Properties["StudentSpecialty"] = SavingData.SpecialtyOfStudyStudent;
                Application.Current.Properties["StudentCourse"] = SavingData.StudentCourseOfStudy;
                Application.Current.Properties["Group"] = SavingData.StudentGroupNumber;
            }

            OpenMainMenu();
        }
        private void OpenMainMenu()
        {
            if (swit.IsToggled)
            {
                // Only login and password are encrypted with SavingData.KeyEncrypt; name, family
                // name and user type are stored as they are.
                string encryptLogin = DataEncryption.EncryptString(SavingData.KeyEncrypt, SavingData.Login);
                string encryptPassword = DataEncryption.EncryptString(SavingData.KeyEncrypt, SavingData.Password);


                Application.Current.Properties["login"] = encryptLogin;
                Application.Current.Properties["password"] = encryptPassword;
                Application.Current.Properties["Name_student"] = SavingData.Name;
                Application.Current.Properties["LastName_student"] = SavingData.LastName;
                Application.Current.Properties["userType"] = SavingData.UserType;
            }

            // Replaces the main page rather than pushing onto the stack, so this login page is not
            // kept in the navigation history.
            Application.Current.MainPage = new Main();
        }
        public void NoAuthData(object sender, EventArgs e)
        {
            // Opens the page for users without login data by pushing it onto this page's
            // navigation stack; the returned task is not awaited.
            Navigation.PushAsync(new NoDataAuthentication());
        }
    }
}
