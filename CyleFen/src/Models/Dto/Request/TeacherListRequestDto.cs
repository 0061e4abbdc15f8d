using Newtonsoft.Json;

namespace CyleFen.Models.Dto.Request
{
    /// <summary>
    /// Teachers reply; each entry pairs an id with a full name.
    /// </summary>
    public class TeacherListRequestDto : BaseRequestDto
    {
        /// <summary>
        /// Список преподавателей
        /// </summary>
        [JsonProperty("teachers")]
        public BaseUserData[] TeacherList { get; set; }
    }

    /// <summary>
    /// Данные о пользователе/преподователе
    /// </summary>
    public class BaseUserData
    {
        /// <summary>
        /// Id пользователя
        /// </summary>
        [JsonProperty("id")]
        public string Id { get; set; }


        /// <summary>
        /// Полное имя пользователя
        /// </summary>
        [JsonProperty("name")]
        public string FullNameTeacher { get; set; }
    }
}
