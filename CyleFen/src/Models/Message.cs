using Newtonsoft.Json;
using System;

namespace CyleFen.Models
{
    /// <summary>
    /// One chat row shown in the list; TypeInbox drives which template ChatSelector picks,
    /// including the "date" separator value.
    /// </summary>
    public class Message
    {
        /// <summary>
        /// Id пользователя
        /// </summary>
        [JsonProperty("id")]
        public string ReceiverId { get; set; }


        /// <summary>
        /// Полное имя пользователя
        /// </summary>
        [JsonProperty("name")]
        public string FullNameReceiver { get; set; }


        /// <summary>
        /// Текст сообщения
        /// </summary>
        [JsonProperty("body")]
        public string Body { get; set; }


        /// <summary>
        /// Дата последнего присланного сообщения
        /// </summary>
        [JsonProperty("datetime")]
        public string Datetime { get; set; }


        /// <summary>
        /// Просмотрено 1/ нет 0
        /// </summary>
        [Obsolete]
        [JsonProperty("view")]
        public string View { get; set; }


        /// <summary>
        /// Тип сообщения
        /// </summary>
        [JsonProperty("type_inbox")]
        public string TypeInbox { get; set; }

    }
}
