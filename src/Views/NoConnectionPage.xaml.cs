/*
 * Code-behind for a Xamarin.Forms page whose content comes entirely from its build-compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalmeTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NoConnectionPage : ContentPage
    {
        public NoConnectionPage()
        {
            // Builds the controls declared in the XAML.
            InitializeComponent();
        }
    }
}
