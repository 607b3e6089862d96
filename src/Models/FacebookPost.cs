/*
 * Plain containers for a post's message and story text and a picture's Data.
 */
using Newtonsoft.Json;

namespace CalmeTo.Models
{
    public class FacebookPost
    {
        public string Message { get; set; }

        public string Story { get; set; }
    }
    public class Picture
    {
        public Data Data { get; set; }
    }
}
