/*
 * Gives a ViewCell a bindable SelectedBackgroundColor, which defaults to Color.Default and binds
 * one-way; the cell itself only stores the value.
 */
using Xamarin.Forms;

namespace CalmeTo.CustomControls
{
    public class ExtendedViewCell : ViewCell
    {
        public static readonly BindableProperty SelectedBackgroundColorProperty =
            BindableProperty.Create(propertyName: "SelectedBackgroundColor",
                returnType: typeof(Color),
                declaringType: typeof(ExtendedViewCell),
                defaultValue: Color.Default,
                defaultBindingMode: BindingMode.OneWay);

        public Color SelectedBackgroundColor
        {
            get { return (Color)GetValue(SelectedBackgroundColorProperty); }
            set { SetValue(SelectedBackgroundColorProperty, value); }
        }
    }
}
