/*
 * Reply holding a "user" object. The User is pre-created, so an absent key leaves an empty User
 * rather than null.
 */
using Newtonsoft.Json;

namespace CyleFen.Models.Dto.Request
{
    public class UserInfoRequestDto : BaseRequestDto
    {
        /// <summary>
        /// Данные о пользователе
        /// </summary>
        [JsonProperty("user")]
        public User User = new User();
    }
}
