using System.Text.RegularExpressions;

namespace CalmeTo.Behaviors
{
    /// <summary>
    /// Shows the entry's text in red while it is not an e-mail address.
    /// </summary>
    public class EmailValidatorBehavior : EntryValidatorBehavior
    {
        const string EmailPattern = @"^[^@\s]+@[^@\s]+\.[^@\s]+$";

        protected override bool IsValid(string text) => Regex.IsMatch(text ?? "", EmailPattern);
    }
}
