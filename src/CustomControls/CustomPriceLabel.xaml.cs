/*
 * Shows a product price in a horizontal row, switching between a plain price and a sale view. Five
 * bindable string properties carry the data, and the price labels bind their text to these
 * properties on the control itself, so the row updates when a caller binds or sets them. A change
 * to FromDate or ToDate reruns GetSpecialPrice, which parses both dates and sets which labels are
 * visible. The constructor also runs it once, after creating the labels, because it writes to them
 * and they must exist first.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalmeTo.CustomControls
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomPriceLabel : StackLayout
    {

        /// <summary>
        /// regularPrice is the lone price shown outside a sale. OffregularPrice (struck through)
        /// and specialPrice (red) are shown together during a sale.
        /// </summary>
        Label regularPrice, specialPrice, OffregularPrice, todate, fromdate;
        /// <summary>
        /// All the bindable properties default to an empty string and bind one way from source to
        /// this control. A change of either date picks the visible price labels again.
        /// </summary>
        public static readonly BindableProperty FromDateProperty =
            BindableProperty.Create(propertyName: "FromDate",
                returnType: typeof(string),
                declaringType: typeof(CustomPriceLabel),
                defaultValue: string.Empty,
                defaultBindingMode: BindingMode.OneWay,
                propertyChanged: (bindable, oldValue, newValue) => ((CustomPriceLabel)bindable).GetSpecialPrice());

        public string FromDate
        {
            // GetValue is cast to string, so a null bound or assigned is returned as null rather
            // than thrown on.
            get => (string)GetValue(FromDateProperty);
            set => SetValue(FromDateProperty, value);
        }

        /// <summary>
        /// End of the sale window, parsed by GetSpecialPrice with the same en-US rules as FromDate.
        /// </summary>
        public static readonly BindableProperty ToDateProperty =
            BindableProperty.Create(propertyName: "ToDate",
                returnType: typeof(string),
                declaringType: typeof(CustomPriceLabel),
                defaultValue: string.Empty,
                defaultBindingMode: BindingMode.OneWay,
                propertyChanged: (bindable, oldValue, newValue) => ((CustomPriceLabel)bindable).GetSpecialPrice());

        public string ToDate
        {
            get => (string)GetValue(ToDateProperty);
            set => SetValue(ToDateProperty, value);
        }


        /// <summary>
        /// Text for both regular-price labels; it has no change callback, so updating it changes
        /// the shown amount but not which labels are visible.
        /// </summary>
        public static readonly BindableProperty regularProperty =
            BindableProperty.Create(propertyName: "regular",
                returnType: typeof(string),
                declaringType: typeof(CustomPriceLabel),
                defaultValue: string.Empty,
                defaultBindingMode: BindingMode.OneWay);

        public string regular
        {
            get => (string)GetValue(regularProperty);
            set => SetValue(regularProperty, value);
        }
        /// <summary>
        /// Text for the red sale label, which is visible only while the sale window is open.
        /// </summary>
        public static readonly BindableProperty specialProperty =
           BindableProperty.Create(propertyName: "special",
               returnType: typeof(string),
               declaringType: typeof(CustomPriceLabel),
               defaultValue: string.Empty,
               defaultBindingMode: BindingMode.OneWay);

        public string special
        {
            get => (string)GetValue(specialProperty);
            set => SetValue(specialProperty, value);
        }
        public static readonly BindableProperty skuProperty =
         BindableProperty.Create(propertyName: "sku",
             returnType: typeof(string),
             declaringType: typeof(CustomPriceLabel),
             defaultValue: string.Empty,
             defaultBindingMode: BindingMode.OneWay);

        public string sku
        {
            get => (string)GetValue(skuProperty);
            set => SetValue(skuProperty, value);
        }

        public string _special = "";
        public string _toDate = "";
        public string _fromDate = "";
        public CustomPriceLabel()
        {
            // Horizontal so that the struck-through old price and the sale price sit side by side.
            Orientation = StackOrientation.Horizontal;
            regularPrice = new Label()
            {
                FontSize = 15,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                FormattedText = "৳ {0:F2}",
                IsVisible = false,
                WidthRequest = 60
            };
            // The last argument makes this control the binding source, so the label follows the
            // regular property rather than whatever BindingContext the control inherits.
            regularPrice.SetBinding(Label.TextProperty, new Binding("regular", BindingMode.OneWay, null, null, null, this));
            OffregularPrice = new Label()
            {
                FontSize = 15,
                TextDecorations = TextDecorations.Strikethrough,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                WidthRequest = 60,
                IsVisible = false,
                FormattedText = "N2"
            };
            // Both regular labels bind to the same property and always carry the same text; only
            // their visibility and strikethrough differ.
            OffregularPrice.SetBinding(Label.TextProperty, new Binding("regular", BindingMode.OneWay, null, null, null, this));
            specialPrice = new Label()
            {
                FontSize = 15,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                FormattedText = "৳ {0:F2}",
                WidthRequest = 60,
                IsVisible = false,
                TextColor = Color.Red
            };
            specialPrice.SetBinding(Label.TextProperty, new Binding("special", BindingMode.OneWay, null, null, null, this));
            Console.WriteLine("// from: " + FromDate.ToString());
            Console.WriteLine("// to: " + ToDate.ToString());

            todate = new Label()
            {
                FontSize = 15,
                TextDecorations = TextDecorations.Strikethrough,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                WidthRequest = 60,
                FormattedText = "N2"
            };
            todate.SetBinding(Label.TextProperty, new Binding("ToDate", BindingMode.OneWay, null, null, null, this));
            fromdate = new Label()
            {
                FontSize = 15,
                TextDecorations = TextDecorations.Strikethrough,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                WidthRequest = 60,
                FormattedText = "N2"
            };
            fromdate.SetBinding(Label.TextProperty, new Binding("FromDate", BindingMode.OneWay, null, null, null, this));
            // At this point both dates still hold their empty-string defaults, so this call takes
            // the else branch and starts the control showing only the regular price.
            GetSpecialPrice();
            // Add order sets left-to-right order: plain price, struck-through price, then sale
            // price.
            Children.Add(regularPrice);
            Children.Add(OffregularPrice);
            Children.Add(specialPrice);

        }






        /// <summary>
        /// Picks which price labels are visible from the sale window. A sale shows only if both
        /// dates are non-empty and the current local time lies between them, with both ends
        /// included. If the dates are set but the window is past or not yet open, only the plain
        /// regular price is shown.
        /// </summary>
        void GetSpecialPrice()
        {
            // A fixed en-US culture makes parsing independent of the device culture, so a numeric
            // date is read month first.
            var provider = new CultureInfo("en-US");
            var tdate = ToDate;
            var fdate = FromDate;
            // If either date is null or empty, no sale is possible and the regular price alone is
            // shown.
            if (!string.IsNullOrEmpty(tdate) && !string.IsNullOrEmpty(fdate))
            {
                // Convert.ToDateTime throws FormatException on text it cannot parse; because this
                // runs from the property-changed callback, the exception comes out of the FromDate
                // or ToDate setter.
                var froDate = Convert.ToDateTime(fdate.ToString(), provider);
                DateTime todDate = Convert.ToDateTime(tdate.ToString(), provider);
                // Both ends are inclusive. A date with no time parses as midnight, so a date-only
                // ToDate closes the window at the very start of that day.
                if (froDate <= DateTime.Now && todDate >= DateTime.Now)
                {
                    // Each branch sets all three flags, so the visible set never depends on the
                    // previous call.
                    regularPrice.IsVisible = false;
                    OffregularPrice.IsVisible = true;
                    specialPrice.IsVisible = true;
                }
                else
                {
                    OffregularPrice.IsVisible = false;
                    specialPrice.IsVisible = false;
                    regularPrice.IsVisible = true;
                }

            }
            else
            {
                OffregularPrice.IsVisible = false;
                specialPrice.IsVisible = false;
                regularPrice.IsVisible = true;
            }
        }

    }
}
