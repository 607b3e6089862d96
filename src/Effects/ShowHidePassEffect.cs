/*
 * A routing effect that Xamarin.Forms resolves to the platform effect registered under this id.
 */
using Xamarin.Forms;

namespace CalmeTo.Effects
{
    public class ShowHidePassEffect : RoutingEffect
    {
        public string EntryText { get; set; }

        public ShowHidePassEffect() : base("Xamarin.ShowHidePassEffect")
        {

        }
    }
}
