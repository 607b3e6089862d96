using System.Web.Services.Description;

using CalmeTo.ViewModels;
using CalmeTo.Services;
using CalmeTo.Models;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Plugin.InputKit.Shared;
using Plugin.InputKit.Shared.Controls;
using Plugin.InputKit.Shared.Delegates;
using Plugin.FacebookClient;
using Rg.Plugins.Popup.Services;

namespace CalmeTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LandingPage : ContentPage, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Page shell whose layout comes from the XAML markup; it adds no logic of its own beyond
        /// loading that markup.
        /// </summary>
        public LandingPage()
        {
            // Builds the controls declared in XAML; named elements are null until this runs, so it
            // must come first.
            InitializeComponent();
        }
    }
}
