/*
 * Error report body, built by OperationWithServer.SendRequestError. It inherits the method and
 * auth fields and puts the error text under "send".
 */
using Newtonsoft.Json;

namespace CyleFen.Models.Dto.Response
{
    public class SendErrorResponseDto : BaseAuthorizationResponseDto
    {
        /// <summary>
        /// Текст ошибки
        /// </summary>
        [JsonProperty("send")]
        public string TextError { get; set; }


    }
}
