using System;
using CalmeTo.Droid.Effects;
using Android.App;
using Android.Graphics;
using Android.Support.V4.View;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly:ResolutionGroupName("AppEffects")]
[assembly:ExportEffect(typeof (SemiTransparentBar), "SemiTransparentBar")]
namespace CalmeTo.Droid.Effects
{
    /// <summary>
    /// Android platform effect for SemiTransparentBar.
    /// </summary>
    public class SemiTransparentBar : PlatformEffect
    {
        /// <summary>
        /// Invokes when effect gets attached to element.
        /// </summary>
        protected override void OnAttached()
        {
            // Failures only log, so a missing activity or older platform leaves the bar unchanged
            // without crashing.
            try {
                var activity = (Activity)Xamarin.Essentials.Platform.CurrentActivity;
                // Alpha 50 of 255 gives a black bar about one fifth opaque.
                activity.Window.SetStatusBarColor(Android.Graphics.Color.Argb(50, 0, 0, 0));
                // Passing null removes any insets listener from the control, leaving default inset
                // handling.
                ViewCompat.SetOnApplyWindowInsetsListener(Control, null);
            }
            catch (Exception ex) {
                Console.WriteLine ("Cannot set the status bar color: " + ex.Message);
            }
        }

        /// <summary>
        /// Invokes when effect gets detached from element.
        /// </summary>
        protected override void OnDetached()
        {
        }
    }
}
