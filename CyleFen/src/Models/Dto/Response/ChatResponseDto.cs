using Newtonsoft.Json;

namespace CyleFen.Models.Dto.Response
{
    /// <summary>
    /// Chat history request; parameters go under "data", and limit is expected to be between 1 and
    /// 100.
    /// </summary>
    public class ChatResponseDto : BaseAuthorizationResponseDto
    {
        /// <summary>
        /// Параметры запроса - Id пользователя
        /// </summary>
        [JsonProperty("data")]
        public ChatParameters Parameters = new ChatParameters();
    }

    /// <summary>
    /// Параметры запроса
    /// </summary>
    public class ChatParameters
    {
        /// <summary>
        /// Дата и время начала выборки сообщений
        /// </summary>
        public string start { get; set; }

        /// <summary>
        /// Максимальное кол-во сообщений в выборке
        /// число от 1 до 100
        /// </summary>
        public int limit { get; set; }

        /// <summary>
        /// Id пользователя
        /// </summary>
        public string user { get; set; }


        /// <summary>
        /// Признак выборки только сообщений с пользователями: true - только люди, false - с учетом системных сообщений (по умолчанию false)
        /// </summary>
        public bool onlyUsers { get; set; }


        /// <summary>
        /// Тип
        /// </summary>
        public string type { get; set; }


    }
}
