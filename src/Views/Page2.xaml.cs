/*
 * A Xamarin.Forms page built from compiled XAML, with a handler for collection selection changes.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalmeTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Page2 : ContentPage
    {
        public Page2()
        {
            // Builds the controls declared in the page's XAML, so named elements stay null until
            // it runs.
            InitializeComponent();
        }

        /// <summary>
        /// Its body is empty, so a selection change starts no action from this code.
        /// </summary>
        void ItemsCollectionView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
    }
}
