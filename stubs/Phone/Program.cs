// Stands in for the phone: it starts the app as a head project does (LoadApplication(new App())),
// prints the screen on stdout after each command and reads the user's commands from stdin
// (README: "Start"). The app's own Console lines go to stderr.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone
{
    /// <summary>A toast, snackbar or device line: shown until a command after the screen that showed it.</summary>
    sealed class Notice
    {
        public string Line, Action;
        public Action<object> Run;
        public bool Printed;
    }

    static class Program
    {
        /// <summary>The app as its head project loads it, with the screen size in dp that the head sets.</summary>
        public static Func<Application> LoadApplication = () => { CalmeTo.App.screenWidth = 360; CalmeTo.App.screenHeight = 640; return new CalmeTo.App(); };

        public static UiThread Ui;
        /// <summary>Open DisplayAlert / DisplayActionSheet dialogs, until answered.</summary>
        public static readonly List<object> Alerts = new List<object>();
        static readonly List<Notice> notices = new List<Notice>();
        static readonly List<IDictionary<string, object>> notifications = new List<IDictionary<string, object>>();
        static readonly ConcurrentQueue<string> commands = new ConcurrentQueue<string>();
        static TextWriter screen;
        static Application app;

        static void Main(string[] args)
        {
            screen = new StreamWriter(Console.OpenStandardOutput());
            Console.SetOut(Console.Error);
            int network = Array.IndexOf(args, "--network");
            bool online = !(network >= 0 && network + 1 < args.Length && args[network + 1] == "off");

            Ui = new UiThread();
            SynchronizationContext.SetSynchronizationContext(Ui);
            Device.PlatformServices = new PhoneServices();
            Device.Info = new PhoneInfo();
            // The idiom is always Phone in this stub, while Xamarin.Forms on a real device reports
            // the idiom of that device (Tablet, for example).
            Device.SetIdiom(TargetIdiom.Phone);
            Services.Register();
            StandIns.Start(online);
            new Thread(() =>
            {
                for (string line; (line = Console.In.ReadLine()) != null; Ui.Wake()) commands.Enqueue(line);
                commands.Enqueue("quit");
                Ui.Wake();
            }) { IsBackground = true }.Start();

            try
            {
                app = LoadApplication();
                Screen.Watch(app);
                app.SendStart();
            }
            catch (Exception e) { Crash(e); }
            Print(new List<string>(), Settle());
            while (true)
            {
                string line = null;
                Ui.RunUntil(() => commands.TryDequeue(out line), TimeSpan.FromDays(365));
                if (string.IsNullOrWhiteSpace(line)) continue;
                var expiring = notices.Where(n => n.Printed).ToList();
                var said = new List<string>();
                try { Execute(line.Trim(), said); }
                catch (Exception e) { Crash(e); }
                Ui.LastWork = DateTime.UtcNow;
                var frame = Settle();
                if (notices.RemoveAll(expiring.Contains) > 0) frame = Render();
                Print(said, frame);
            }
        }

        static void Execute(string line, List<string> said)
        {
            int space = line.IndexOf(' ');
            var verb = space < 0 ? line : line.Substring(0, space);
            var rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            var (name, text) = (rest.Split(' ')[0], rest.Contains(' ') ? rest.Substring(rest.IndexOf(' ') + 1) : "");
            Element named = null;
            Render().Named.TryGetValue(verb == "check" || verb == "scroll" ? rest : name, out named);
            switch (verb)
            {
                case "show":
                    break;
                case "quit":
                    Quit();
                    break;
                case "tap":
                    var target = Render().Targets.FirstOrDefault(t => t.Keys.Contains(rest));
                    if (target == null) said.Add("unknown target: " + rest);
                    else target.Tap();
                    break;
                case "type" when named is InputView input:
                    // The whole text is set in one step, so TextChanged is raised once and
                    // Completed is not raised, unlike typing on a device, which changes Text at
                    // each keystroke.
                    input.Text = text;
                    break;
                case "pick" when named is Picker picker && picker.Items.Contains(text):
                    picker.SelectedIndex = picker.Items.IndexOf(text);
                    break;
                case "pick" when named?.LogicalChildren.FirstOrDefault(c => Screen.Checked(c) != null && Screen.TextOf(c) == text) is Element radio:
                    radio.SetValue(Screen.Checked(radio), true);
                    break;
                case "check" when named != null && Screen.Checked(named) is BindableProperty check:
                    named.SetValue(check, !(bool)named.GetValue(check));
                    break;
                case "scroll" when named is ListView list:
                    // ItemAppearing is sent for every cell at once, while a device's ListView
                    // sends it only for rows as they scroll into view.
                    foreach (var cell in list.TemplatedItems.ToList()) list.SendCellAppearing(cell);
                    break;
                case "scroll" when named is ItemsView items:
                    int count = items.ItemsSource?.Cast<object>().Count() ?? 0;
                    // The indexes are made up rather than measured: with 10 items this reports
                    // first 0, center 5 and last 9, while a device reports only the items actually
                    // on screen.
                    items.SendScrolled(new ItemsViewScrolledEventArgs { FirstVisibleItemIndex = 0, CenterItemIndex = count / 2, LastVisibleItemIndex = count - 1 });
                    // The threshold event is raised whenever it is enabled (Xamarin.Forms' default
                    // of -1 disables it), wherever the list is, while a device raises it only once
                    // scrolling leaves that many items or fewer.
                    if (items.RemainingItemsThreshold >= 0) items.SendRemainingItemsThresholdReached();
                    break;
                case "answer":
                    Answer(rest, said);
                    break;
                case "back":
                    Back();
                    break;
                case "menu":
                    var drawer = Screen.Path(Screen.Root(app)).OfType<FlyoutPage>().FirstOrDefault();
                    if (drawer == null) said.Add("unknown target: menu");
                    else drawer.IsPresented = true;
                    break;
                case "open" when typeof(CalmeTo.App).Assembly.GetTypes().FirstOrDefault(t => (t.Name == rest || t.FullName == rest) && (typeof(Page).IsAssignableFrom(t) || typeof(View).IsAssignableFrom(t))) is Type type:
                    var opened = Activator.CreateInstance(type);
                    app.MainPage.Navigation.PushModalAsync(new NavigationPage(opened as Page ?? new ContentPage { Title = type.Name, Content = (View)opened }));
                    break;
                case "network" when rest == "on" || rest == "off":
                    StandIns.SetNetwork(rest == "on");
                    break;
                case "push":
                    notifications.Add(StandIns.Push(rest));
                    break;
                case "wait":
                    var next = DateTime.MinValue;
                    if (!Ui.RunUntil(() =>
                        {
                            if (DateTime.UtcNow < next) return false;
                            next = DateTime.UtcNow.AddMilliseconds(100);
                            Screen.Sync(app);
                            return Render().Text.Contains(rest);
                        }, TimeSpan.FromSeconds(30)))
                        said.Add("not shown: " + rest);
                    break;
                case "type":
                case "pick":
                case "check":
                case "scroll":
                case "open":
                case "network":
                    said.Add("unknown target: " + rest);
                    break;
                default:
                    said.Add("unknown command: " + verb);
                    break;
            }
        }

        static void Answer(string text, List<string> said)
        {
            for (int i = Alerts.Count - 1; i >= 0; i--)
            {
                if (Alerts[i] is AlertArguments alert && (text == alert.Accept || text == alert.Cancel))
                {
                    Alerts.RemoveAt(i);
                    alert.SetResult(text == alert.Accept);
                    return;
                }
                if (Alerts[i] is ActionSheetArguments sheet && sheet.Buttons.Append(sheet.Cancel).Append(sheet.Destruction).Contains(text))
                {
                    Alerts.RemoveAt(i);
                    sheet.SetResult(text);
                    return;
                }
            }
            if (text == "Dismiss" && notifications.Count > 0)
            {
                var data = notifications[notifications.Count - 1];
                notifications.Remove(data);
                StandIns.Dismiss(data);
                return;
            }
            said.Add("unknown target: " + text);
        }

        /// <summary>The hardware back button: closes a dialog or the drawer, else the top page's OnBackButtonPressed (then pop); with nothing to go back to the app closes, after asking where App.PromptToConfirmExit says so (the head project's part).</summary>
        static void Back()
        {
            if (Alerts.Count > 0)
            {
                var dialog = Alerts[Alerts.Count - 1];
                Alerts.Remove(dialog);
                if (dialog is AlertArguments alert) alert.SetResult(false);
                else ((ActionSheetArguments)dialog).SetResult(((ActionSheetArguments)dialog).Cancel);
                return;
            }
            var drawer = Screen.Path(Screen.Root(app)).OfType<FlyoutPage>().FirstOrDefault(f => f.IsPresented);
            if (drawer != null) drawer.IsPresented = false;
            else if (!Screen.Root(app).SendBackButtonPressed()) AskExit();
        }

        static async void AskExit()
        {
            if (!((CalmeTo.App)app).PromptToConfirmExit) Quit("APP CLOSED");
            var ask = new AlertArguments("", "Exit the app?", "Yes", "No");
            Alerts.Add(ask);
            if (await ask.Result.Task) Quit("APP CLOSED");
        }

        /// <summary>Runs the UI loop until it is idle and the shown pages are stable, then looks at the screen.</summary>
        static Frame Settle()
        {
            var end = DateTime.UtcNow.AddSeconds(10);
            while (true)
            {
                Ui.RunUntil(() => Ui.Idle(200) && WebViews.Loading == 0, end - DateTime.UtcNow);
                bool changed = Screen.Sync(app);
                if (changed) Ui.LastWork = DateTime.UtcNow;
                var frame = Render();
                if ((!changed && Ui.Idle(0) && WebViews.Loading == 0) || DateTime.UtcNow >= end) return frame;
            }
        }

        static Frame Render()
        {
            var frame = Screen.Render(app);
            foreach (var notice in notices)
            {
                frame.Lines.Add(notice.Line);
                if (notice.Action != null)
                    frame.Targets.Insert(0, new Target { Keys = { notice.Action }, Tap = () => { notices.Remove(notice); notice.Run?.Invoke(notice); } });
            }
            foreach (var data in notifications) frame.Lines.Add("NOTIFICATION: " + data["body"]);
            foreach (var dialog in Alerts)
                frame.Lines.Add(dialog is AlertArguments a
                    ? $"ALERT: {a.Title} | {a.Message} | {string.Join(", ", new[] { a.Accept, a.Cancel }.Where(b => b != null))}"
                    : $"ALERT: {((ActionSheetArguments)dialog).Title} |  | {string.Join(", ", ((ActionSheetArguments)dialog).Buttons.Append(((ActionSheetArguments)dialog).Destruction).Append(((ActionSheetArguments)dialog).Cancel).Where(b => b != null))}");
            return frame;
        }

        static void Print(List<string> said, Frame frame)
        {
            foreach (var line in said.Concat(frame.Lines)) screen.WriteLine(line);
            screen.WriteLine();
            screen.Flush();
            notices.ForEach(n => n.Printed = true);
        }

        /// <summary>Shows a toast, snackbar (with its tappable action) or device line.</summary>
        public static void Notify(string line, string action = null, Action<object> run = null) =>
            Ui.Enqueue(() => notices.Add(new Notice { Line = line, Action = action, Run = run }));

        /// <summary>The app leaves the screen: it sleeps (Properties are saved) and the phone ends.</summary>
        public static void Quit(string last = null)
        {
            var sleep = app?.SendSleepAsync() ?? Task.CompletedTask;
            Ui.RunUntil(() => sleep.IsCompleted, TimeSpan.FromSeconds(5));
            if (last != null) screen.WriteLine(last + Environment.NewLine);
            screen.Flush();
            Environment.Exit(0);
        }

        /// <summary>An exception nothing caught ends the app, as on a phone.</summary>
        public static void Crash(Exception e)
        {
            Console.Error.WriteLine(e);
            screen.WriteLine($"CRASH: {e.GetType().Name}: {e.Message}{Environment.NewLine}");
            screen.Flush();
            Environment.Exit(1);
        }
    }
}
