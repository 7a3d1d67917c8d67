// Stand-in for the Xamarin.Essentials device APIs that quateVio calls, on a machine with no phone:
// only the members the app calls. Opening and sharing print a line on standard output.
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum NetworkAccess { None = 1, Internet = 4 }

    public static class Connectivity
    {
        /// <summary>
        /// Settable here and Internet by default; the real property is read-only and reflects the
        /// device.
        /// </summary>
        public static NetworkAccess NetworkAccess { get; set; } = NetworkAccess.Internet;
    }

    public static class Preferences
    {
        /// <summary>
        /// Held in memory only; Xamarin.Essentials keeps preferences in the platform's persistent
        /// store.
        /// </summary>
        static readonly ConcurrentDictionary<string, string> values = new ConcurrentDictionary<string, string>();

        public static string Get(string key, string defaultValue) => values.TryGetValue(key, out var value) ? value : defaultValue;

        public static void Set(string key, string value) => values[key] = value;
    }

    public static class Launcher
    {
        public static Task OpenAsync(string uri)
        {
            Console.WriteLine("OPEN " + uri);
            return Task.CompletedTask;
        }

        public static Task OpenAsync(Uri uri) => OpenAsync(uri.ToString());
    }

    public class ShareTextRequest
    {
        public string Title { get; set; }
        public string Uri { get; set; }
    }

    public static class Share
    {
        public static Task RequestAsync(ShareTextRequest request)
        {
            Console.WriteLine("SHARE " + request.Title + " " + request.Uri);
            return Task.CompletedTask;
        }
    }

    public static class VersionTracking
    {
        public static string CurrentVersion { get; set; } = "1.0";
    }

    public static class AppInfo
    {
        public static string PackageName { get; set; } = "com.quatevio.landrecords";
    }
}
