/*
 * Carries a single id string under the JSON key "id". Unlike most replies here, it does not derive
 * from BaseRequestDto.
 */
using Newtonsoft.Json;

namespace CyleFen.Models.Dto.Request
{
    public class GetTeacherIdRequestDto
    {

        /// <summary>
        /// Id преподавателя
        /// </summary>
        [JsonProperty("id")]
        public string Id { get; set; }
        
    }
}
