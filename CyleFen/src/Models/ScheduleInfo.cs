/*
 * Internal class holding one lesson's strings: date, discipline, time, notes, type, place and a
 * single teacher string. It also has the "access" field inherited from BaseRequestDto.
 */
using CyleFen.Models.Dto.Request;
using Newtonsoft.Json;

namespace CyleFen.Models
{
    class ScheduleInfo : BaseRequestDto
    {
        public string date { get; set; }

        public string discipline { get; set; }


        public string time { get; set; }

        public string notes { get; set; }

        public string type { get; set; }

        public string place { get; set; }

        public string teacher { get; set; }

    }
}
