using System;
using System.Collections;
using System.IO;
using System.Linq;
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
        static readonly Lazy<string> server = new Lazy<string>(() => LandRecordsServer.Server.Start("http://127.0.0.1:0").Urls.First() + "/");
        // Lines the phone prints when a command did not do what a user's touch would.
        static readonly string[] faults = { "CRASH ", "STILL RUNNING ", "BLOCKED ", "CANNOT USE ", "NOT FOUND ", "NOTHING TO TAP ", "NOT INPUT ", "UNKNOWN COMMAND " };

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
            AppInfo.PackageName = "com.quatevio.landrecords";
            ((IDictionary)typeof(Preferences).GetField("values", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
            if (start) Phone.Start();
        }

        /// <summary>Runs one PhoneHost command and returns the screen after it (plus ALERT/SHEET/OPEN/SHARE/NOT FOUND lines).</summary>
        protected string Run(string command)
        {
            var screen = Phone.Run(command);
            Assert.DoesNotContain(screen.Split('\n'), line => faults.Any(line.StartsWith));
            return screen;
        }

        /// <summary>Home's first entry, then CHAMBA / CHAMBA / Sarol; the newest year gets selected.</summary>
        protected void OpenSarol()
        {
            Run("tap btn_search");
            Run("pick picker_district 1");
            Run("type SearchBar_tehsil CHA");
            Run("row SearchTehsilList 0");
            Run("type SearchBar_Village Sar");
            Run("row SearchVillageList 0");
        }

        public void Dispose()
        {
            try { Directory.Delete(DataDir, true); } catch (IOException) { }
        }
    }
}
