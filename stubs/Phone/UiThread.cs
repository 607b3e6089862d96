// Stands in for the phone's main thread and for what Xamarin.Forms' Forms.Init sets on a phone:
// one loop with its own SynchronizationContext (posted work, Device.StartTimer timers, the ticker that
// drives animations), Device.PlatformServices and Device.Info.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone
{
    /// <summary>
    /// Post, Send, Enqueue and PhoneServices.BeginInvokeOnMainThread queue work under one lock, and
    /// StartTimer records due times. RunUntil repeats Step, which runs queued work before any due
    /// timer; when nothing is due, it waits for a pulse, for the next due time or for 50 ms,
    /// whichever comes first. A tick that returns true is scheduled again one interval later,
    /// PhoneTicker's 16 ms timers stop once the generation count moves on, and any exception goes
    /// to Program.Crash. Whichever thread constructs UiThread becomes the UI thread, and Send from
    /// any other thread blocks until its work has run.
    /// </summary>
    sealed class UiThread : SynchronizationContext
    {
        readonly object gate = new object();
        readonly Queue<Action> queue = new Queue<Action>();
        readonly List<(DateTime due, TimeSpan every, Func<bool> tick)> timers = new List<(DateTime, TimeSpan, Func<bool>)>();
        readonly Thread thread = Thread.CurrentThread;

        /// <summary>When posted work last ran (timer ticks aside): the loop is idle once this is a while ago.</summary>
        public DateTime LastWork { get; set; } = DateTime.UtcNow;
        public bool IsUiThread => Thread.CurrentThread == thread;
        public bool Idle(int ms) { lock (gate) return queue.Count == 0 && (DateTime.UtcNow - LastWork).TotalMilliseconds >= ms; }

        public override void Post(SendOrPostCallback d, object state) => Enqueue(() => d(state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsUiThread) { d(state); return; }
            using (var done = new ManualResetEventSlim())
            {
                Enqueue(() => { try { d(state); } finally { done.Set(); } });
                done.Wait();
            }
        }

        public override SynchronizationContext CreateCopy() => this;

        public void Enqueue(Action work) { lock (gate) { queue.Enqueue(work); Monitor.PulseAll(gate); } }

        public void Wake() { lock (gate) Monitor.PulseAll(gate); }

        public void StartTimer(TimeSpan every, Func<bool> tick)
        {
            lock (gate) { timers.Add((DateTime.UtcNow + every, every, tick)); Monitor.PulseAll(gate); }
        }

        /// <summary>Runs posted work and due timers until done() holds (true) or the time is up (false).</summary>
        public bool RunUntil(Func<bool> done, TimeSpan max)
        {
            var end = DateTime.UtcNow + max;
            while (!done())
            {
                if (DateTime.UtcNow >= end) return false;
                Step();
            }
            return true;
        }

        void Step()
        {
            Action work = null;
            bool timer = false;
            lock (gate)
            {
                var now = DateTime.UtcNow;
                if (queue.Count > 0) work = queue.Dequeue();
                else
                {
                    int i = timers.FindIndex(t => t.due <= now);
                    if (i < 0)
                    {
                        var wait = timers.Count == 0 ? 50 : Math.Min(50, (timers.Min(t => t.due) - now).TotalMilliseconds);
                        Monitor.Wait(gate, TimeSpan.FromMilliseconds(Math.Max(1, wait)));
                        return;
                    }
                    var (_, every, tick) = timers[i];
                    timers.RemoveAt(i);
                    timer = true;
                    work = () => { if (tick()) StartTimer(every, tick); };
                }
            }
            try { work(); }
            catch (Exception e) { Program.Crash(e); }
            if (!timer) LastWork = DateTime.UtcNow;
        }
    }

    /// <summary>The ticker that drives Xamarin.Forms animations: a 16 ms timer on the UI loop while enabled.</summary>
    sealed class PhoneTicker : Ticker
    {
        int generation;

        protected override void EnableTimer()
        {
            int mine = ++generation;
            Program.Ui.StartTimer(TimeSpan.FromMilliseconds(16), () =>
            {
                if (mine == generation) SendSignals();
                return mine == generation;
            });
        }

        protected override void DisableTimer() => generation++;
    }

    /// <summary>Device.PlatformServices as on an Android phone.</summary>
    sealed class PhoneServices : IPlatformServices
    {
        static readonly HttpClient Http = new HttpClient();

        public bool IsInvokeRequired => !Program.Ui.IsUiThread;
        /// <summary>
        /// Android follows the system's dark setting, but this is always Light.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public string RuntimePlatform => Device.Android;
        public void BeginInvokeOnMainThread(Action action) => Program.Ui.Enqueue(action);
        public Ticker CreateTicker() => new PhoneTicker();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(input)));
        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));
        public Color GetNamedColor(string name) => Color.Default;
        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => await Http.GetStreamAsync(uri, cancellationToken);
        public IIsolatedStorageFile GetUserStoreForApplication() => new AppStore();
        public void OpenUriAction(Uri uri) => Program.Notify("OPEN " + uri);
        public void StartTimer(TimeSpan interval, Func<bool> callback) => Program.Ui.StartTimer(interval, callback);
        public void QuitApplication() => Program.Quit();
        /// <summary>
        /// Android measures the native renderer, but every view gets a size of zero here.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(Size.Zero);

        // Android's sizes in sp.
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10, NamedSize.Small => 14, NamedSize.Medium => 17, NamedSize.Large => 22,
            NamedSize.Body => 16, NamedSize.Caption => 12, NamedSize.Header => 96, NamedSize.Subtitle => 16,
            NamedSize.Title => 24, _ => 14,
        };
    }

    /// <summary>A 360 x 640 dp phone screen at 3x.</summary>
    sealed class PhoneInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 1920);
        public override Size ScaledScreenSize => new Size(360, 640);
        public override double ScalingFactor => 3;
    }

    /// <summary>The app's own file store (Xamarin.Forms keeps its image cache there): a folder in the data folder.</summary>
    sealed class AppStore : IIsolatedStorageFile
    {
        static readonly string Root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "store");
        static string Full(string path) => Path.Combine(Root, path);

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));
        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
            Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
    }
}
