// Stand-in for the phone's platform (Xamarin.Forms' Android or iOS part, which needs a device): one UI
// thread, the platform services Xamarin.Forms calls, and the system resources. Nothing is drawn.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PhoneHost
{
    /// <summary>The phone's one UI thread: work posted to it runs in order, and it knows when it is idle.</summary>
    public class UiThread : SynchronizationContext
    {
        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        private readonly Thread _thread;
        private int _pending;

        public event Action<Exception> Crashed;
        public event Action AfterWork;

        public UiThread()
        {
            _thread = new Thread(Run) { IsBackground = true, Name = "UI" };
            _thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == _thread;

        public DateTime LastWork { get; private set; } = DateTime.UtcNow;

        public bool IsIdle => Volatile.Read(ref _pending) == 0;

        public void BeginInvoke(Action action)
        {
            Interlocked.Increment(ref _pending);
            _queue.Add(action);
        }

        public T Invoke<T>(Func<T> func)
        {
            if (IsCurrent) return func();
            var done = new TaskCompletionSource<T>();
            BeginInvoke(() =>
            {
                try { done.SetResult(func()); }
                catch (Exception e) { done.SetException(e); }
            });
            return done.Task.GetAwaiter().GetResult();
        }

        public override void Post(SendOrPostCallback d, object state) => BeginInvoke(() => d(state));

        public override void Send(SendOrPostCallback d, object state) => Invoke(() => { d(state); return 0; });

        private void Run()
        {
            SetSynchronizationContext(this);
            foreach (var action in _queue.GetConsumingEnumerable())
            {
                // An exception from posted work goes to Crashed and the loop keeps running, where
                // on a device an unhandled exception on the main thread ends the app.
                try { action(); }
                catch (Exception e) { Crashed?.Invoke(e); }
                try { AfterWork?.Invoke(); }
                catch (Exception e) { Crashed?.Invoke(e); }
                LastWork = DateTime.UtcNow;
                Interlocked.Decrement(ref _pending);
            }
        }
    }

    internal class PlatformServices : IPlatformServices
    {
        private readonly UiThread _ui;

        public PlatformServices(UiThread ui) { _ui = ui; }

        public bool IsInvokeRequired => !_ui.IsCurrent;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// Always Light in this stub, where the Android platform reports the device's current
        /// theme.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => _ui.BeginInvoke(action);

        public Ticker CreateTicker() => new PhoneTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) =>
            BitConverter.ToString(MD5.HashData(Encoding.UTF8.GetBytes(input))).Replace("-", "");

        /// <summary>
        /// Fixed sizes that ignore the target element type and useOldSizes, where Android takes the
        /// sizes from the platform and uses both arguments.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10,
            NamedSize.Small => 12,
            NamedSize.Medium => 16,
            NamedSize.Large => 20,
            NamedSize.Title => 24,
            NamedSize.Header => 28,
            _ => 14,
        };

        /// <summary>
        /// Every name gives Color.Default in this stub, while Android maps its known system color
        /// names to real colors.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) =>
            await new HttpClient().GetStreamAsync(uri, cancellationToken);

        public IIsolatedStorageFile GetUserStoreForApplication() => new AppStorage();

        /// <summary>
        /// The URI is only written to standard output, where Android opens it in the browser.
        /// </summary>
        public void OpenUriAction(Uri uri) => Console.WriteLine($"[browser] {uri}");

        public void QuitApplication() { }

        /// <summary>
        /// Always a zero size, where the platform measures the native view.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
            new SizeRequest(new Size(0, 0));

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => _ui.BeginInvoke(() =>
            {
                if (!callback()) timer.Dispose();
                else timer.Change(interval, Timeout.InfiniteTimeSpan);
            }), null, interval, Timeout.InfiniteTimeSpan);
        }

        /// <summary>No frames are drawn: with the system ticker off, animations finish at once.</summary>
        private class PhoneTicker : Ticker
        {
            public override bool SystemEnabled => false;

            protected override void EnableTimer() { }
            protected override void DisableTimer() { }
        }
    }

    /// <summary>The app's own storage: a folder in the machine's temporary directory.</summary>
    internal class AppStorage : IIsolatedStorageFile
    {
        private static readonly string Root = Path.Combine(Path.GetTempPath(), "phonehost-storage");

        private static string Full(string path) => Path.Combine(Root, path);

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) =>
            Task.FromResult<Stream>(new FileStream(Full(path), mode, access));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
            Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
    }

    internal class SystemResourcesProvider : ISystemResourcesProvider
    {
        /// <summary>
        /// Empty here, where the platform's provider fills the dictionary with the Device.Styles
        /// text styles, so lookups of those keys find nothing.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
