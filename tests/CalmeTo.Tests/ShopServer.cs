using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;

// The shop tests point the process-wide CALMETO_* settings (and the database tests XDG_DATA_HOME) at
// their own server or folder, so the test classes run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace CalmeTo.Tests
{
    /// <summary>
    /// Starts the built shop stand-in (stubs/Shop) on free loopback ports, sets the settings lines
    /// it prints (CALMETO_*) as this process's environment, and stops it on dispose.
    /// </summary>
    public sealed class ShopServer : IDisposable
    {
        readonly Process process;
        static readonly HttpClient Http = new HttpClient();

        /// <summary>The settings lines it printed (CALMETO_*), for a phone session.</summary>
        public Dictionary<string, string> Settings { get; } = new Dictionary<string, string>();

        public ShopServer()
        {
            var dll = typeof(ShopServer).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "ShopDll").Value;
            var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
            foreach (var arg in new[] { Path.GetFullPath(dll), "--port", "0", "--smtp-port", "0" })
                start.ArgumentList.Add(arg);
            process = Process.Start(start);
            string line;
            while ((line = process.StandardOutput.ReadLine()) != "SHOP READY")
            {
                if (line == null)
                    throw new InvalidOperationException("the shop stand-in ended before it was ready");
                var eq = line.IndexOf('=');
                if (line.StartsWith("CALMETO_") && eq > 0)
                {
                    Settings[line.Substring(0, eq)] = line.Substring(eq + 1);
                    Environment.SetEnvironmentVariable(line.Substring(0, eq), line.Substring(eq + 1));
                }
            }
        }

        /// <summary>A test-only endpoint (/_test/sms, /_test/mails, /_test/orders): its JSON.</summary>
        public string Get(string path) => Http.GetStringAsync(Root + path).Result;

        /// <summary>A test-only call (/_test/payment/succeed-next, /_test/reset).</summary>
        public void Post(string path) => Http.PostAsync(Root + path, null).Result.EnsureSuccessStatusCode();

        string Root => new Uri(new Uri(Settings["CALMETO_API"]), "/").ToString().TrimEnd('/');

        public void Dispose()
        {
            process.Kill();
            process.WaitForExit();
            process.Dispose();
        }
    }
}
