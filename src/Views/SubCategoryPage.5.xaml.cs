using CalmeTo.Globals;
using CalmeTo.Pages;
using CalmeTo.Resx;
using CalmeTo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalmeTo.Views {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SubCategoryPage : ContentPage {
	}
}
