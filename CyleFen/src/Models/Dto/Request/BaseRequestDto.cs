/*
 * Base for server reply DTOs. It adds the "access" field, which every subclass inherits.
 */
using Newtonsoft.Json;

namespace CyleFen.Models.Dto.Request
{
    public class BaseRequestDto
    {
        [JsonProperty("access")]
        public string Access { get; set; }

    }
}
