/*
 * Five string fields with no JSON attributes, so Newtonsoft matches keys to property names
 * ignoring case when reading.
 */
using Newtonsoft.Json;

namespace CyleFen.Models
{
    public class Order
    {
        public string Number { get; set; }


        public string Name { get; set; }

        public string Date { get; set; }

        public string DateStart { get; set; }


        public string DateEnd { get; set; }
    }
}
