/*
 * Builds a foldable section out of three inner views: a horizontal header row holding the title
 * label and an indicator holder, and a content holder below it that starts hidden. A tap anywhere
 * on the header flips the content's visibility and changes nothing else. The three public
 * properties only pass values through to those inner views, so they can be set in any order after
 * construction.
 */
using Xamarin.Forms;

namespace CalmeTo.CustomControls
{
    /// <summary>
    /// A section that starts folded: its header (Title and IndicatorView) shows or hides
    /// AccordionContentView when tapped.
    /// </summary>
    public class Accordion : ContentView
    {
        readonly Label _title = new Label { HorizontalOptions = LayoutOptions.StartAndExpand, VerticalOptions = LayoutOptions.Center };
        readonly ContentView _indicator = new ContentView { VerticalOptions = LayoutOptions.Center };
        /// <summary>
        /// Starting hidden is what makes the section open folded; the tap handler only ever flips
        /// this flag.
        /// </summary>
        readonly ContentView _content = new ContentView { IsVisible = false };

        public Accordion()
        {
            var header = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { _title, _indicator } };
            var tap = new TapGestureRecognizer();
            // Each tap inverts the current visibility, so two taps bring back the earlier state;
            // the indicator view is not swapped or rotated here.
            tap.Tapped += (s, e) => _content.IsVisible = !_content.IsVisible;
            header.GestureRecognizers.Add(tap);
            Content = new StackLayout { Children = { header, _content } };
        }

        public string Title
        {
            get => _title.Text;
            set => _title.Text = value;
        }

        public View IndicatorView
        {
            get => _indicator.Content;
            set => _indicator.Content = value;
        }

        public View AccordionContentView
        {
            get => _content.Content;
            set => _content.Content = value;
        }
    }
}
