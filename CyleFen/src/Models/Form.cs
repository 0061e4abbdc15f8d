/*
 * An id and name pair, read from the "form" object of a user.
 */
namespace CyleFen.Models
{
    public class Form
    {
        public string id { get; set; }

        public string name { get; set; }
    }
}
