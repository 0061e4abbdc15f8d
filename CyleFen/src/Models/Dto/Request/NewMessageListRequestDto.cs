using Newtonsoft.Json;

namespace CyleFen.Models.Dto.Request
{
    /// <summary>
    /// New messages reply; the key is "new_Messages" with a capital M and must match the server
    /// exactly.
    /// </summary>
    public class NewMessageListRequestDto : BaseRequestDto
    {
        /// <summary>
        /// Список новых сообщений
        /// </summary>
        [JsonProperty("new_Messages")]
        public NewMessage[] NewMessageList { get; set; }
    }

    /// <summary>
    /// Данные о сообщении
    /// </summary>
    public class NewMessage
    {
        /// <summary>
        /// Кол-во непрочитанных сообщений от данного пользователя
        /// </summary>
        [JsonProperty("count")]
        public string Count { get; set; }


        /// <summary>
        /// Id пользователя
        /// </summary>
        [JsonProperty("from")]
        public string From { get; set; }
    }
}
