using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace CalmeTo.Behaviors
{
    /// <summary>
    /// Shows the entry's text in red while it is not an e-mail address.
    /// </summary>
    public class EmailValidatorBehavior : Behavior<Entry>
    {
        const string EmailPattern = @"^[^@\s]+@[^@\s]+\.[^@\s]+$";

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
            var isValid = Regex.IsMatch(e.NewTextValue ?? "", EmailPattern);
            ((Entry)sender).TextColor = isValid ? Color.Default : Color.Red;
        }
    }
}
