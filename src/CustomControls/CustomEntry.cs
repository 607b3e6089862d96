/*
 * Adds two bindable settings to an Entry, border colour (default Gray) and curved corners (default
 * true), for the platform renderer to read. Because they are bindable properties, XAML styles and
 * bindings can set them like any built-in Entry property.
 */
using Xamarin.Forms;

namespace CalmeTo.CustomControls
{
    /// <summary>
    /// An Entry whose border colour and rounded corners the platform renderer draws.
    /// </summary>
    public class CustomEntry : Entry
    {
        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(CustomEntry), Color.Gray);

        /// <summary>
        /// The default of true means corners are curved unless a page turns them off.
        /// </summary>
        public static readonly BindableProperty IsCurvedCornersEnabledProperty =
            BindableProperty.Create(nameof(IsCurvedCornersEnabled), typeof(bool), typeof(CustomEntry), true);

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        public bool IsCurvedCornersEnabled
        {
            get => (bool)GetValue(IsCurvedCornersEnabledProperty);
            set => SetValue(IsCurvedCornersEnabledProperty, value);
        }
    }
}
