using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace CalmeTo.Behaviors
{
    /// <summary>
    /// Shows the entry's text in red unless it is 8-16 characters long with one uppercase and one
    /// lowercase letter, as the hint beside the password entries says.
    /// </summary>
    public class PasswordValidationBehavior : Behavior<Entry>
    {
        const string PasswordPattern = @"^(?=.*[a-z])(?=.*[A-Z]).{8,16}$";

        protected override void OnAttachedTo(Entry entry)
        {
            entry.TextChanged += OnTextChanged;
            base.OnAttachedTo(entry);
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            entry.TextChanged -= OnTextChanged;
            base.OnDetachingFrom(entry);
        }

        void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            var isValid = Regex.IsMatch(e.NewTextValue ?? "", PasswordPattern);
            ((Entry)sender).TextColor = isValid ? Color.Default : Color.Red;
        }
    }
}
