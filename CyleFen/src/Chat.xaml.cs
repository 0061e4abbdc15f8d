/*
 * Shows the user's conversations as a list. Each time the page appears, it asks the server for the
 * latest messages up to a limit, turns each message into a shortened preview row and binds the
 * rows to the list. A toolbar button asks the server for new messages, shows their count in a
 * toast and, if there are any, reloads the list. The "load more" button raises the limit to the
 * server's total and reloads. The limit and the total are fields shared by these paths, and
 * tapping a row opens a page for that conversation's other user.
 */
using HtmlAgilityPack;
using CyleFen.CommonClass;
using CyleFen.Constants;
using CyleFen.Models;
using CyleFen.Models.Dto.Request;
using CyleFen.Models.Dto.Response;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.CommunityToolkit.Extensions;

namespace CyleFen
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Chat : ContentPage
    {
        /// <summary>
        /// Scratch value for one preview text in GetChatMessageData; it is overwritten and then
        /// cleared on every loop pass.
        /// </summary>
        private string _messageBody;
        /// <summary>
        /// Scratch value for the preview style of the current message, chosen by direction and read
        /// state.
        /// </summary>
        private string _messageType;
        /// <summary>
        /// Total conversation count from the last successful load; Click_DownloadMessages uses it
        /// as the new request limit.
        /// </summary>
        private int _maxNumberOfChats;

        public Chat()
        {
            // The refresh button is added here, once per page instance; OnAppearing only reloads
            // data, so returning to the page adds no duplicate buttons.
            InitializeComponent();

            CreateRefreshButton();
        }

        #region Chat list
        /// <summary>
        /// Clearing the selection stops the row from staying highlighted, so tapping the same row
        /// again still raises ItemTapped.
        /// </summary>
        public void SelectChat(object sender, ItemTappedEventArgs e)
        {
            ((ListView)sender).SelectedItem = null;
            // Rows are the Message objects built by GetChatMessageData, so the cast holds for
            // items from this list.
            var message = (Message)e.Item;
            Navigation.PushAsync(new SelectedTeacher(message.ReceiverId, message.FullNameReceiver, false));
        }
        #endregion
        #region Displaying dialogs
        /// <summary>
        /// Request limit sent to the server; it starts at 10 and only grows, to the total, when
        /// Click_DownloadMessages runs.
        /// </summary>
        private int _displayedNumberOfChats = 10;
        /// <summary>
        /// Loads and binds the conversation list; isUpdate is true only on the "load more" path and
        /// keeps AddAllChat hidden after all rows are loaded.
        /// </summary>
        public async void ChatDisplayUpdate(bool isUpdate = false)
        {
            string ChatDataResult = string.Empty;

            try
            {
                // Network or server exceptions end here with an alert; every early return also
                // hides the loading indicator so it does not spin forever.
                ChatDataResult = await SendRequest_ChatDisplayUpdateAsync();
            }
            catch (Exception ex)
            {
                string errorMessage = CommonMethods.SendErrorMessage($"{GetType()}.{nameof(ChatDisplayUpdate)}: {ex.Message}");
                await DisplayAlert("Произошла ошибка", errorMessage, "Ок");
                DataLoadingIndicator.IsVisible = false;
                return;
            }

            if (String.IsNullOrWhiteSpace(ChatDataResult))
            {
                string _errorMessage2 = CommonMethods.SendErrorMessage($"{GetType()}.{nameof(ChatDisplayUpdate)}: {nameof(ChatDataResult)} was empty");
                await DisplayAlert("Произошла ошибка", _errorMessage2, "Ок");
                DataLoadingIndicator.IsVisible = false;
                return;
            }

            MessageListRequestDto response = JsonConvert.DeserializeObject<MessageListRequestDto>(ChatDataResult);

            // If the server rejects the stored login and password, it shows a login error and
            // binds no data.
            if (!Convert.ToBoolean(response.Access))
            {
                await DisplayAlert("Ошибка входа", "Вы ввели неправильные входные данные. Пожалуйста, проверьте логин и пароль.", "Ок");
                DataLoadingIndicator.IsVisible = false;
                return;
            }

            _maxNumberOfChats = Convert.ToInt32(response.Total);

            // With zero conversations, the placeholder is shown and the list is left unchanged.
            if (_maxNumberOfChats == 0)
            {
                NoChat.IsVisible = true;
                AddAllChat.IsVisible = false;
                DataLoadingIndicator.IsVisible = false;
                return;
            }
            else
            {
                NoChat.IsVisible = false;
                // The 10 here matches the starting limit: with 10 or fewer conversations, the
                // first request already returns them all. For example, a total of 25 on a normal
                // load shows the button.
                if (_maxNumberOfChats <= 10)
                    AddAllChat.IsVisible = false;
                else if (!isUpdate)
                    AddAllChat.IsVisible = true;
            }

            // Setting the source to null first makes the ListView drop its old rows before it
            // binds the new list.
            List_Teacher.ItemsSource = null;
            List_Teacher.ItemsSource = GetChatMessageData(response.MessageArray);
            DataLoadingIndicator.IsVisible = false;
        }

        /// <summary>
        /// Отправляет запрос на сервер с ДТО и возвращает ответ в виде строки.
        /// </summary>
        /// <returns></returns>
        private async System.Threading.Tasks.Task<string> SendRequest_ChatDisplayUpdateAsync()
        {
            // The stored login and password are sent with every request; limit caps how many
            // conversations the server returns.
            return await OperationWithServer.SendRequest(new ChatResponseDto()
            {
                AuthorizationData = new AuthorizationData()
                {
                    Login = SavingData.Login,
                    Password = SavingData.Password
                },
                Method = NameServerMethod.Message,
                Parameters = new ChatParameters()
                {
                    onlyUsers = true,
                    limit = _displayedNumberOfChats
                }
            }, Url.RequestUrl);
        }
        #endregion

        #region Geting data for request
        /// <summary>
        /// Получает записи о всех сообщениях в виде пользовательских сообщений.
        /// </summary>
        /// <param name="requestData">Данные о сообщениях в формате пользовательских сообщений.</param>
        /// <returns>Пользовательские сообщения.</returns>
        private IEnumerable<Message> GetChatMessageData(MessageData[] requestData)
        {
            var chatMessageData = new List<Message>();

            foreach (var message in requestData)
            {
                // Each preview is built from the cleaned-up text, not the raw body.
                _messageBody = CommonMethods.TextEdit(message.Body);
                // Messages from users listed in AppSettings.DeveloperIdList show a fixed label
                // instead of the user's own name.
                if (AppSettings.DeveloperIdList.Contains(message.User.Id))
                {
                    message.User.Family = "Разработчики";
                    message.User.Name = "приложения";
                }
                if (message.Type == TypeOfMessage.InputMessage)
                {
                    // Incoming previews keep 36 characters. For example, a 40-character body
                    // becomes its first 36 characters plus "...", 39 in all.
                    if (_messageBody.Length > 36)
                    {
                        _messageBody = _messageBody.Remove(36) + "...";
                    }
                    // Messages whose View is "1" use the read style; any other value uses the
                    // unread style.
                    _messageType = message.View == "1" ? CustomTypeOfMessage.InViewMessage : CustomTypeOfMessage.InNotViewMessage;
                }
                else
                {
                    // Outgoing previews are cut shorter, at 32 characters, before "..." is added.
                    if (_messageBody.Length > 32)
                    {
                        _messageBody = _messageBody.Remove(32) + "...";
                    }
                    _messageType = message.View == "1" ? CustomTypeOfMessage.OutViewMessage : CustomTypeOfMessage.OutNotViewMessage;
                }

                chatMessageData.Add(new Message
                {
                    FullNameReceiver = message.User.Family + " " + message.User.Name,
                    ReceiverId = message.User.Id,
                    Body = _messageBody,
                    TypeInbox = _messageType
                });
                // Clears the scratch field so no text from one message carries over into the next.
                _messageBody = "";
            }

            return chatMessageData;
        }
        #endregion

        /// <summary>
        /// Создает кнопку обновления.
        /// </summary>
        private void CreateRefreshButton()
        {
            var clickItem = new ToolbarItem
            {
                Text = "Обновить",
                Order = ToolbarItemOrder.Primary,
                Priority = 0,
                IconImageSource = "ic_update_button.png"
            };

            // The lambda ignores sender and args; each tap starts a separate SearchNewMessages
            // call.
            clickItem.Clicked += (_, __) =>
            {
                SearchNewMessages();
            };

            //Добавление пункта на панель инструментов
            this.ToolbarItems.Add(clickItem);
        }

        #region New messages

        /// <summary>
        /// Поиск новых сообщений, отображает как подсказку количество сообщений, вызывает обновление сообщений.
        /// </summary>
        private async void SearchNewMessages()
        {
            string newMessageResult = string.Empty;

            try
            {
                newMessageResult = await SendRequest_SearchNewMessages();
            }
            catch (Exception ex)
            {
                string errorMessage = CommonMethods.SendErrorMessage($"{GetType()}.{nameof(SearchNewMessages)}: {ex.Message}");
                await DisplayAlert("Произошла ошибка", errorMessage, "Ок");
                return;
            }

            if (String.IsNullOrWhiteSpace(newMessageResult))
            {
                string _errorMessage2 = CommonMethods.SendErrorMessage($"{GetType()}.{nameof(SearchNewMessages)}: {nameof(newMessageResult)} was empty");
                await DisplayAlert("Произошла ошибка", _errorMessage2, "Ок");
                return;
            }

            NewMessageListRequestDto response = JsonConvert.DeserializeObject<NewMessageListRequestDto>(newMessageResult);

            // Access is checked here as the string "false", so any other value carries on to the
            // count.
            if (response.Access == "false")
            {
                await DisplayAlert("Ошибка входа", "Вы ввели неправильные входные данные. Пожалуйста, проверьте логин и пароль.", "Ок");
                DataLoadingIndicator.IsVisible = false;
                return;
            }

            // Builds the toast text from the count and may also start a list reload, which runs on
            // its own while the toast shows for 3000 ms.
            string _message = DisplayPresenceNewMessages(response.NewMessageList.Length);
            await this.DisplayToastAsync(_message, 3000);
        }

        /// <summary>
        /// Отправляет запрос на наличие новых сообщений и получает ответ в виде строки.
        /// </summary>
        /// <returns>Ответ сервера в виде строки.</returns>
        private async System.Threading.Tasks.Task<string> SendRequest_SearchNewMessages()
        {
            // Sends only credentials and the method name; unlike the list request, it has no
            // parameters.
            return await OperationWithServer.SendRequest(new BaseAuthorizationResponseDto()
            {
                AuthorizationData = new AuthorizationData()
                {
                    Login = SavingData.Login,
                    Password = SavingData.Password
                },
                Method = NameServerMethod.NewMessage
            }, Url.RequestUrl);
        }

        /// <summary>
        /// Показывает количество сообщений. Если есть новые сообщения то обновляет список сообщений с помощью <see cref="ChatDisplayUpdate(bool)"/> функции.
        /// </summary>
        /// <param name="numberNewMessages">Количество сообщений.</param>
        /// <returns>Строка с информацией о сообщениях.</returns>
        private string DisplayPresenceNewMessages(int numberNewMessages)
        {
            string _text;

            // Zero only picks the text. Any positive count also calls ChatDisplayUpdate without
            // awaiting it, because that method is async void.
            switch (numberNewMessages)
            {
                case 0:
                    _text = "Нет новых сообщений";
                    break;
                // A count of exactly 1 gets the singular wording; larger counts use the plural
                // wording.
                case 1:
                    ChatDisplayUpdate();
                    _text = "У вас " + numberNewMessages.ToString() + " новое сообщение.";
                    break;
                default:
                    ChatDisplayUpdate();
                    _text = "У вас " + numberNewMessages.ToString() + " новых сообщения.";
                    break;
            }

            return _text;
        }
        #endregion

        #region Additional load
        /// <summary>
        /// Загрузить еще
        /// </summary>
        private void Click_DownloadMessages(object sender, EventArgs e)
        {
            DataLoadingIndicator.IsVisible = true;

            // Hides the button at once; ChatDisplayUpdate(true) then leaves it hidden.
            AddAllChat.IsVisible = false;
            // Sets the limit to the total from the previous load, so the next request asks for
            // every conversation. For example, a total of 25 gives a limit of 25.
            _displayedNumberOfChats = _maxNumberOfChats;
            ChatDisplayUpdate(true);
        }

        #endregion

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Reloads with the current limit, so after "load more" the full list is fetched again
            // each time the page reappears.
            ChatDisplayUpdate();
        }
    }
}
