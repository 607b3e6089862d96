namespace CalmeTo.Models
{
    /// <summary>
    /// The user a social sign-in (Facebook, Google) gives back.
    /// </summary>
    public class NetworkAuthData
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string Picture { get; set; }
    }
}
