using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace CalmeTo.Tests
{
    /// <summary>
    /// Runs the app through the phone stand-in (stubs/Phone, built before the tests) as a process with
    /// the given settings, arguments and an empty data folder; sends it commands and returns the screen
    /// printed after each (README: "Start").
    /// </summary>
    public sealed class PhoneSession : IDisposable
    {
        readonly Process process;
        readonly string dataFolder = Path.Combine(Path.GetTempPath(), "calmeto-phone-" + Guid.NewGuid().ToString("N"));
        readonly StringBuilder log = new StringBuilder();

        /// <summary>The screen printed last (at start, then after each command).</summary>
        public string Screen { get; private set; }

        /// <summary>What the app wrote on stderr, for a failing test's message.</summary>
        public string Log { get { lock (log) return log.ToString(); } }

        public PhoneSession(IDictionary<string, string> settings = null, params string[] args)
        {
            Directory.CreateDirectory(dataFolder);
            var start = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false,
            };
            start.ArgumentList.Add(PhoneDll());
            foreach (var arg in args) start.ArgumentList.Add(arg);
            start.Environment["XDG_DATA_HOME"] = dataFolder;
            start.Environment["HOME"] = dataFolder;
            foreach (var setting in settings ?? new Dictionary<string, string>()) start.Environment[setting.Key] = setting.Value;
            process = Process.Start(start);
            process.ErrorDataReceived += (_, e) => { lock (log) log.AppendLine(e.Data); };
            process.BeginErrorReadLine();
            Screen = ReadScreen();
        }

        /// <summary>Sends one command (tap, type, pick, check, answer, back, menu, scroll, network, push, wait, show) and returns the screen after it.</summary>
        public string Send(string command)
        {
            process.StandardInput.WriteLine(command);
            process.StandardInput.Flush();
            return Screen = ReadScreen();
        }

        /// <summary>Waits (up to 30 s) until the text is on the screen; the screen is returned either way.</summary>
        public string Wait(string text) => Send("wait " + text);

        /// <summary>Sends the command and, unless its screen shows the text yet, waits for it (it must come).</summary>
        public string Until(string command, string text)
        {
            var screen = Send(command);
            screen = screen.Contains(text) ? screen : Wait(text);
            Assert.DoesNotContain("not shown: ", screen);
            return screen;
        }

        /// <summary>Shows the screen again until the text is gone from it (30 s at most); the screen is returned either way.</summary>
        public string WaitGone(string text)
        {
            for (var end = DateTime.UtcNow.AddSeconds(30); Screen.Contains(text) && DateTime.UtcNow < end;) Send("show");
            return Screen;
        }

        // A screen ends with an empty line; the phone ending ends it too.
        string ReadScreen()
        {
            var screen = new StringBuilder();
            var read = Task.Run(() =>
            {
                for (string line; (line = process.StandardOutput.ReadLine()) != null && line.Length > 0;) screen.AppendLine(line);
            });
            if (!read.Wait(TimeSpan.FromSeconds(90))) throw new TimeoutException("the phone printed no screen\n" + screen + Log);
            return screen.ToString();
        }

        static string PhoneDll()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);  // tests/CalmeTo.Tests/bin/<configuration>/net10.0
            var configuration = dir.Parent.Name;
            while (!File.Exists(Path.Combine(dir.FullName, "CalmeTo.sln"))) dir = dir.Parent;
            return Path.Combine(dir.FullName, "stubs", "Phone", "bin", configuration, "net10.0", "Phone.dll");
        }

        public void Dispose()
        {
            try
            {
                process.StandardInput.WriteLine("quit");
                process.StandardInput.Close();
            }
            catch (IOException) { }
            if (!process.WaitForExit(10000)) process.Kill(true);
            process.Dispose();
            Directory.Delete(dataFolder, true);
        }

        /// <summary>Opens the e-mail login from the drawer.</summary>
        public void OpenEmailLogin()
        {
            Send("menu");
            Send("tap LoginBtn");
            Send("tap btnOtherLogin");
            Wait("Login to Basket");
        }

        /// <summary>E-mail login as the seed customer (saves the customer and the address), then home.</summary>
        public void SignInByEmail()
        {
            OpenEmailLogin();
            LogInByEmail("rahim@example.com", "Rahim1234");
        }

        /// <summary>On the open e-mail login: types the e-mail and password and submits them; home shows.</summary>
        public void LogInByEmail(string email, string password)
        {
            Send("type Username " + email);
            Send("type Password " + password);
            Until("tap BtnLoginSubmit", "Popular Items");
        }

        /// <summary>From the open drawer: Profiles, CHANGE, Add Address, the fields typed ("FirstName Karim" ...), Male, Submit; the profile shows.</summary>
        public void AddAddressFromProfile(params string[] fields)
        {
            Send("tap ProfileBtn");
            Send("tap btnAddressChange");
            Send("tap btnChangeAddress");
            foreach (var field in fields)
                Send("type " + field);
            Send("pick GenderPicker Male");
            Until("tap BtnSubmit", "(ProfilePage)");
        }
    }
}
