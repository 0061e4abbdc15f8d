using Newtonsoft.Json;

namespace CyleFen.Models.Dto.Response
{
    /// <summary>
    /// Request for sending a chat message: lowercase body and user go under "data".
    /// </summary>
    public class SendMessageInChatResponseDto : BaseAuthorizationResponseDto
    {
        /// <summary>
        /// Параметры запроса
        /// </summary>
        [JsonProperty("data")]
        public SendMessageParameters Parameters = new SendMessageParameters();
    }

    /// <summary>
    /// Параметры запроса
    /// </summary>
    public class SendMessageParameters
    {
        /// <summary>
        /// Текст сообщения
        /// </summary>
        public string body { get; set; }

        /// <summary>
        /// Id пользователя
        /// </summary>
        public string user { get; set; }
    }
}
