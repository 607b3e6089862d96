/*
 * Shows a web address inside the app under a given title. The constructor stores the title and URL
 * and chooses whether the back button is visible. Each time the page appears, it writes two
 * preference values, shows a loading indicator and animates the progress bar to 90 percent, and
 * only then sets the web view to the stored URL. Web view navigation events show and hide the
 * progress bar, and the back button pops the page off the modal stack.
 */
using System;
using CalmeTo.CustomControls;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

#pragma warning disable CS1591
#pragma warning disable CS0108
#pragma warning disable CS0114
namespace CalmeTo.Views {
    /// <summary>
    /// ExternalLinkWebViewPage
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExternalLinkWebViewPage : ContentPage {

        /// <summary>
        /// Both fields default to empty, so the parameterless constructor leaves the web view with
        /// an empty source.
        /// </summary>
        public string PageName = "";
        public string PageUrl = "";

        public ExternalLinkWebViewPage() {
            InitializeComponent ();
        }
        public ExternalLinkWebViewPage(string name,string url) {
            InitializeComponent();
            
            // The back button is shown only for that exact title string; any other non-empty title
            // hides it. A null or empty title keeps the visibility set in the markup.
            if (!string.IsNullOrEmpty(name))
            {
                if (name== "Pay online via SSLCommerz")
                {
                    ImgBack.IsVisible = true ;
                }
                else
                {
                    ImgBack.IsVisible = false;
                }
            }
            // Title here is a named element with a Text property, not the page's string Title.
            Title.Text = name.ToString();
            PageName = name.ToString();
            PageUrl = url.ToString();
        }

        /// <summary>
        /// OnAppearing
        /// </summary>
        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // Runs on every appearance, overwriting any earlier values stored under these keys.
            Preferences.Set("PageType", "1");
            Preferences.Set("PageFrom", "root");
            #region ActivityIndicator Enabled
            aiLayout.IsVisible = true;
            activityin.IsEnabled = true;
            activityin.IsRunning = true;
            activityin.IsVisible = true;
            #endregion
            // Awaiting the 900 ms linear animation delays loading the URL by about that long, and
            // the indicator stays visible during it.
            await progress.ProgressTo(.9, 900, Easing.Linear);
            // The string converts implicitly to a URL source, so the page is reloaded each time it
            // reappears.
            webView.Source = PageUrl.ToString();
            #region ActivityIndicator Disabled
            activityin.IsEnabled = false;
            activityin.IsRunning = false;
            activityin.IsVisible = false;
            aiLayout.IsVisible = false;
            #endregion
        }

        

        private void WebView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            // The bar keeps the 0.9 value left by the appear animation; these handlers change only
            // its visibility.
            progress.IsVisible = true;
        }

        private void WebView_Navigated(object sender, WebNavigatedEventArgs e)
        {
            progress.IsVisible = false;
        }
        private async void ImgBack_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }
    }
}
#pragma warning restore CS1591
#pragma warning restore CS0108
#pragma warning restore CS0114
