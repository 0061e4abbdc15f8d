/*
 * Reply carrying an "orders" list of Order items, plus the "access" field inherited from
 * BaseRequestDto.
 */
using CyleFen.Models.Dto.Request;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace CyleFen.Models.Dto.Request
{
    public class OrderRequestDto : BaseRequestDto
    {
        [JsonProperty("orders")]
        public List<Order> OrderList { get; set; }
    }
}
