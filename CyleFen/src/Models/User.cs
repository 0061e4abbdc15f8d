/*
 * User profile from the server with lowercase name fields and a numeric "user_group" read into
 * UserType. It also holds nested Speciality and Form objects. Both are pre-created, so absent keys
 * leave empty objects rather than null.
 */
using CyleFen.Enums;
using Newtonsoft.Json;

namespace CyleFen.Models
{
    public class User
    {
        public string family { get; set; }

        public string name { get; set; }

        public string email { get; set; }

        public string course { get; set; }

        [JsonProperty("user_group")]
        public UserType userGroup { get; set; }

        [JsonProperty("speciality")]
        public Speciality Speciality = new Speciality();

        [JsonProperty("form")]
        public Form Form = new Form();

    }
}
