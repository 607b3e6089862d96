/*
 * Reports whether the Connectivity plugin sees a connection; when it does not, it shows a long
 * alert through IMessage and returns false.
 */
using CalmeTo.CustomControls;
using Plugin.Connectivity;
using Xamarin.Forms;

namespace CalmeTo.Helpers
{
    public class NetworkCheck
    {
        public static bool IsInternet()
        {

            if (CrossConnectivity.Current.IsConnected == false)
            {
                DependencyService.Get<IMessage>().LongAlert("Check your internet connection." );
                return false;
            }

            return true;

        }
		
	   
     
    }
}
