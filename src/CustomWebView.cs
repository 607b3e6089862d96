using Xamarin.Forms;

namespace CalmeTo
{
    /// <summary>
    /// The WebView the payment and information pages show; the platform renderer draws it.
    /// </summary>
    public class CustomWebView : WebView
    {
    }
}
