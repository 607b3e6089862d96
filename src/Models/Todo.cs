/*
 * A to-do item carrying only a string id, which ISoapService loads, saves and deletes.
 */
namespace CalmeTo.Models
{
    public class Todo
    {
        public string TodoId { get; set; }
    }
}
