/*
 * Plain holder of five strings. It has no JsonProperty attributes, so its lowercase names serve as
 * the JSON keys.
 */
namespace CyleFen.Dto
{
    public class InfoAboutUniversityResponseDto
    {
        public string title { get; set; }

        public string name { get; set; }

        public string address { get; set; }

        public string phone { get; set; }

        public string email { get; set; }
    }
}
