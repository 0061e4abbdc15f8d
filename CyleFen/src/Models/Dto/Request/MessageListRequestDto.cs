using Newtonsoft.Json;
using System;

namespace CyleFen.Models.Dto.Request
{
    /// <summary>
    /// Message list reply; Total is a string count of unread messages.
    /// </summary>
    public class MessageListRequestDto : BaseRequestDto
    {
        /// <summary>
        /// Общее кол-во сообщений (непрочитанных)
        /// </summary>
        [JsonProperty("total")]
        public string Total { get; set; }


        /// <summary>
        /// Список сообщений
        /// </summary>
        [JsonProperty("messages")]
        public MessageData[] MessageArray { get; set; }
    }

    /// <summary>
    /// Данные о сообщении
    /// </summary>
    public class MessageData
    {
        /// <summary>
        /// Дата и время отправки сообщения
        /// </summary>
        [JsonProperty("datetime")]
        public string Datetime { get; set; }


        /// <summary>
        /// Текст сообщения        
        /// </summary>
        [JsonProperty("body")]
        public string Body { get; set; }

        /// <summary>
        /// Информация о просмотре сообщения : 1 - просмотренно, 0 - не просмотренно
        /// </summary>
        [JsonProperty("view")]
        public string View { get; set; }


        /// <summary>
        /// Тип сообщения
        /// </summary>
        [JsonProperty("type")]
        public string Type { get; set; }


        /// <summary>
        /// Отправитель\получатель сообщения
        /// </summary>
        [JsonProperty("user")]
        public UserInfo User = new UserInfo();
    }

    /// <summary>
    /// Отправитель\получатель сообщения
    /// </summary>
    public class UserInfo
    {
        /// <summary>
        /// Id пользователя
        /// </summary>
        [JsonProperty("uid")]
        public string Id { get; set; }


        /// <summary>
        /// Фамилия пользователя
        /// </summary>
        [JsonProperty("family")]
        public string Family { get; set; }


        /// <summary>
        /// Имя пользователя
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }

    }
}
