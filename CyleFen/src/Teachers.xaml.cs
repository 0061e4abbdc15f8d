/*
 * Loads a list of teachers from the server when the page is built, shows them in a list view, and
 * opens a detail page for whichever teacher is tapped. The constructor starts the request, which
 * sends the stored login and password along with the teachers method name. The JSON reply is
 * parsed, copied into _data and bound to List_Teacher. Every exit path of the load hides the
 * IsLoading indicator.
 */
using CyleFen.CommonClass;
using CyleFen.Models.Dto.Request;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using static CyleFen.Constants.SavingData;
using CyleFen.Models.Dto.Response;

namespace CyleFen
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Teachers : ContentPage
    {
        /// <summary>
        /// Rows bound to List_Teacher, filled by GetTeacherList.
        /// </summary>
        private readonly List<BaseUserData> _data = new List<BaseUserData>();

        public Teachers()
        {
            InitializeComponent();

            // Started without being awaited, so the constructor returns while the request is still
            // running and the list fills in later.
            GetTeacherList();
        }

        public async void GetTeacherList()
        {
            string teacherDataResult = string.Empty;

            try
            {
                teacherDataResult = await SendRequest_GetTeacherList();
            }
            catch (Exception ex)
            {
                var errorMessage = CommonMethods.SendErrorMessage($"{this.GetType()}.{nameof(GetTeacherList)}: {ex.Message}");
                await this.DisplayAlert("Произошла ошибка", errorMessage, "Ок");
                IsLoading.IsVisible = false;
                return;
            }

            // An empty or whitespace reply is reported the same way as an exception, and the page
            // is left without rows.
            if (string.IsNullOrWhiteSpace(teacherDataResult))
            {
                var errorMessage = CommonMethods.SendErrorMessage($"{this.GetType()}.{nameof(GetTeacherList)}: {nameof(teacherDataResult)} was empty");
                await this.DisplayAlert("Произошла ошибка", errorMessage, "Ок");
                IsLoading.IsVisible = false;
                return;
            }

            var requestResult = JsonConvert.DeserializeObject<TeacherListRequestDto>(teacherDataResult);

            // Access is compared as text, so only the exact string "false" is treated as rejected
            // credentials.
            if (requestResult.Access == "false")
            {
                await this.DisplayAlert("Ошибка входа", "Вы ввели неправильные входные данные. Пожалуйста, проверьте логин и пароль.", "Ок");
                IsLoading.IsVisible = false;
                return;
            }

            var count = requestResult.TeacherList.Length;

            // Copies only the name and Id of each returned teacher into the bound list.
            for (int i = 0; i < count; i++)
            {
                _data.Add(new BaseUserData
                {
                    FullNameTeacher = requestResult.TeacherList[i].FullNameTeacher,
                    Id = requestResult.TeacherList[i].Id
                });
            }

            List_Teacher.ItemsSource = _data;

            IsLoading.IsVisible = false;
        }

        private async Task<string> SendRequest_GetTeacherList()
        {
            return await OperationWithServer.SendRequest(new BaseAuthorizationResponseDto
            {
                AuthorizationData = new AuthorizationData()
                {
                    Login = Login,
                    Password = Password
                },
                Method = Constants.NameServerMethod.Teachers

            }, Constants.Url.RequestUrl);
        }

        public async void ChoosingTeacher(object sender, ItemTappedEventArgs e)
        {
            ((ListView)sender).SelectedItem = null;
            var requestResult = (BaseUserData)e.Item;
            await this.Navigation.PushAsync(new SelectedTeacher(requestResult.Id, requestResult.FullNameTeacher, true));
        }
    }
}
