using System.Collections.Generic;
using System.Net;

namespace CalmeTo.NetworkResources
{
    /// <summary>
    /// The cookies the platform's web view holds; the head project registers it with Splat's
    /// Locator.
    /// </summary>
    public interface IPlatformCookieStore
    {
        IEnumerable<Cookie> CurrentCookies { get; }

        void DumpAllCookiesToLog();
    }
}
