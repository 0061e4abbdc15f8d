using CyleFen.Constants;
using Newtonsoft.Json;

namespace CyleFen.Models.Dto.Response
{
    /// <summary>
    /// Base envelope for every call to the main server: method name plus login and password under
    /// "auth".
    /// </summary>
    public class BaseAuthorizationResponseDto
    {
        [JsonProperty("method")]
        public string Method { get; set; }

        /// <summary>
        /// Информация об авторизации
        /// </summary>
        [JsonProperty("auth")]
        public AuthorizationData AuthorizationData = new AuthorizationData();
    }

    /// <summary>
    /// Информация об авторизации
    /// </summary>
    public class AuthorizationData
    {
        /// <summary>
        /// Логин почта
        /// </summary>
        [JsonProperty("login")]
        public string Login { get; set; }


        /// <summary>
        /// Хешированый пороль
        /// </summary>
        [JsonProperty("password")]
        public string Password { get; set; }
    }
}
