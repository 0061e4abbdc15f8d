/*
 * Shows the chat with one teacher and keeps it up to date. Each load sends the stored login,
 * password and a message limit to the server. DisplayDialog parses the JSON reply,
 * GenerateChatModel rebuilds the shared _chatData list with day separator rows, and Messages_list
 * is bound to that list again. Sending a message, asking for ten more, and a poll that sees a
 * changed newest timestamp all clear _chatData before they call LoadingDialog again. OnAppearing
 * starts a once-a-minute poll that asks for two messages and compares the newest timestamp with
 * _lastDateOfMessage; OnDisappearing lets the poll end.
 */
using CyleFen.CommonClass;
using CyleFen.Constants;
using CyleFen.Enums;
using CyleFen.Models;
using CyleFen.Models.Dto.Request;
using CyleFen.Models.Dto.Response;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CyleFen.CommonClass.TemplateSelector;

namespace CyleFen
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectedTeacher : ContentPage
    {
        /// <summary>
        /// Teacher id, sent as the user parameter in every request and passed on to the details
        /// page.
        /// </summary>
        private readonly string _idTeacher;
        /// <summary>
        /// A single list instance that is rebuilt in place and never replaced, so the view can only
        /// show changes when ItemsSource is reset.
        /// </summary>
        private readonly List<Message> _chatData = new List<Message>();
        /// <summary>
        /// Raw Datetime of MessageArray[0] from the last completed load, taken before the trimming,
        /// so it has the same form as the untrimmed value that the poll compares against it.
        /// </summary>
        private string _lastDateOfMessage;
        /// <summary>
        /// Limit sent on each full load. It starts at 10, grows by 10 for each upload click and by
        /// 1 for each sent message, and in Default mode it is set to the number of messages
        /// received.
        /// </summary>
        private int _numberOfDisplayedMessages = 10;
        /// <summary>
        /// Set by OnAppearing and cleared by OnDisappearing. The poll reads it only before each
        /// wait, so a loop that is already waiting when the page closes still runs one more poll.
        /// </summary>
        private bool _thisPageIsOpen;
        /// <summary>
        /// Count of polling loops started so far. Only the loop whose number equals it keeps
        /// polling after its wait.
        /// </summary>
        private int _numberOfPollingLoops;


        //=============================   Constructor =============================
        public SelectedTeacher(string teacherId, string teacherName, bool displayingAdditionalinfo)
        {
            InitializeComponent();
            _idTeacher = teacherId;
            TitlePage.Text = teacherName;
            Button_AdditionalInformation.IsVisible = displayingAdditionalinfo;
            // LoadingDialog is async void and is not awaited, so the constructor returns at once
            // and the chat fills in later; the next line hides the indicator without waiting for
            // the load.
            LoadingDialog(UpdateTypeChat.Default);
            DataLoadingIndicator.IsVisible = false;
        }


        //=============================   Methods =============================

        //CreatedChat=========================================
        //This method: asynchronously generates a chat with a person by download data of the server
        private async void LoadingDialog(UpdateTypeChat typeofChat)
        {
            var messagesDataResult = string.Empty;

            try
            {
                messagesDataResult = await SendRequest_LoadingDialog();
            }
            catch (Exception er)
            {
                var errorMessage = CommonMethods.SendErrorMessage($"{GetType()}.{nameof(LoadingDialog)}: {er.Message}");
                // A failed request hides the teacher details button, whatever the mode of the
                // load.
                Button_AdditionalInformation.IsVisible = false;
                await DisplayAlert("Произошла ошибка", errorMessage, "Ок");
                return;
            }

            // An empty or whitespace reply stops here, so the list and the upload button are left
            // as they are.
            if (string.IsNullOrWhiteSpace(messagesDataResult))
            {
                var errorMessage = CommonMethods.SendErrorMessage(
                    $"{GetType()}.{nameof(LoadingDialog)}: {nameof(messagesDataResult)} was empty");
                await DisplayAlert("Произошла ошибка", errorMessage, "Ок");
                return;
            }

            DisplayDialog(messagesDataResult, typeofChat);
        }
        //This method: asynchronously Sending a request for loading dialog to the server
        //return: returns the loading dialog data from the server
        private async Task<string> SendRequest_LoadingDialog()
        {
            // Every call carries the stored credentials. The limit is the current window size, so
            // each reload fetches the whole displayed window again, not only the new messages.
            var data = new ChatResponseDto
            {
                AuthorizationData = new AuthorizationData
                {
                    Login = SavingData.Login,
                    Password = SavingData.Password
                },
                Method = NameServerMethod.Message,
                Parameters = new ChatParameters
                {
                    user = _idTeacher,
                    limit = _numberOfDisplayedMessages
                }
            };

            return await OperationWithServer.SendRequest(data, Url.RequestUrl);
        }
        //This method: displays a chat with a person on the screen
        //[chatData] - The parameter takes the data of the conversation
        private async void DisplayDialog(string chatData, UpdateTypeChat typeofChat)
        {
            var result = JsonConvert.DeserializeObject<MessageListRequestDto>(chatData);
            // A false Access value means the server rejected the credentials, and nothing is
            // rebuilt.
            if (!Convert.ToBoolean(result.Access))
            {
                await DisplayAlert("Ошибка входа",
                    "Вы ввели неправильные входные данные. Пожалуйста, проверьте логин и пароль.",
                    "Ок");

                return;
            }

            // An empty array skips both the button check and the rebuild, so a conversation with
            // no messages gives an empty page.
            if (result.MessageArray.Length == 0)
            {
                return;
            }

            // Runs before the rebuild. In Default mode it can overwrite _numberOfDisplayedMessages
            // with the number of messages received.
            CheckingNumberOfMessages(result.MessageArray.Length, typeofChat);
            GenerateChatModel(result);

            switch (typeofChat)
            {
                case UpdateTypeChat.Default:
                    {
                        Messages_list.ItemsSource = _chatData;
                        // Last() has an element here because the array was non-empty, and the
                        // rebuild added at least one separator and one message.
                        Messages_list.ScrollTo(_chatData.Last(), ScrollToPosition.End, true);
                        break;
                    }
                case UpdateTypeChat.Update:
                    // The same List reference is assigned again. Setting null first makes the
                    // bindable property actually change, so the view reloads the rebuilt contents.
                    Messages_list.ItemsSource = null;
                    Messages_list.ItemsSource = _chatData;
                    break;
                case UpdateTypeChat.SendMessge:
                    Messages_list.ItemsSource = null;
                    Messages_list.ItemsSource = _chatData;
                    Messages_list.ScrollTo(_chatData.Last(), ScrollToPosition.End, true);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(typeofChat), typeofChat, null);
            }
        }
        //This method: It generates a chat room model from the received data
        //[dataChat] - Parameter accepts chat data
        private void GenerateChatModel(MessageListRequestDto dataChat)
        {
            // Holds the day key of the previous message. Because it starts empty, the first
            // message always gets a separator row.
            var oldDate = "";
            // The answer holds the whole conversation shown, so the model is rebuilt from it
            // alone, even when two reloads overlap.
            _chatData.Clear();
            // Read before the loop trims each Datetime in place, so the stored value stays
            // untrimmed.
            _lastDateOfMessage = dataChat.MessageArray[0].Datetime;

            // Walks from the last index down to 0, so element 0 (the one kept in
            // _lastDateOfMessage) becomes the last row, which is the row the view scrolls to.
            for (var number = dataChat.MessageArray.Length - 1; number >= 0; number--)
            {
                //Удаление миллисекунд из строки времени
                dataChat.MessageArray[number].Datetime =
                    dataChat.MessageArray[number].Datetime.Remove(dataChat.MessageArray[number].Datetime.Length - 3);

                //Добавление к сообщению даты, если это сообщение другого дня
                if (oldDate != dataChat.MessageArray[number].Datetime
                    .Remove(dataChat.MessageArray[number].Datetime.Length - 6))
                {
                    // The day key is the trimmed value without its last six characters; for
                    // example, 2021-12-14 09:25 gives 2021-12-14.
                    oldDate = dataChat
                        .MessageArray[number].Datetime
                        .Remove(dataChat.MessageArray[number]
                            .Datetime.Length - 6);

                    // Separator rows carry only a formatted date and TypeInbox "date"; they have
                    // no body.
                    _chatData.Add(new Message
                    {
                        Datetime = FormattingDataMessage(dataChat
                            .MessageArray[number].Datetime),
                        TypeInbox = "date"
                    });
                }

                string typeOfMessage;
                // Incoming and outgoing messages differ only in their TypeInbox value. A View of
                // "1" picks the viewed variant, and any other value picks the not-viewed one.
                if (dataChat.MessageArray[number].Type == TypeOfMessage.InputMessage)
                {
                    typeOfMessage = dataChat.MessageArray[number].View == "1" ? CustomTypeOfMessage.InViewMessage : CustomTypeOfMessage.InNotViewMessage;
                    // Remove(0, 10) drops the date part, so 2021-12-14 09:25 is shown as " 09:25"
                    // with a leading space.
                    _chatData.Add(new Message
                    {
                        Body = CommonMethods.TextEdit(dataChat.MessageArray[number].Body),
                        Datetime = dataChat.MessageArray[number].Datetime.Remove(0, 10),
                        TypeInbox = typeOfMessage
                    });
                }
                else
                {
                    typeOfMessage = dataChat.MessageArray[number].View == "1" ? CustomTypeOfMessage.OutViewMessage : CustomTypeOfMessage.OutNotViewMessage;
                    _chatData.Add(new Message
                    {
                        Body = CommonMethods.TextEdit(dataChat.MessageArray[number].Body),
                        Datetime = dataChat.MessageArray[number].Datetime.Remove(0, 10),
                        TypeInbox = typeOfMessage
                    });
                }

            }
        }

        //SendMessage=========================================
        //This event: Send messages to the server
        private async void SendingMessageByUser(object sender, EventArgs e)
        {
            // Only null or empty text is rejected, so text made of whitespace alone is still sent.
            if (string.IsNullOrEmpty(TextEditor.Text))
            {
                await DisplayAlert("", "Введите сообщение", "Ок");
                return;
            }

            DataLoadingIndicator.IsVisible = true;
            var sendMessageResult = string.Empty;
            try
            {
                sendMessageResult = await SendRequest_SendingMessageByUser();
            }
            catch (Exception er)
            {
                var errorMessage =
                    CommonMethods.SendErrorMessage($"{GetType()}.{nameof(SendingMessageByUser)} : {er.Message}");

                // Each early exit hides the indicator again before showing the alert.
                DataLoadingIndicator.IsVisible = false;
                await DisplayAlert("Произошла ошибка", errorMessage, "Ок");
                return;
            }

            if (string.IsNullOrWhiteSpace(sendMessageResult))
            {
                var errorMessage = CommonMethods.SendErrorMessage(
                    $"{GetType()}.{nameof(SendingMessageByUser)}: {nameof(sendMessageResult)} was empty");
                DataLoadingIndicator.IsVisible = false;
                await DisplayAlert("Произошла ошибка", errorMessage, "Ок");
                return;
            }

            var result = JsonConvert.DeserializeObject<SendMessageRequestDto>(sendMessageResult);

            // The reply field is compared with the exact string "true"; any other value counts as
            // a failed send.
            if (result.Send != "true")
            {
                DataLoadingIndicator.IsVisible = false;
                await DisplayAlert("Уведомление", "Сообщение не было отправлено. Повторите отправку сообщения.",
                    "Ок");

                return;
            }

            // The editor is cleared only after a confirmed send, so after a failure the text is
            // still there to send again.
            TextEditor.Text = "";

            // Raising the limit by one lets the reload include the sent message and still keep the
            // same number of older ones; for example, 10 shown becomes a limit of 11.
            _numberOfDisplayedMessages += 1;
            _chatData.Clear();

            // Not awaited, so the next line hides the indicator before the reload finishes.
            // SendMessge mode leaves the upload button alone and scrolls to the end.
            LoadingDialog(UpdateTypeChat.SendMessge);
            DataLoadingIndicator.IsVisible = false;
        }
        //This method: asynchronously Sending a request for sending message to the server
        //return: returns a string with the results of the operation
        private async Task<string> SendRequest_SendingMessageByUser()
        {
            // The body is read from TextEditor at the moment this request is built.
            var data = new SendMessageInChatResponseDto
            {
                AuthorizationData = new AuthorizationData
                {
                    Login = SavingData.Login,
                    Password = SavingData.Password
                },
                Method = NameServerMethod.SendMessage,
                Parameters = new SendMessageParameters
                {
                    user = _idTeacher,
                    body = TextEditor.Text
                }
            };

            return await OperationWithServer.SendRequest(data, Url.RequestUrl);
        }

        //UpdateChat=========================================
        //This method: checks for new messages every 1 minute
        private async void LoopNewMessage()
        {
            var chatData = string.Empty;
            // Each appearance of the page starts a loop of its own; an older one ends after its
            // wait instead of polling beside the new one.
            var numberOfThisLoop = ++_numberOfPollingLoops;
            while (_thisPageIsOpen)
            {
                // The first check comes a full minute after the page appears.
                await Task.Delay(60000);
                if (numberOfThisLoop != _numberOfPollingLoops)
                {
                    return;
                }

                // Taken before the request. An empty list leaves no timestamp to compare with, so
                // any message that arrives counts as new.
                var searchFirstMessage = _chatData.Count == 0;
                try
                {
                    chatData = await SendRequest_LoopNewMessage();
                }
                catch (Exception er)
                {
                    var errorMessage = CommonMethods.SendErrorMessage(
                        $"{GetType()}.{nameof(LoopNewMessage)}: {er.Message}");

                    await DisplayAlert("Произошла ошибка", errorMessage, "Ок");
                    // A failed poll ends the loop, as an empty reply does.
                    return;
                }

                if (string.IsNullOrWhiteSpace(chatData))
                {
                    var errorMessage = CommonMethods.SendErrorMessage(
                        $"{GetType()}.{nameof(LoopNewMessage)}: {nameof(chatData)}");
                    await DisplayAlert("Произошла ошибка", errorMessage, "Ок");
                    return;
                }

                var result = JsonConvert.DeserializeObject<MessageListRequestDto>(chatData);
                // A rejected login ends the loop, just as errors and empty replies do.
                if (!Convert.ToBoolean(result.Access))
                {
                    await DisplayAlert("Ошибка входа",
                        "Вы ввели неправильные входные данные. Пожалуйста, проверьте логин и пароль.",
                        "Ок");

                    return;
                }

                // In this branch an empty array is passed over without being indexed, and the loop
                // waits again.
                if (searchFirstMessage && result.MessageArray.Length != 0)
                {
                    await DisplayAlert("Уведомление", "У вас новое сообщение!", "Ок");

                    _chatData.Clear();
                    // Update refreshes without scrolling, and the upload button follows the
                    // full-page rule. Polling goes on for the messages after this one.
                    LoadingDialog(UpdateTypeChat.Update);
                    continue;
                }

                // Any difference from the stored raw timestamp counts as a new message, and the
                // whole current window is reloaded. The loop keeps running after that.
                if (!searchFirstMessage && result.MessageArray[0].Datetime != _lastDateOfMessage)
                {
                    await DisplayAlert("Уведомление", "У вас новое сообщение!", "Ок");

                    _chatData.Clear();
                    LoadingDialog(UpdateTypeChat.Update);
                }
            }
        }
        //This method: asynchronously Sending a request for updating chat data to the server
        //return: returns the loading dialog data from the server
        private async Task<string> SendRequest_LoopNewMessage()
        {
            // Asks for only two messages, because the poll uses nothing but the array length and
            // element 0's Datetime.
            var data = new ChatResponseDto
            {
                AuthorizationData = new AuthorizationData
                {
                    Login = SavingData.Login,
                    Password = SavingData.Password
                },
                Method = NameServerMethod.Message,
                Parameters = new ChatParameters
                {
                    user = _idTeacher,
                    limit = 2
                }
            };
            return await OperationWithServer.SendRequest(data, Url.RequestUrl);
        }

        //LoadingMessages=========================================
        //This event: loads ten more messages at the request of the user
        private void Click_UploadMessages(object sender, EventArgs e)
        {
            // For example, 10 becomes 20. In Update mode the button then stays visible only if
            // exactly 20 messages come back.
            _numberOfDisplayedMessages += 10;
            _chatData.Clear();
            LoadingDialog(UpdateTypeChat.Update);
        }
        //This method: checks the number of messages received to determine whether the button displaying additional messages should be disabled
        //[maxNumberOfMessages] - Parameter takes the number of current messages in chat
        //[typeofChat] - The parameter takes the type of manipulation of the chat: The first download, user request, etc.
        private void CheckingNumberOfMessages(int maxNumberOfMessages, UpdateTypeChat typeofChat)
        {
            switch (typeofChat)
            {
                case UpdateTypeChat.Default:
                    {
                        // A count above 9 means the first page of 10 came back full, so older
                        // messages may exist.
                        if (maxNumberOfMessages > 9)
                        {
                            Button_UploadMessages.IsVisible = true;
                            _numberOfDisplayedMessages = maxNumberOfMessages;
                        }
                        else
                        {
                            DisablingMessageUploadButton();
                        }

                        break;
                    }
                case UpdateTypeChat.Update:
                    // A count equal to the limit means more may remain. For example, a limit of 20
                    // with 17 received hides the button.
                    if (maxNumberOfMessages == _numberOfDisplayedMessages)
                    {
                        Button_UploadMessages.IsVisible = true;
                    }
                    else
                    {
                        DisablingMessageUploadButton();
                    }

                    break;
                case UpdateTypeChat.SendMessge:
                    // After sending, the button is left as it is.
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(typeofChat), typeofChat, null);
            }
        }

        //AnotherMethods=========================================
        //This method: disables the button for displaying additional messages on the screen
        private void DisablingMessageUploadButton()
        {
            Button_UploadMessages.IsVisible = false;
            // The height is set to 0 as well, so the hidden button takes no room in the layout.
            Button_UploadMessages.HeightRequest = 0;
        }


        //=============================   Event =============================
        protected override void OnAppearing()
        {
            base.OnAppearing();
            _thisPageIsOpen = true;
            // Starts a new polling loop each time the page appears. The previous loop ends after
            // its delay.
            LoopNewMessage();
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // The loop notices this only at the top of its next iteration. Opening the teacher
            // details page causes this call, and coming back calls OnAppearing, which starts a new
            // loop.
            _thisPageIsOpen = false;
        }

        //Переход на окно дополнительной информации о учителе
        public async void OpenInfoAboutTeacher(object sender, EventArgs e)
        {
            // Pushing this page makes the chat page disappear, which lets the current polling loop
            // end.
            await Navigation.PushAsync(new InfoAboutTeacher(_idTeacher));
        }


        /// <summary>
        /// Turns a value such as 2021-12-14 09:25 into "14 Декабря 2021 г.". The day keeps any
        /// leading zero, for example "05", and a month code outside 01–12 leaves the month empty,
        /// which gives two spaces.
        /// </summary>
        private string FormattingDataMessage(string messDate)
        { // 2021-12-14 09:25:13

            var date = messDate.Remove(10);
            var month = "";
            var day = date.Remove(0, 8);

            // "2021-12-14" without its first five characters is "12-14", and Remove(2, 3) leaves
            // the month code "12".
            switch (date.Remove(0, 5).Remove(2, 3))
            {
                case "01": month = "Января"; break;
                case "02": month = "Февраля"; break;
                case "03": month = "Марта"; break;
                case "04": month = "Апреля"; break;
                case "05": month = "Мая"; break;
                case "06": month = "Июня"; break;
                case "07": month = "Июля"; break;
                case "08": month = "Августа"; break;
                case "09": month = "Сентября"; break;
                case "10": month = "Октября"; break;
                case "11": month = "Ноября"; break;
                case "12": month = "Декабря"; break;
            }

            // date.Remove(4) keeps only the year, for example "2021".
            return day + " " + month + " " + date.Remove(4) + " г.";
        }
    }
}
