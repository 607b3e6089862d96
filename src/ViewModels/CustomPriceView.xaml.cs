/*
 * Switches between two price layouts by date: StackTwo shows while the current time lies inside
 * the FromDate–ToDate range, and StackOne shows otherwise. The constructor registers a
 * PropertyChanged handler that parses the two date strings and sets both stacks' visibility.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalmeTo.ViewModels
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomPriceView : ContentView
    {
        /// <summary>
        /// Both dates default to an empty string, which the handler treats as missing, so StackOne
        /// shows.
        /// </summary>
        public static readonly BindableProperty FromDateProperty = BindableProperty.Create(nameof(FromDate), typeof(string), typeof(CustomPriceView), "");
        public static readonly BindableProperty ToDateProperty = BindableProperty.Create(nameof(ToDate), typeof(string), typeof(CustomPriceView), "");

        public string FromDate
        {
            get { return (string)GetValue(FromDateProperty); }
            set { SetValue(FromDateProperty, value); }
        }

        public string ToDate
        {
            get { return (string)GetValue(ToDateProperty); }
            set { SetValue(ToDateProperty, value); }
        }

        public static readonly BindableProperty regularProperty = BindableProperty.Create(nameof(regular), typeof(string), typeof(CustomPriceView), string.Empty);

        public string regular
        {
            get { return (string)GetValue(regularProperty); }
            set { SetValue(regularProperty, value); }
        }

        /// <summary>
        /// Neither regular nor special affects which stack shows, because the handler ignores their
        /// property names.
        /// </summary>
        public static readonly BindableProperty specialProperty = BindableProperty.Create(nameof(special), typeof(string), typeof(CustomPriceView), string.Empty);
        public string special
        {
            get { return (string)GetValue(specialProperty); }
            set { SetValue(specialProperty, value); }
        }
        public CustomPriceView()
        {
            InitializeComponent();

            // FromDate and ToDate are set after the constructor runs (from markup or a binding), so
            // the price stack is picked again each time either of them changes.
            PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName != nameof(FromDate) && e.PropertyName != nameof(ToDate)) return;
                // Using en-US reads a numeric string month before day on any device;
                // Convert.ToDateTime throws FormatException on text it cannot parse.
                var culture = new CultureInfo("en-US");
                var toDate = ToDate;
                var fromDate = FromDate;
                if (!String.IsNullOrEmpty(toDate) && !String.IsNullOrEmpty(fromDate))
                {
                    var StartDate = Convert.ToDateTime(fromDate.ToString(), culture);
                    var EndDate = Convert.ToDateTime(toDate.ToString(), culture);
                    // Both bounds are inclusive and use local time at the moment of the change;
                    // nothing re-checks later as the clock passes a bound.
                    if (StartDate <= DateTime.Now && EndDate >= DateTime.Now)
                    {
                        StackOne.IsVisible = false;
                        StackTwo.IsVisible = true;
                    }
                    else
                    {
                        StackOne.IsVisible = true;
                        StackTwo.IsVisible = false;
                    }
                }
                else
                {
                    // Also reached while only one date is set: if FromDate arrives first, StackOne
                    // shows until ToDate triggers the handler again.
                    StackOne.IsVisible = true;
                    StackTwo.IsVisible = false;

                }
            };
        }
    }
}
