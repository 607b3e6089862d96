// Stand-in for the Plugin.LatestVersion package (not served here): the app store stand-in. The
// latest version in the store is the installed one (the running app's version).
using System.Reflection;
using System.Threading.Tasks;

namespace Plugin.LatestVersion
{
    public static class CrossLatestVersion
    {
        public static LatestVersionImplementation Current { get; } = new LatestVersionImplementation();
    }

    public class LatestVersionImplementation
    {
        public string InstalledVersionNumber => (Assembly.GetEntryAssembly() ?? typeof(CrossLatestVersion).Assembly).GetName().Version.ToString();

        public Task<string> GetLatestVersionNumber() => Task.FromResult(InstalledVersionNumber);

        public async Task<bool> IsUsingLatestVersion() => await GetLatestVersionNumber() == InstalledVersionNumber;
    }
}
