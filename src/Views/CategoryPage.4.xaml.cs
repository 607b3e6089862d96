using FFImageLoading.Forms;
using CalmeTo.Helpers;
using CalmeTo.Models;
using CalmeTo.ViewModels;
using CalmeTo.ViewModels.Base;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using Xamarin.Forms.Xaml;

namespace CalmeTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CategoryPage : ContentPage
    {
        public CategoryPage()
        {
            // Builds the list and row template from the XAML, compiled at build time; nothing
            // named exists before this call.
            InitializeComponent();
        }
    }
}
