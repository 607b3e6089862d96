using Rg.Plugins.Popup.Extensions;
using CalmeTo.Models;
using Xamarin.Forms;

using Xamarin.Forms.Xaml;
using CalmeTo.Services;
using Xamarin.Essentials;
using FFImageLoading.Forms;
using CalmeTo.Firebase.Database;
using CalmeTo.DataModels.SalePromotion;

namespace CalmeTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CategoryPage : ContentPage
    {
        /// <summary>
        /// Page is XAML-only; all behaviour lives in bindings and custom controls.
        /// </summary>
        public CategoryPage()
        {
            // Builds the XAML-declared layout; controls bind to the product fields only after a
            // BindingContext is set.
            InitializeComponent();
        }
    }
}
