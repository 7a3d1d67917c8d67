/*
 * Holds app-wide settings. Each service URL is read from an environment variable and falls back to
 * a built-in default when that variable is unset.
 */
using System;

namespace quateVio.Helpers
{
    public static class Constants
    {
        public enum Languageselected { English = 0, Hindi = 1 }
        public static string ServiceUrl = Environment.GetEnvironmentVariable("QUATEVIO_SERVICE_URL") ?? "http://127.0.0.1:5080/";
        public static string AppVersionUrl = Environment.GetEnvironmentVariable("QUATEVIO_APPVERSION_URL") ?? "https://appversions.example/MyDiary/MobileAppVersions.svc/GetAppVersion";
    }
}
