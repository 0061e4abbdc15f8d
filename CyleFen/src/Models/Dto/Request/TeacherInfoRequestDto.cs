using Newtonsoft.Json;

namespace CyleFen.Models.Dto.Request
{
    /// <summary>
    /// Teacher profile reply: name, email and a list of workplaces.
    /// </summary>
    public class TeacherInfoRequestDto : BaseRequestDto
    {

        /// <summary>
        /// Данные преподавателя
        /// </summary>
        [JsonProperty("teacher")]    
        public TeacherData Teacher { get; set; }
    }

    /// <summary>
    /// Employments may be null or empty when the server sends none.
    /// </summary>
    public class TeacherData
    { 
        /// <summary>
        /// Фамилия
        /// </summary>
        [JsonProperty("family")]
        public string Family { get; set; }


        /// <summary>
        /// Имя
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }


        /// <summary>
        /// Почта
        /// </summary>
        [JsonProperty("email")]
        public string Email { get; set; }


        /// <summary>
        /// Место работы
        /// </summary>
        [JsonProperty("employments")]
        public Employments[] Employments { get; set; }

    }

    /// <summary>
    /// Место работы
    /// </summary>
    public class Employments
    {
        /// <summary>
        /// Название
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
