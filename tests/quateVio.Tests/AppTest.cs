using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using PhoneHost;
using quateVio.Helpers;
using Xamarin.Essentials;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace quateVio.Tests
{
    /// <summary>
    /// Base of every test: a fresh phone (data folder, preferences, network on, installed version = the store's),
    /// the in-process land-records server (one per run) with Constants pointed at it, and the app started.
    /// </summary>
    public abstract class AppTest : IDisposable
    {
        static readonly Lazy<string> server = new Lazy<string>(() =>
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            LandRecordsServer.Server.Start(url);
            return url + "/";
        });

        protected readonly Phone Phone = new Phone();
        protected readonly string DataDir = Directory.CreateTempSubdirectory("quatevio-").FullName;
        protected string ServerUrl => server.Value;

        protected AppTest(bool start = true)
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataDir);
            Environment.SetEnvironmentVariable("HOME", DataDir);
            Constants.ServiceUrl = ServerUrl;
            Constants.AppVersionUrl = ServerUrl + "MyDiary/MobileAppVersions.svc/GetAppVersion";
            Connectivity.NetworkAccess = NetworkAccess.Internet;
            VersionTracking.CurrentVersion = "1.1";
            ((IDictionary)typeof(Preferences).GetField("values", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
            if (start) Phone.Start();
        }

        /// <summary>Runs one PhoneHost command and returns the screen after it (plus ALERT/SHEET/OPEN/SHARE/NOT FOUND lines).</summary>
        protected string Run(string command) => Phone.Run(command);

        public void Dispose()
        {
            try { Directory.Delete(DataDir, true); } catch (IOException) { }
        }
    }
}
