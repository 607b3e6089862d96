using Xamarin.Forms;

namespace CalmeTo.Behaviors
{
    /// <summary>
    /// Shows the entry's text in red while IsValid says it is not valid.
    /// </summary>
    public abstract class EntryValidatorBehavior : Behavior<Entry>
    {
        protected abstract bool IsValid(string text);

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
            ((Entry)sender).TextColor = IsValid(e.NewTextValue) ? Color.Default : Color.Red;
        }
    }
}
