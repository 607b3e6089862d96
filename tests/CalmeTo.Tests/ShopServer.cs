using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;

namespace CalmeTo.Tests
{
    /// <summary>
    /// Starts the built shop stand-in (stubs/Shop) on free loopback ports, sets the settings lines
    /// it prints (CALMETO_*) as this process's environment, and stops it on dispose.
    /// </summary>
    public sealed class ShopServer : IDisposable
    {
        readonly Process process;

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
                    Environment.SetEnvironmentVariable(line.Substring(0, eq), line.Substring(eq + 1));
            }
        }

        public void Dispose()
        {
            process.Kill();
            process.WaitForExit();
            process.Dispose();
        }
    }
}
