/*
 * Loads one teacher's details from the server and shows them on the page, and lets the user copy
 * the teacher's email by tapping it. The constructor starts the load without awaiting it, then
 * attaches the tap handler. The load sends the saved login and the teacher id, parses the JSON
 * reply, and fills the title, the email label and the discipline list. Any failure, empty reply or
 * refused access shows an alert; every exit hides the loading indicator.
 */
using CyleFen.CommonClass;
using CyleFen.Constants;
using CyleFen.Models.Dto.Request;
using CyleFen.Models.Dto.Response;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyleFen
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InfoAboutTeacher : ContentPage
    {
		/// <summary>
		/// Set only when the reply carries a non-blank email; the tap handler prefers it over the
		/// label text captured at construction.
		/// </summary>
		private string teacherEmail;

        public InfoAboutTeacher (string idTeacher)
		{
			InitializeComponent();		
			// This async void call returns at its first await, so the constructor finishes before
			// any data arrives; it shows its own errors.
			GetInformationAboutTeacher(idTeacher);
			// Runs before the load finishes, so the value passed is whatever the label holds at
			// this point.
			CopyEmail(email.Text);
		}
		
		private async void GetInformationAboutTeacher(string teacherId)
		{
			var teacherDataResult = string.Empty;

			try
			{
				teacherDataResult = await SendRequest_GetInformationAboutTeacher(teacherId);
			}
			catch (Exception ex)
			{

				// Each error path hides the loading indicator before returning, so it never stays
				// on screen after an alert.
				var errMess = CommonMethods.SendErrorMessage($"{this.GetType()}.{nameof(GetInformationAboutTeacher)}: {ex.Message}");
				await DisplayAlert("Произошла ошибка", errMess, "Ок");
				IsLoading.IsVisible = false;
				return;
			}

			if(string.IsNullOrWhiteSpace(teacherDataResult))
			{
				var errMess = CommonMethods.SendErrorMessage($"{this.GetType()}.{nameof(GetInformationAboutTeacher)}: {nameof(teacherDataResult)} was empty");
				await DisplayAlert("Произошла ошибка", errMess, "Ок");
				IsLoading.IsVisible = false;
				return;
			}

			// A reply that is not teacher JSON, or lacks the teacher or the employments, is reported
			// like a failed request.
			try
			{
				var infoAboutUserFromJson = JsonConvert.DeserializeObject<TeacherInfoRequestDto>(teacherDataResult);

				// Access is compared as the string "false", not a boolean.
				if (infoAboutUserFromJson.Access == "false")
				{
					await DisplayAlert("Ошибка входа", "Вы ввели неправильные входные данные. Пожалуйста, проверьте логин и пароль.", "Ок");
					IsLoading.IsVisible = false;
					return;
				}

				TitlePage.Text = infoAboutUserFromJson.Teacher.Name;
				// A blank email hides the label and leaves teacherEmail unset.
				if(string.IsNullOrWhiteSpace(infoAboutUserFromJson.Teacher.Email))
				{
					email.IsVisible= false;
				}
				else
				{
					email.Text = $"Почта: {infoAboutUserFromJson.Teacher.Email}";
					teacherEmail = infoAboutUserFromJson.Teacher.Email;
				}

				// ToList copies the employments into the collection the list view binds to.
				DisciplineList.ItemsSource = infoAboutUserFromJson.Teacher.Employments.ToList();
			}
			catch (Exception ex)
			{
				var errMess = CommonMethods.SendErrorMessage($"{this.GetType()}.{nameof(GetInformationAboutTeacher)}: {ex.Message}");
				await DisplayAlert("Произошла ошибка", errMess, "Ок");
				IsLoading.IsVisible = false;
				return;
			}

			IsLoading.IsVisible = false;

		}

		private async Task<string> SendRequest_GetInformationAboutTeacher(string teacherId)
		{
			// The request carries the credentials saved in SavingData and the teacher id as Uid.
			var dataToSend = new TeacherInfoResponseDto
			{
				AuthorizationData = new AuthorizationData
				{
					Login = SavingData.Login,
					Password = SavingData.Password
				},
				Method = "teacher", //-----Это жёстко прописано чтобы получить ФИО преподавателя
				Uid = teacherId
			};

			return await OperationWithServer.SendRequest(dataToSend, Url.RequestUrl);
		}
		
		private void CopyEmail(string Email)
		{
			var tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
			tap.Tapped += async (s, e) => {
			// Falls back to the constructor-time label text until teacherEmail is set.
			await Clipboard.SetTextAsync(teacherEmail ?? Email);
			// The confirmation toast stays for 3000 ms.
			await this.DisplayToastAsync("Почта скопирована",3000);
			};
				email.GestureRecognizers.Add(tap);
		}
	}
}
