using Newtonsoft.Json;

namespace CyleFen.Models.Dto.Request
{
    /// <summary>
    /// Server reply used for the version check: server time plus the current app version.
    /// </summary>
    public class CheckActualInfoRequestDto : BaseRequestDto
    {
        /// <summary>
        /// Текущая дата и время на сервере
        /// </summary>
        [JsonProperty("datetime")]
        public string DatetimeNow { get; set; }

        /// <summary>
        /// Версия приложения
        /// </summary>
        [JsonProperty("version")]
        public string VersionApp { get; set; }
    }
}
