using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using CalmeTo.ViewModels;

namespace CalmeTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScrollViewPage : ContentPage
    {

        public ScrollViewPage()
        {
            Title = "Scroll View";
            InitializeComponent();

            // Set after InitializeComponent so the XAML bindings (Products, RefreshCommand,
            // IsBusy) resolve against this view model; the Title binding then replaces the title
            // set above.
            BindingContext = new ScrollViewModel();
        }

        /// <summary>
        /// Never wired in the XAML, which uses RemainingItemsThresholdReachedCommand instead.
        /// </summary>
        private void CollectionView_RemainingItemsThresholdReached(object sender, EventArgs e)
        {
        }

        private void ViewCell_Tapped(object sender, EventArgs e)
        {
        }

        private void collectionView_Scrolled(object sender, ItemsViewScrolledEventArgs e)
        {
            System.Console.Write("///=====" + e.HorizontalDelta.ToString());
        }
    }
}
