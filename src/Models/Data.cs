namespace CalmeTo.Models
{
    /// <summary>
    /// The "data" object of a Picture (its url).
    /// </summary>
    public class Data
    {
        public string Url { get; set; }
    }
}
