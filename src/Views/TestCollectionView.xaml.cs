using System;
using System.Linq;
using System.Net.Http;
using CalmeTo.CustomControls;
using CalmeTo.Models;
using CalmeTo.ViewModels;
using Xamarin.Forms;

namespace CalmeTo.Views
{
    public partial class TestCollectionView : ContentPage
    {

        private MainPageViewModel ViewModel;
        
        public TestCollectionView()
        {
            InitializeComponent();
            // One new view model is stored both as the binding context for the XAML bindings and
            // in the field, so code-behind and bindings share the same instance.
            this.BindingContext = ViewModel = new MainPageViewModel();
            
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            
        }
            


        /// <summary>
        /// Opens a detail page for the first selected item; `as` passes null to ItemDetailPage when
        /// the selection is empty or not a Products.
        /// </summary>
        async void ItemsCollectionView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                var item = e.CurrentSelection.FirstOrDefault();

                ItemDetailPage itemDetailPage = new ItemDetailPage(e.CurrentSelection.FirstOrDefault() as Products);
                await Navigation.PushAsync(itemDetailPage);
            }
            catch(Exception ex)
            {
                // Any error from building or pushing the page is reported through the platform's
                // IMessage implementation as a long alert.
                DependencyService.Get<CalmeTo.CustomControls.IMessage>().LongAlert("Error: " + ex.Message.ToString());
            }
            
            
        }
    }
}
