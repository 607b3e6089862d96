namespace CalmeTo.Models
{
    /// <summary>
    /// The Google profile (userinfo) fields the sign-in reads.
    /// </summary>
    public class GoogleAuthClass
    {
        public string email { get; set; }
        public string picture { get; set; }
        public string name { get; set; }
    }
}
