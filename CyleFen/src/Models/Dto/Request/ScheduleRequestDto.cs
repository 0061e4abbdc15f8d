/*
 * Shapes a schedule reply made of three weeks: current, previous and next. Each week is a DataWeek
 * with begin and end strings and an array of ScheduleData lessons. Their lowercase property names
 * are used directly as JSON keys.
 */
using Newtonsoft.Json;

namespace CyleFen.Models.Dto.Request
{
    public class ScheduleRequestDto
    {
        /// <summary>
        /// Typed as object, so any JSON value is kept as parsed; Newtonsoft produces a JToken for
        /// objects and arrays.
        /// </summary>
        [JsonProperty("files")]
        public object Files { get; set; }

        /// <summary>
        /// Pre-created, so a reply without this key leaves an empty week rather than null. An
        /// explicit JSON null still sets it to null.
        /// </summary>
        [JsonProperty("current")]
        public DataWeek Current = new DataWeek();

        [JsonProperty("previous")]
        public DataWeek Previous = new DataWeek();

        [JsonProperty("next")]
        public DataWeek Next = new DataWeek();
    }


    public class DataWeek
    {
        /// <summary>
        /// Stays null when the week's JSON has no "data" key.
        /// </summary>
        public ScheduleData[] data { get; set; }

        public string begin { get; set; }

        public string end { get; set; }

    }

    public class ScheduleData
    {
        public string id { get; set; }

        public string discipline { get; set; }

        public string notes { get; set; }

        public string weekday { get; set; }

        public string time { get; set; }

        public string classroom { get; set; }

        public string place { get; set; }

        public string teacher_family { get; set; }

        public string teacher_name { get; set; }

        public string teacher_desgree { get; set; }

        public string group { get; set; }

        public string course { get; set; }

        public string speciality { get; set; }

        public string date { get; set; }

        public string type { get; set; }
    }
}
