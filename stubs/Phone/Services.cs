// Stands in for what a head project registers: Xamarin.Forms' system resources and Properties store,
// and the app's platform services (toasts, snackbars, toolbar badges, the store's rating page, sign-in, web cookies), each
// showing on the screen what a user would see.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Linq;
using System.Net;
using CalmeTo.CustomControls;
using CalmeTo.NetworkResources;
using CalmeTo.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone
{
    /// <summary>
    /// Register puts one instance of each service into Xamarin.Forms' DependencyService, gives
    /// Splat a factory for the cookie store, and subscribes to pages' alert and action-sheet
    /// signals so that their arguments are queued onto the UI loop and added to Program.Alerts.
    /// Toasts, snackbars and the rating page appear as lines through Program.Notify.
    /// </summary>
    static class Services
    {
        // MessagingCenter holds subscribers weakly: this one lives as long as the phone.
        static readonly object subscriber = new object();

        public static void Register()
        {
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new SystemResources());
            DependencyService.RegisterSingleton<IDeserializer>(new PropertyStore());
            DependencyService.RegisterSingleton<IMessage>(new Toasts());
            DependencyService.RegisterSingleton<ISnackbar>(new Snackbars());
            DependencyService.RegisterSingleton<IToolbarItemBadgeService>(new Badges());
            DependencyService.RegisterSingleton<IAppRating>(new AppRating());
            DependencyService.RegisterSingleton<IGoogleAuthService>(new GoogleSignIn());
            Splat.Locator.CurrentMutable.Register(() => new CookieStore(), typeof(IPlatformCookieStore));

            MessagingCenter.Subscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName, (_, a) => Program.Ui.Enqueue(() => Program.Alerts.Add(a)));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName, (_, a) => Program.Ui.Enqueue(() => Program.Alerts.Add(a)));
        }
    }

    sealed class SystemResources : ISystemResourcesProvider
    {
        /// <summary>
        /// The dictionary is empty, so Device.Styles keys find nothing here, whereas the Android
        /// provider fills in its text styles.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>Keeps Application.Properties in a file under the app's data folder, so they survive restarts.</summary>
    sealed class PropertyStore : IDeserializer
    {
        static readonly string File = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "PropertyStore.forms");
        static readonly DataContractSerializer Serializer = new DataContractSerializer(typeof(Dictionary<string, object>));

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            if (!System.IO.File.Exists(File)) return Task.FromResult<IDictionary<string, object>>(null);
            using (var stream = System.IO.File.OpenRead(File))
                return Task.FromResult<IDictionary<string, object>>((Dictionary<string, object>)Serializer.ReadObject(stream));
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            lock (Serializer)
                using (var stream = System.IO.File.Create(File))
                    Serializer.WriteObject(stream, new Dictionary<string, object>(properties));
            return Task.CompletedTask;
        }
    }

    sealed class Toasts : IMessage
    {
        public void LongAlert(string message) => Program.Notify("TOAST: " + message);
        public void ShortAlert(string message) => Program.Notify("TOAST: " + message);
    }

    sealed class Snackbars : ISnackbar
    {
        public void ShowSnackbar(string message, int duration, string actionText, Action<object> action) =>
            Program.Notify($"SNACKBAR: {message} [{actionText}]", actionText, action);
        public void ShowSnackbarShort(string message) => Program.Notify("SNACKBAR: " + message);
        public void ShowSnackbarLong(string message) => Program.Notify("SNACKBAR: " + message);
    }

    /// <summary>The badge shows on its toolbar item's screen line.</summary>
    sealed class Badges : IToolbarItemBadgeService
    {
        public static readonly ConditionalWeakTable<ToolbarItem, string> Values = new ConditionalWeakTable<ToolbarItem, string>();

        public void SetBadge(Page page, ToolbarItem item, string value, Color backgroundColor, Color textColor) => Values.AddOrUpdate(item, value);

        public void SetBadge(View view, int toolbarItemIndex, string value, Color backgroundColor, Color textColor)
        {
            Element e = view;
            while (e != null && !(e is Page)) e = e.Parent;
            if (e is Page page && toolbarItemIndex < page.ToolbarItems.Count)
                Values.AddOrUpdate(page.ToolbarItems[toolbarItemIndex], value);
        }
    }

    sealed class AppRating : IAppRating
    {
        public void RateApp() => Program.Notify("OPEN market://details?id=com.companyname.calmeto");
    }

    /// <summary>The sign-in stand-in: Google sign-in never completes here, the shopper is not signed in.</summary>
    sealed class GoogleSignIn : IGoogleAuthService
    {
        public void Autheticate(IGoogleAuthenticationDelegate googleAuthenticationDelegate) =>
            Program.Ui.Enqueue(googleAuthenticationDelegate.OnAuthenticationCanceled);
    }

    /// <summary>The web views' cookies.</summary>
    sealed class CookieStore : IPlatformCookieStore
    {
        public IEnumerable<Cookie> CurrentCookies => WebViews.Cookies.GetAllCookies().Cast<Cookie>();

        public void DumpAllCookiesToLog()
        {
            foreach (var cookie in CurrentCookies) Console.Error.WriteLine("cookie " + cookie);
        }
    }
}
