using Newtonsoft.Json;

namespace CyleFen.Models.Dto.Request
{
    /// <summary>
    /// Groups has no JsonProperty, so it binds to a "Groups" key (Newtonsoft matching ignores
    /// case).
    /// </summary>
    public class StudentGroupRequestDto
    {
        public Group[] Groups { get; set; }
    }

    /// <summary>
    /// Информация о группе обучения
    /// </summary>
    public class Group
    {
        ///<summary>
        /// Id группы
        /// </summary>
        [JsonProperty("id")]
        public string Id { get; set; }


        /// <summary>
        /// Название группы
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
