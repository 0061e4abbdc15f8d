/*
 * Request body with the method and auth fields from the base class, plus the teacher "uid".
 */
using Newtonsoft.Json;

namespace CyleFen.Models.Dto.Response
{
    public class TeacherInfoResponseDto : BaseAuthorizationResponseDto
    {
        /// <summary>
        /// Id преподавателя
        /// </summary>
        [JsonProperty("uid")]
        public string Uid { get; set; }
    }
}
