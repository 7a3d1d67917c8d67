// Stands in for Xamarin.Forms' Android platform services (what Forms.Init sets up on a phone): the single UI
// thread with its SynchronizationContext, timers, animation ticks, assemblies, named sizes and system resources.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PhoneHost
{
    // The phone's main looper: one thread running posted work in order; Idle runs whenever the queue drains.
    sealed class UiThread
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        readonly Thread thread;
        int pending;
        public UiContext Context;
        public Action Idle;
        public Action<Exception> Crash;

        public UiThread()
        {
            Context = new UiContext(this);
            thread = new Thread(Loop) { IsBackground = true, Name = "ui" };
            thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == thread;
        public bool Busy => Volatile.Read(ref pending) > 0;

        public void Post(Action action)
        {
            Interlocked.Increment(ref pending);
            queue.Add(action);
        }

        public void Send(Action action)
        {
            if (IsCurrent) { action(); return; }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() => { try { action(); } catch (Exception e) { error = e; } finally { done.Set(); } });
                done.Wait();
            }
            if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
        }

        void Loop()
        {
            foreach (var action in queue.GetConsumingEnumerable())
            {
                SynchronizationContext.SetSynchronizationContext(Context);
                try
                {
                    action();
                    if (queue.Count == 0) Idle?.Invoke();
                }
                catch (Exception e) { Crash?.Invoke(e); }
                Interlocked.Decrement(ref pending);
            }
        }
    }

    // One per started app, so async void handlers of an earlier app that never finish do not count.
    sealed class UiContext : SynchronizationContext
    {
        readonly UiThread ui;
        public int Operations;

        public UiContext(UiThread ui) { this.ui = ui; }

        public override void Post(SendOrPostCallback d, object state) => ui.Post(() => d(state));
        public override void Send(SendOrPostCallback d, object state) => ui.Send(() => d(state));
        public override void OperationStarted() => Interlocked.Increment(ref Operations);
        public override void OperationCompleted() => Interlocked.Decrement(ref Operations);
        public override SynchronizationContext CreateCopy() => this;
    }

    sealed class AndroidServices : IPlatformServices
    {
        readonly UiThread ui;
        readonly List<Timer> timers = new List<Timer>();

        public AndroidServices(UiThread ui) { this.ui = ui; }

        public bool IsInvokeRequired => !ui.IsCurrent;
        public string RuntimePlatform => Device.Android;
        /// <summary>
        /// Fixed at Light here; on Android the theme follows the device's night-mode setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public void BeginInvokeOnMainThread(Action action) => ui.Post(action);
        public Ticker CreateTicker() => new UiTicker(ui);
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => GetMD5Hash(input);
        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
        public Color GetNamedColor(string name) => Color.Default;
        /// <summary>
        /// Throws here; Xamarin.Forms on Android downloads the stream from the URI.
        /// </summary>
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
        public void OpenUriAction(Uri uri) => Phone.Event("OPEN " + uri);
        public void QuitApplication() => Phone.Event("EXIT");
        /// <summary>
        /// Every view measures 100 by 20 here, whatever the view or constraints; on Android the
        /// native view is measured.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 20));

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10, NamedSize.Small => 14, NamedSize.Medium => 17, NamedSize.Large => 22,
            NamedSize.Body => 16, NamedSize.Title => 24, NamedSize.Subtitle => 16, NamedSize.Caption => 12, _ => 14
        };

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            bool stopped = false;
            Timer timer = null;
            timer = new Timer(_ => ui.Post(() =>
            {
                if (stopped || callback()) return;
                stopped = true;
                timer.Dispose();
                lock (timers) timers.Remove(timer);
            }), null, interval, interval);
            lock (timers) timers.Add(timer);
        }
    }

    sealed class UiTicker : Ticker
    {
        readonly UiThread ui;
        Timer timer;

        public UiTicker(UiThread ui) { this.ui = ui; }

        protected override void EnableTimer() => timer = new Timer(_ => ui.Post(() => SendSignals()), null, 16, 16);

        protected override void DisableTimer()
        {
            timer?.Dispose();
            timer = null;
        }
    }

    sealed class PhoneInfo : DeviceInfo
    {
        /// <summary>
        /// Fixed sizes here; on a phone they are read from the display.
        /// </summary>
        public override Size PixelScreenSize => new Size(1080, 1920);
        public override Size ScaledScreenSize => new Size(360, 640);
        public override double ScalingFactor => 3;
    }

    sealed class SystemResources : ISystemResourcesProvider
    {
        /// <summary>
        /// Returns an empty dictionary, so keys such as Device.Styles.BodyStyleKey resolve to
        /// nothing; the Android provider fills them with styles.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
