/*
 * Loads the signed-in user's orders from the server when the page is built and shows them in a
 * list. The constructor starts UploadingOrders, which sends the saved login and password with the
 * Orders method name and parses the JSON reply. It rejects a refused-access reply, then maps each
 * entry to a display model with reformatted start and end dates. The request error, blank reply,
 * refused-access and success paths each hide the loading indicator.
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
    public partial class Order : ContentPage
    {
        public Order()
        {
            InitializeComponent();
            // Not awaited, so the constructor returns while the load continues; exceptions thrown
            // after the try block end in an async void method.
            UploadingOrders();
        }

        private async void UploadingOrders()
        {
            var ordersResult = string.Empty;
            try
            {
                ordersResult = await SendRequest_UploadingOrders();
            }
            catch (Exception ex)
            {
                // The alert shows the text that SendErrorMessage returns, not the raw exception
                // message.
                var errorDto = CommonMethods.SendErrorMessage($"{GetType()}.{nameof(UploadingOrders)}: {ex.Message}");
                await DisplayAlert("Произошла ошибка", errorDto, "Ок");
                DataLoadingIndicator.IsVisible = false;
                return;
            }

            // A reply of only whitespace is handled like an empty one, before deserializing is
            // attempted.
            if (string.IsNullOrWhiteSpace(ordersResult))
            {
                var errorDto = CommonMethods.SendErrorMessage($"{GetType()}.{nameof(UploadingOrders)}: {nameof(ordersResult)} was empty");
                await DisplayAlert("Произошла ошибка", errorDto, "Ок");
                DataLoadingIndicator.IsVisible = false;
                return;
            }
            var request = JsonConvert.DeserializeObject<OrderRequestDto>(ordersResult);
            // Access is compared as the string "false"; any other value, including null, goes on
            // to read OrderList.
            if (request.Access == "false")
            {
                await DisplayAlert("Ошибка входа", "Вы ввели неправильные входные данные. " +
                    "Пожалуйста, проверьте логин и пароль.", "Ок" );
                DataLoadingIndicator.IsVisible = false;
                return;
            }
            // Number, Name and Date are copied unchanged; only the start and end dates pass
            // through DateFormatting, so a null start date shows as "-".
            var requestList = request.OrderList.Select(order => new Models.Order
            {
                Number = order.Number,
                Name = order.Name,
                Date = order.Date,
                DateStart = DateFormatting(order.DateStart),
                DateEnd = DateFormatting(order.DateEnd)
            }).ToList();
            DataOpen.ItemsSource = requestList;
            DataLoadingIndicator.IsVisible = false;
        }
        private async Task<string> SendRequest_UploadingOrders()
        {
            // The credentials are read from SavingData at call time, and the raw reply text is
            // returned for UploadingOrders to parse.
            return await OperationWithServer.SendRequest(new BaseAuthorizationResponseDto
            {
                AuthorizationData = new AuthorizationData
                {
                    Login = SavingData.Login,
                    Password = SavingData.Password
                },
                Method = NameServerMethod.Orders
            }, Url.RequestUrl);
        }
        
        /// <summary>
        /// Reorders a dash-separated date into dot order, e.g. "2023-09-01" becomes "01.09.2023";
        /// null becomes "-". Fewer than three parts throws IndexOutOfRangeException.
        /// </summary>
        static string DateFormatting(string date)
        {
            if (date == null) { return "-"; }
            var splittedDate = date.Split('-');
            // Parts past the third are dropped, so "2023-09-01-05" still gives "01.09.2023".
            return $"{splittedDate[2]}.{splittedDate[1]}.{splittedDate[0]}";
        }
    }
}
