// Stands in for Plugin.InputKit (RadioButton, RadioButtonGroupView), which no registry here serves.
// Behaves: tapping a RadioButton checks it and unchecks the rest of its group, whose SelectedItem/SelectedIndex follow the checked one.
using System.Linq;
using Xamarin.Forms;

namespace Plugin.InputKit.Shared.Controls
{
    /// <summary>
    /// A tap sets IsChecked, which redraws the mark. If the parent is a RadioButtonGroupView, the
    /// group unchecks the other buttons and recomputes SelectedIndex and SelectedItem from the
    /// first checked child. Setting SelectedItem checks the first button whose Value equals it, and
    /// that change feeds back along the same path.
    /// </summary>
    public class RadioButton : StackLayout
    {
        public static readonly BindableProperty IsCheckedProperty =
            BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(RadioButton), false, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((RadioButton)b).OnIsCheckedChanged());

        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(RadioButton), null,
                propertyChanged: (b, o, n) => ((RadioButton)b)._label.Text = (string)n);

        public static readonly BindableProperty TextFontSizeProperty =
            BindableProperty.Create(nameof(TextFontSize), typeof(double), typeof(RadioButton),
                defaultValueCreator: b => ((RadioButton)b)._label.FontSize,
                propertyChanged: (b, o, n) => ((RadioButton)b)._label.FontSize = (double)n);

        public static readonly BindableProperty FontFamilyProperty =
            BindableProperty.Create(nameof(FontFamily), typeof(string), typeof(RadioButton), null,
                propertyChanged: (b, o, n) => ((RadioButton)b)._label.FontFamily = (string)n);

        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(nameof(Value), typeof(object), typeof(RadioButton));

        private readonly Label _box = new Label { Text = "○", VerticalOptions = LayoutOptions.Center };
        private readonly Label _label = new Label { VerticalOptions = LayoutOptions.Center };

        public RadioButton()
        {
            Orientation = StackOrientation.Horizontal;
            Children.Add(_box);
            Children.Add(_label);
            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) => IsChecked = true;
            GestureRecognizers.Add(tap);
        }

        public bool IsChecked
        {
            get => (bool)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public double TextFontSize
        {
            get => (double)GetValue(TextFontSizeProperty);
            set => SetValue(TextFontSizeProperty, value);
        }

        public string FontFamily
        {
            get => (string)GetValue(FontFamilyProperty);
            set => SetValue(FontFamilyProperty, value);
        }

        /// <summary>What the group's SelectedItem is while this button is checked.</summary>
        public object Value
        {
            get => GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        private void OnIsCheckedChanged()
        {
            _box.Text = IsChecked ? "◉" : "○";
            (Parent as RadioButtonGroupView)?.OnChildChecked(this);
        }
    }

    public class RadioButtonGroupView : StackLayout
    {
        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(RadioButtonGroupView), null, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((RadioButtonGroupView)b).Check(n));

        private static readonly BindablePropertyKey SelectedIndexPropertyKey =
            BindableProperty.CreateReadOnly(nameof(SelectedIndex), typeof(int), typeof(RadioButtonGroupView), -1);

        public static readonly BindableProperty SelectedIndexProperty = SelectedIndexPropertyKey.BindableProperty;

        /// <summary>The checked button's Value; null while none is checked.</summary>
        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        /// <summary>The checked button's place among the group's buttons; -1 while none is checked.</summary>
        public int SelectedIndex => (int)GetValue(SelectedIndexProperty);

        private RadioButton[] Buttons => Children.OfType<RadioButton>().ToArray();

        private void Check(object item)
        {
            var button = Buttons.FirstOrDefault(x => Equals(x.Value, item));
            if (button != null)
            {
                button.IsChecked = true;
            }
        }

        internal void OnChildChecked(RadioButton button)
        {
            if (button.IsChecked)
            {
                foreach (var other in Buttons.Where(x => x != button))
                {
                    other.IsChecked = false;
                }
            }
            var buttons = Buttons;
            var chosen = buttons.FirstOrDefault(x => x.IsChecked);
            SetValue(SelectedIndexPropertyKey, System.Array.IndexOf(buttons, chosen));
            SelectedItem = chosen?.Value;
        }
    }
}
