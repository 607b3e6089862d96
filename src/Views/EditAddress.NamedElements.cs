/*
 * Parses this page's XAML markup at runtime, then looks up each named element in the page's name
 * scope and stores it in a field of the partial EditAddress page. The rest of the class reaches
 * the back button, title label, form layouts, entries, pickers, checkbox and submit button through
 * these fields. The lookups work only after the markup has been loaded, because the names exist
 * only once parsing has built the tree.
 */
#pragma warning disable CS1591
#pragma warning disable CS0108
#pragma warning disable CS0114
namespace CalmeTo.Views {
    
    /// <summary>
    /// EditAddress
    /// </summary>
    public partial class EditAddress : global::Xamarin.Forms.ContentPage {
        
        /// <summary>
        /// Loads the markup first and binds fields second; calling FindByName before LoadFromXaml
        /// would find nothing to return.
        /// </summary>
        private void __InitComponentRuntime() {
            // Builds the visual tree described by the XAML tied to the EditAddress type into this
            // instance and registers every x:Name in the page's name scope.
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(global::CalmeTo.Views.EditAddress));
            // Each lookup uses the exact x:Name string from the markup, so renaming an element
            // there requires changing the matching string here.
            ImgBack = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ImageButton>(this, "ImgBack");
            // This Label field is named Title, so it hides the string Title property inherited
            // from Page. Within this class, Title means the label, and the CS0108 warning this
            // raises is disabled at the top of the file.
            Title = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "Title");
            Fullform = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "Fullform");
            AddForm = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "AddForm");
            // The text inputs use the app's CustomEntry control, not the stock Entry, so code
            // reading them works with that type.
            FirstName = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::CalmeTo.CustomControls.CustomEntry>(this, "FirstName");
            LastName = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::CalmeTo.CustomControls.CustomEntry>(this, "LastName");
            MobileNumber = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::CalmeTo.CustomControls.CustomEntry>(this, "MobileNumber");
            Email = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::CalmeTo.CustomControls.CustomEntry>(this, "Email");
            Password = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::CalmeTo.CustomControls.CustomEntry>(this, "Password");
            GenderPicker = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Picker>(this, "GenderPicker");
            Address = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::CalmeTo.CustomControls.CustomEntry>(this, "Address");
            City = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::CalmeTo.CustomControls.CustomEntry>(this, "City");
            CountryPicker = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Picker>(this, "CountryPicker");
            chkDefault = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.CheckBox>(this, "chkDefault");
            BtnSubmit = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Button>(this, "BtnSubmit");
        }
    }
}
#pragma warning restore CS1591
#pragma warning restore CS0108
#pragma warning restore CS0114
