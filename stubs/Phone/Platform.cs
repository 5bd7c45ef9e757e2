// Stands in for the Android platform layer of Xamarin.Forms (Forms.Init and the renderers'
// plumbing) for the phone stand-in: one UI thread with its queue and timers, the platform services,
// the screen's size, the system resources and the file that keeps Application.Properties.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace StandInPhone
{
    /// <summary>
    /// The UI thread: work posted from any thread and due timers run one at a time on the thread
    /// that pumps. Async void methods report themselves through OperationStarted/Completed, and
    /// HTTP requests in flight are counted, so the pump can tell when the app has gone idle.
    /// </summary>
    public sealed class UiLoop : SynchronizationContext
    {
        class Timer
        {
            public DateTime Due;
            public TimeSpan Interval;
            public Func<bool> Callback;
        }

        static int s_HttpInFlight;
        static readonly ActivityListener s_HttpListener = StartHttpListener();

        readonly object m_Lock = new object();
        readonly Queue<(SendOrPostCallback Callback, object State)> m_Queue = new Queue<(SendOrPostCallback, object)>();
        readonly List<Timer> m_Timers = new List<Timer>();
        int m_Operations;

        public Thread Thread { get; set; } = Thread.CurrentThread;

        /// <summary>Async void operations that wait for the user (open dialogs and questions).</summary>
        public int UserWaits { get; set; }

        public Action<Exception> Crashed { get; set; }

        /// <summary>Runs after every work item, as the platform would between two messages.</summary>
        public Action AfterWork { get; set; }

        static ActivityListener StartHttpListener()
        {
            var listener = new ActivityListener
            {
                ShouldListenTo = source => source.Name == "System.Net.Http",
                Sample = (ref ActivityCreationOptions<ActivityContext> options) => ActivitySamplingResult.PropagationData,
                ActivityStarted = activity => Interlocked.Increment(ref s_HttpInFlight),
                ActivityStopped = activity => Interlocked.Decrement(ref s_HttpInFlight)
            };
            ActivitySource.AddActivityListener(listener);
            return listener;
        }

        public override SynchronizationContext CreateCopy() => this;

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (m_Lock)
            {
                m_Queue.Enqueue((d, state));
                Monitor.PulseAll(m_Lock);
            }
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Thread.CurrentThread == Thread)
            {
                d(state);
                return;
            }
            using (var done = new ManualResetEventSlim())
            {
                Post(s => { try { d(s); } finally { done.Set(); } }, state);
                done.Wait();
            }
        }

        public override void OperationStarted() => Interlocked.Increment(ref m_Operations);

        public override void OperationCompleted() => Interlocked.Decrement(ref m_Operations);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            lock (m_Lock)
                m_Timers.Add(new Timer { Due = DateTime.Now + interval, Interval = interval, Callback = callback });
        }

        /// <summary>
        /// Runs work and due timers until nothing is queued, no HTTP request is in flight, every
        /// async void operation still running waits for the user, and nothing new arrived for a short
        /// while. Gives up after the time limit and returns false then.
        /// </summary>
        public bool RunUntilIdle(int limitMs = 10000)
        {
            var previous = Current;
            SetSynchronizationContext(this);
            Thread = Thread.CurrentThread;
            var limit = Stopwatch.StartNew();
            int quietMs = 0;
            try
            {
                // Nothing runs between two calls: posted work and due timers wait for the next
                // pump, while the Android main looper runs them as soon as they are due.
                while (limit.ElapsedMilliseconds < limitMs)
                {
                    if (RunOne())
                    {
                        quietMs = 0;
                        continue;
                    }
                    bool busy = s_HttpInFlight > 0 || m_Operations > UserWaits;
                    lock (m_Lock)
                    {
                        if (m_Queue.Count == 0)
                            Monitor.Wait(m_Lock, 10);
                    }
                    quietMs = busy ? 0 : quietMs + 10;
                    if (quietMs >= 50)
                        return true;
                }
                return false;
            }
            finally
            {
                SetSynchronizationContext(previous);
            }
        }

        bool RunOne()
        {
            Action work = null;
            lock (m_Lock)
            {
                if (m_Queue.Count > 0)
                {
                    var item = m_Queue.Dequeue();
                    work = () => item.Callback(item.State);
                }
                else
                {
                    var timer = m_Timers.Find(t => t.Due <= DateTime.Now);
                    if (timer != null)
                    {
                        m_Timers.Remove(timer);
                        work = () =>
                        {
                            if (timer.Callback())
                            {
                                // The next due time counts from the last one, not from now, so a
                                // 16 ms timer that is 100 ms late runs about seven times back to
                                // back; Forms on Android schedules each next run one interval
                                // after the callback returns.
                                timer.Due += timer.Interval;
                                lock (m_Lock)
                                    m_Timers.Add(timer);
                            }
                        };
                    }
                }
            }
            if (work == null)
                return false;
            try
            {
                work();
                AfterWork?.Invoke();
            }
            catch (Exception ex)
            {
                // An exception from any work item or timer goes to Crashed and the loop keeps
                // running; on Android an unhandled exception on the UI thread ends the app.
                Crashed?.Invoke(ex);
            }
            return true;
        }
    }

    sealed class PhonePlatformServices : IPlatformServices
    {
        readonly UiLoop m_Loop;

        public PhonePlatformServices(UiLoop loop)
        {
            m_Loop = loop;
        }

        public bool IsInvokeRequired => Thread.CurrentThread != m_Loop.Thread;

        /// <summary>
        /// Always Light, where Android reports the system's dark or light setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => m_Loop.Post(state => action(), null);

        public Ticker CreateTicker() => new PhoneTicker(m_Loop);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input)
        {
            using (var md5 = MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(input))).Replace("-", "");
        }

        public string GetMD5Hash(string input) => GetHash(input);

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Title: return 24;
                case NamedSize.Header: return 96;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Caption: return 12;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        /// <summary>
        /// The cancellation token is ignored here; Forms on Android passes it on to the HTTP
        /// request.
        /// </summary>
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new HttpClient().GetStreamAsync(uri);

        public IIsolatedStorageFile GetUserStoreForApplication() => new AppStorage();

        public void OpenUriAction(Uri uri) => Xamarin.Essentials.DeviceSink.Show("opened: " + uri);

        public void StartTimer(TimeSpan interval, Func<bool> callback) => m_Loop.StartTimer(interval, callback);

        public void QuitApplication() => Xamarin.Essentials.DeviceSink.Show("the app closed itself");

        /// <summary>Text is laid out as one line of 8 by 20 points per character.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            string text = (view as Label)?.Text ?? (view as Button)?.Text ?? "";
            return new SizeRequest(new Size(Math.Min(widthConstraint, 8 * Math.Max(text.Length, 4)), 20));
        }
    }

    /// <summary>The app's private storage (Forms keeps its image cache there): the data folder's storage/.</summary>
    sealed class AppStorage : IIsolatedStorageFile
    {
        static string Full(string path) => Path.Combine(Phone.Current.Home, "storage", path);

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => Task.FromResult<Stream>(File.Open(Full(path), mode, access));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(File.Open(Full(path), mode, access, share));
    }

    sealed class PhoneTicker : Ticker
    {
        readonly UiLoop m_Loop;
        bool m_Enabled;

        public PhoneTicker(UiLoop loop)
        {
            m_Loop = loop;
        }

        protected override void EnableTimer()
        {
            m_Enabled = true;
            m_Loop.StartTimer(TimeSpan.FromMilliseconds(16), () =>
            {
                if (m_Enabled)
                    SendSignals();
                return m_Enabled;
            });
        }

        protected override void DisableTimer() => m_Enabled = false;
    }

    sealed class PhoneDeviceInfo : Xamarin.Forms.Internals.DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 1920);

        public override Size ScaledScreenSize => new Size(360, 640);

        public override double ScalingFactor => 3;
    }

    sealed class PhoneSystemResources : ISystemResourcesProvider
    {
        /// <summary>
        /// Empty, so Device.Styles keys such as BodyStyle find no style here, while Forms on
        /// Android fills them from the platform's text appearances.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>Keeps Application.Properties in properties.json in the phone's data folder.</summary>
    public sealed class PropertiesFile : IDeserializer
    {
        static string FilePath => Path.Combine(Phone.Current.Home, "properties.json");

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            var properties = new Dictionary<string, object>();
            if (File.Exists(FilePath))
            {
                foreach (var pair in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)))
                {
                    switch (pair.Value.ValueKind)
                    {
                        case JsonValueKind.String: properties[pair.Key] = pair.Value.GetString(); break;
                        case JsonValueKind.True: properties[pair.Key] = true; break;
                        case JsonValueKind.False: properties[pair.Key] = false; break;
                        // Every number comes back as a double (a saved int 3 reads as 3.0), and
                        // null, array and object values are dropped; the Android deserializer
                        // keeps each value's type.
                        case JsonValueKind.Number: properties[pair.Key] = pair.Value.GetDouble(); break;
                    }
                }
            }
            return Task.FromResult<IDictionary<string, object>>(properties);
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            File.WriteAllText(FilePath, JsonSerializer.Serialize(properties));
            return Task.CompletedTask;
        }
    }
}
