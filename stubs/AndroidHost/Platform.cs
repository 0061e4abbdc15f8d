// Stand-in for the Android device and Xamarin.Forms' Android platform: the services Xamarin.Forms
// asks of a platform, Android's main looper, and the file that keeps Application.Properties.
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Diagnostics.Tracing;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace CyleFen.AndroidHost;

/// <summary>
/// One main thread like Android's looper: every continuation and BeginInvokeOnMainThread runs on it.
/// An exception that escapes a work item is kept as the crash, and no more work runs after it.
/// </summary>
sealed class Looper : SynchronizationContext
{
    readonly BlockingCollection<Action> _queue = new();
    readonly Thread _thread;
    readonly Stopwatch _sinceWork = Stopwatch.StartNew();
    int _busy;
    int _requests;
    readonly NetworkWatch _network;

    public Exception Crash { get; private set; }

    /// <summary>Runs after each work item, as the platform reacts to what the app changed.</summary>
    public Action AfterWork { get; set; }

    public bool IsMainThread => Thread.CurrentThread == _thread;

    public Looper()
    {
        _thread = new Thread(Loop) { IsBackground = true, Name = "main" };
        _thread.Start();
        _network = new NetworkWatch(this);
    }

    public override void Post(SendOrPostCallback callback, object state) => Enqueue(() => callback(state));

    public override void Send(SendOrPostCallback callback, object state) => Invoke(() => { callback(state); return 0; });

    void Enqueue(Action action)
    {
        try
        {
            _queue.Add(action);
        }
        catch (InvalidOperationException)
        {
            // The app has ended; what it still posts is dropped.
        }
    }

    public T Invoke<T>(Func<T> function)
    {
        if (IsMainThread)
        {
            return function();
        }

        var result = new TaskCompletionSource<T>();
        Enqueue(() =>
        {
            try
            {
                result.SetResult(function());
            }
            catch (Exception e)
            {
                result.SetException(new AppCrashedException(e));
                throw;
            }
        });
        SpinWait.SpinUntil(() => result.Task.IsCompleted || Crash != null);
        return result.Task.IsCompleted ? result.Task.GetAwaiter().GetResult() : throw new AppCrashedException(Crash);
    }

    /// <summary>Waits until no work has come and no request has been in flight for a while.</summary>
    public void WaitIdle(int milliseconds)
    {
        while (_queue.Count > 0 || _busy > 0 || Volatile.Read(ref _requests) > 0 || _sinceWork.ElapsedMilliseconds < milliseconds)
        {
            if (Crash != null)
            {
                throw new AppCrashedException(Crash);
            }
            Thread.Sleep(20);
        }
    }

    public void Stop()
    {
        _queue.CompleteAdding();
        _network.Dispose();
    }

    void Loop()
    {
        SetSynchronizationContext(this);
        foreach (var action in _queue.GetConsumingEnumerable())
        {
            if (Crash != null)
            {
                continue;
            }
            _busy = 1;
            try
            {
                action();
                AfterWork?.Invoke();
            }
            catch (Exception e)
            {
                Crash = e;
            }
            _sinceWork.Restart();
            _busy = 0;
        }
    }

    /// <summary>Counts the HTTP requests in flight, so that waiting for an answer is not idleness.</summary>
    sealed class NetworkWatch : EventListener
    {
        readonly Looper _looper;

        public NetworkWatch(Looper looper) => _looper = looper;

        protected override void OnEventSourceCreated(EventSource source)
        {
            if (source.Name == "System.Net.Http")
            {
                EnableEvents(source, EventLevel.Informational);
            }
        }

        protected override void OnEventWritten(EventWrittenEventArgs e)
        {
            if (_looper == null)
            {
                return;
            }
            if (e.EventName == "RequestStart")
            {
                Interlocked.Increment(ref _looper._requests);
            }
            else if (e.EventName == "RequestStop")
            {
                Interlocked.Decrement(ref _looper._requests);
                _looper._sinceWork.Restart();
            }
        }
    }
}

public sealed class AppCrashedException(Exception crash) : Exception("The app crashed: " + crash, crash);

sealed class PlatformServices(Looper looper, Action quit) : IPlatformServices
{
    public bool IsInvokeRequired => !looper.IsMainThread;

    public string RuntimePlatform => Device.Android;

    /// <summary>
    /// Always Light here, whereas Android reports the device's own light or dark setting.
    /// </summary>
    public OSAppTheme RequestedTheme => OSAppTheme.Light;

    public void BeginInvokeOnMainThread(Action action) => looper.Post(_ => action(), null);

    public Ticker CreateTicker() => new StillTicker();

    public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

    public string GetHash(string input) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(input)));

    public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));

    public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
    {
        NamedSize.Micro => 10,
        NamedSize.Small => 14,
        NamedSize.Large => 22,
        NamedSize.Title => 24,
        NamedSize.Header => 14,
        _ => 18,
    };

    public Color GetNamedColor(string name) => Color.Default;

    public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) =>
        await new HttpClient().GetStreamAsync(uri, cancellationToken);

    /// <summary>
    /// Throws here, whereas Android gives the app an isolated storage store.
    /// </summary>
    public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

    /// <summary>
    /// Only prints the address, whereas Android opens it in another app.
    /// </summary>
    public void OpenUriAction(Uri uri) => Console.WriteLine($"[open] {uri}");

    public void StartTimer(TimeSpan interval, Func<bool> callback) =>
        BeginInvokeOnMainThread(async () =>
        {
            do
            {
                await Task.Delay(interval);
            }
            while (callback());
        });

    public void QuitApplication() => quit();

    /// <summary>
    /// Every view measures 100 by 20 here, whatever its content or the constraints, whereas Android
    /// measures the native control.
    /// </summary>
    public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
        new SizeRequest(new Size(100, 20));

    /// <summary>No screen is drawn, so animations get no frames.</summary>
    sealed class StillTicker : Ticker
    {
        protected override void EnableTimer()
        {
        }

        protected override void DisableTimer()
        {
        }
    }
}

/// <summary>
/// A fixed 1080 by 1920 pixel screen at scale 3, whatever the host, whereas Android reports the
/// real display.
/// </summary>
sealed class PhoneInfo : DeviceInfo
{
    public override Size PixelScreenSize => new(1080, 1920);

    public override Size ScaledScreenSize => new(360, 640);

    public override double ScalingFactor => 3;
}

sealed class SystemResources : ISystemResourcesProvider
{
    /// <summary>
    /// Gives an empty dictionary, so Device.Styles keys such as BodyStyle find nothing here,
    /// whereas Android supplies those styles.
    /// </summary>
    public IResourceDictionary GetSystemResources() => new ResourceDictionary();
}

/// <summary>
/// Keeps Application.Properties in a file, each value with its type, so a saved session survives a
/// restart.
/// </summary>
sealed class PropertiesFile(string path) : IDeserializer
{
    public Task<IDictionary<string, object>> DeserializePropertiesAsync()
    {
        IDictionary<string, object> properties = new Dictionary<string, object>();
        if (File.Exists(path))
        {
            foreach (var (key, entry) in JsonConvert.DeserializeObject<Dictionary<string, string[]>>(File.ReadAllText(path)))
            {
                properties[key] = entry[0] == null ? null : JsonConvert.DeserializeObject(entry[1], Type.GetType(entry[0], true));
            }
        }
        return Task.FromResult(properties);
    }

    public Task SerializePropertiesAsync(IDictionary<string, object> properties)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
        File.WriteAllText(path, JsonConvert.SerializeObject(properties.ToDictionary(
            p => p.Key, p => new[] { p.Value?.GetType().AssemblyQualifiedName, JsonConvert.SerializeObject(p.Value) })));
        return Task.CompletedTask;
    }
}
