// Stand-in for the Microsoft.AppCenter, .Analytics and .Crashes packages (not served here):
// nothing is sent anywhere; each call writes one line to stderr.
using System;
using System.Linq;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static void Start(string appSecret, params Type[] services) =>
            Console.Error.WriteLine("APPCENTER started " + string.Join(", ", services.Select(s => s.Name)));
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics { }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception) =>
            Console.Error.WriteLine("APPCENTER error " + exception.GetType().Name + ": " + exception.Message);
    }
}
