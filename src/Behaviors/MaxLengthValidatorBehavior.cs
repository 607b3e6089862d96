using Xamarin.Forms;

namespace CalmeTo.Behaviors
{
    /// <summary>
    /// Shows the entry's text in red while it is longer than MaxLength.
    /// </summary>
    public class MaxLengthValidatorBehavior : EntryValidatorBehavior
    {
        public static readonly BindableProperty MaxLengthProperty =
            BindableProperty.Create(nameof(MaxLength), typeof(int), typeof(MaxLengthValidatorBehavior), 0);

        public int MaxLength
        {
            get => (int)GetValue(MaxLengthProperty);
            set => SetValue(MaxLengthProperty, value);
        }

        protected override bool IsValid(string text) => text == null || text.Length <= MaxLength;
    }
}
