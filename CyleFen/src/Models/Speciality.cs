/*
 * Id, name and type strings, read from the "speciality" object of a user.
 */
namespace CyleFen.Models
{
    public class Speciality
    {
        public string id { get; set; }

        public string name { get; set; }

        public string type { get; set; }
    }
}
