/*
 * Adds a "send" string to the inherited "access" field, although it sits in CyleFen.Models instead
 * of beside its Dto.Request base.
 */
using CyleFen.Models.Dto.Request;
using Newtonsoft.Json;

namespace CyleFen.Models
{
    public class SendMessageRequestDto : BaseRequestDto
    {
        /// <summary>
        /// Текст сообщения
        /// </summary>
        [JsonProperty("send")]
        public string Send { get; set; }
     }
}
