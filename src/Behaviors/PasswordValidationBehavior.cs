using System.Text.RegularExpressions;

namespace CalmeTo.Behaviors
{
    /// <summary>
    /// Shows the entry's text in red unless it is 8-16 characters long with one uppercase and one
    /// lowercase letter, as the hint beside the password entries says.
    /// </summary>
    public class PasswordValidationBehavior : EntryValidatorBehavior
    {
        const string PasswordPattern = @"^(?=.*[a-z])(?=.*[A-Z]).{8,16}$";

        protected override bool IsValid(string text) => Regex.IsMatch(text ?? "", PasswordPattern);
    }
}
