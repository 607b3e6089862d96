using Xamarin.Forms;

namespace CalmeTo.Behaviors
{
    /// <summary>
    /// Shows the entry's text in red while it is longer than MaxLength.
    /// </summary>
    public class MaxLengthValidatorBehavior : Behavior<Entry>
    {
        public static readonly BindableProperty MaxLengthProperty =
            BindableProperty.Create(nameof(MaxLength), typeof(int), typeof(MaxLengthValidatorBehavior), 0);

        public int MaxLength
        {
            get => (int)GetValue(MaxLengthProperty);
            set => SetValue(MaxLengthProperty, value);
        }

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
            var tooLong = e.NewTextValue != null && e.NewTextValue.Length > MaxLength;
            ((Entry)sender).TextColor = tooLong ? Color.Red : Color.Default;
        }
    }
}
