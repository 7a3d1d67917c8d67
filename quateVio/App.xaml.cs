/*
 * Sets up the application at startup and serves shared helpers for the rest of the app. On first
 * run it seeds the district and tehsil tables and loads language rows from an embedded JSON
 * resource into the local LanguageMaster table. It then reads the saved language preference and
 * builds the static MyLanguage list. GetLabelByKey and GetLableByMultipleKey look up display text
 * in that list. The constructor must fill MyLanguage before the first lookup, so Apptitle and the
 * main page come last. It also downloads a PDF into the documents folder and checks a server for a
 * newer app version.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;
using System.Net.Http;
using quateVio.Models;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using System.IO;
using System.Linq;
using System.Reflection;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace quateVio
{
    public partial class App : Application
    {
        public static string Apptitle;
        public static byte[] mapimagetosave;
        /// <summary>
        /// Selected language number, taken from the first saved preference or the English constant;
        /// the query that builds MyLanguage reads ResourceValue only when this is 0.
        /// </summary>
        public static int Language;
        /// <summary>
        /// Label rows for the current language, each carrying the chosen text in ResourceValue; it
        /// stays null until the constructor's query runs.
        /// </summary>
        public static List<LanguageMaster> MyLanguage;
        public static SavePreferenceDatabase savePreferenceDatabase;
        /// <summary>
        /// Filled by the first-run branch of the constructor and refreshed whenever
        /// Getsavedlanguage is called.
        /// </summary>
        public static List<SavePreferences> savedUserPreferList;
        public static int CurrentTabpageIndex;

        public App()
        {
            InitializeComponent();
            DistrictMasterDatabase districtMasterDatabase = new DistrictMasterDatabase();
            TehsilMasterDatabase tehsilMasterDatabase = new TehsilMasterDatabase();
            VillageMasterDatabase villageMasterDatabase = new VillageMasterDatabase();
            LanguageMasterDatabase languageMasterDatabase = new LanguageMasterDatabase();
             savePreferenceDatabase = new SavePreferenceDatabase();
            // An empty DistrictMaster table marks a first run, so the seed inserts and language
            // load happen only then.
            if (districtMasterDatabase.GetDistrictMaster("Select * from DistrictMaster").ToList().Count <= 0)
            {
                try
                {
                    districtMasterDatabase.InsertDistricts();

                    tehsilMasterDatabase.InsertTehsils();
                    LoadLanguageMaster();
                    savedUserPreferList = savePreferenceDatabase.GetSavePreference("select * from SavePreferences").ToList();
                }
                catch (Exception ex)
                {
                    // The null-conditional skips the alert while no main page exists, which is the
                    // case throughout this constructor until MainPage is assigned below.
                    Application.Current.MainPage?.DisplayAlert(Apptitle, ex.Message, "Close");
                }

            }
            LoadLanguageMaster();
            // If the table is still empty after the load above, the load is tried once more.
            if (languageMasterDatabase.GetLanguageMaster("Select * from languageMaster").Any() == false)
            {
                LoadLanguageMaster();
            }
                List<SavePreferences> tempPrefList = savePreferenceDatabase.GetSavePreference("select * from SavePreferences").ToList();
            if (tempPrefList.Count > 0)
            {
                try
                {
                    // If ElementAt throws, the catch below falls back to English, so Language
                    // always ends up set.
                    Language = tempPrefList.ElementAt(0).languagepref;
                }
                catch
                {
                    Language = (int)Helpers.Constants.Languageselected.English;

                }

            }
            else
            {
                Language = (int)Helpers.Constants.Languageselected.English;
            }
            // The value 0 is spliced into the SQL as "0 = 0", which selects ResourceValue; any
            // other number selects LocalResourceValue. Both are aliased as ResourceValue, so
            // lookups read a single column whatever the language.
            MyLanguage = languageMasterDatabase.GetLanguageMaster(string.Format("select MultipleResourceKey,ResourceKey, (case when ({0} = 0) then ResourceValue else LocalResourceValue end)ResourceValue from  LanguageMaster",Language)).ToList();
            Apptitle = GetLabelByKey("appname");
            MainPage = new NavigationPage(new MainPage()) { BarBackgroundColor = Color.FromHex("#598cc3"), BarTextColor = Color.WhiteSmoke };
        }

        /// <summary>
        /// Returns the ResourceValue of the first row whose ResourceKey matches. When there is no
        /// match, or MyLanguage is null, the exception is caught and the key itself is returned: a
        /// missing "appname" row yields "appname".
        /// </summary>
        public static string GetLabelByKey(string Key) {

            var returnvalue = "No Value";
            try
            {
                returnvalue = MyLanguage.FindAll(s => s.ResourceKey == Key).ElementAt(0).ResourceValue;
            }
            catch
            {
                returnvalue = Key; }

            return returnvalue ;
        }
        /// <summary>
        /// Same lookup as GetLabelByKey, but matched on MultipleResourceKey, with the same fallback
        /// to the key.
        /// </summary>
        public static string GetLableByMultipleKey(string Key)
        {

            var returnvalue = "No Value";
            try
            {
                returnvalue = MyLanguage.FindAll(s => s.MultipleResourceKey == Key).ElementAt(0).ResourceValue;
            }
            catch
            {
                returnvalue = Key;
            }

            return returnvalue;
        }
        /// <summary>
        /// Re-reads the preferences table on every call, updates savedUserPreferList as a side
        /// effect, and returns the first row's languagepref, or English when the table is empty.
        /// </summary>
        public static int Getsavedlanguage() {
            int languageselected = (int)Helpers.Constants.Languageselected.English;
             savedUserPreferList = savePreferenceDatabase.GetSavePreference("select * from SavePreferences").ToList();
        if (savedUserPreferList.Count > 0)
        {
            languageselected = savedUserPreferList.ElementAt(0).languagepref;
        }

            return languageselected;
    }

    /// <summary>
    /// Replaces the whole LanguageMaster table with the rows under the "languagemaster" key of the
    /// embedded resource; other top-level keys are ignored. Any failure, such as a missing resource
    /// or a missing field, shows an alert and leaves the table as far as it got.
    /// </summary>
    private void LoadLanguageMaster()
        {
            try
            {
                var assembly = typeof(MainPage).GetTypeInfo().Assembly;
                Stream stream = assembly.GetManifestResourceStream("quateVio.languagejson.txt");
                string txt = "";
                using (var reader = new System.IO.StreamReader(stream))
                {
                    txt = reader.ReadToEnd();
                }

                JObject root = JObject.Parse(txt);
                LanguageMasterDatabase languageMasterDatabase = new LanguageMasterDatabase();
                // The old rows are cleared before inserting, so repeated calls replace the table
                // instead of adding to it.
                languageMasterDatabase.DeleteLanguageMaster();
                foreach (var table in root)
                {
                    if (table.Key == "languagemaster")
                    {
                        JToken rows = table.Value;
                        LanguageMaster languageMasterrecord = new LanguageMaster();
                        foreach (JToken row in rows)
                        {
                            languageMasterrecord.StateID = row["StateID"].ToString();
                            languageMasterrecord.MultipleResourceKey = row["MultipleResourceKey"].ToString();
                            languageMasterrecord.ResourceKey = row["ResourceKey"].ToString();
                            languageMasterrecord.ResourceValue = row["ResourceValue"].ToString();
                            languageMasterrecord.LocalResourceValue = row["LocalResourceValue"].ToString();
                            languageMasterrecord.Sequence = row["Sequence"].ToString();
                            languageMasterDatabase.AddLanguageMaster(languageMasterrecord);
                        }
                    }

                }

            }
            catch (Exception ex)
            {
                Application.Current.MainPage?.DisplayAlert(Apptitle, ex.Message + "Failed to Load Default Data. Please Uninstall and then Re-install the App again", "OK");
            }
        }
        /// <summary>
        /// Fetches the URL and saves the bytes as quateVio.pdf, returning the saved path. It
        /// returns null after an alert when the device is offline, when both fetch attempts fail,
        /// or when the response is too short.
        /// </summary>
        public static async Task<string> DownloadPDF_quatevio(string url)
        {
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                try
                {
                    HttpClient hc = new HttpClient();
                    byte[] ResponseByteArray = new byte[0];
                    try
                    {
                        ResponseByteArray = await hc.GetByteArrayAsync(url);
                    }
                    catch
                    {
                        // A failed first request is retried once; if this retry throws too, the
                        // outer catch shows the generic error.
                        ResponseByteArray = await hc.GetByteArrayAsync(url);
                    }
                    // A response of 0 or 1 bytes is treated as no PDF.
                    if (ResponseByteArray.Length>1)
                    {
                        return WriteFileFromByteArray("quateVio.pdf", ResponseByteArray);
                    }
                    await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("appname"), "No PDF Found", "OK");
                    return null;
                }
                catch (Exception)
                {
                    await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("appname"), "Something went wrong\nPlease try again!", "OK");
                    return null;
                }
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("appname"), "It seems that you are  offline. Please check your internet connection.", "OK");
                return null;
            }
        }
        /// <summary>
        /// Writes into the documents folder and returns the full path. File.WriteAllBytes
        /// overwrites an existing file of the same name, so each download replaces the previous
        /// quateVio.pdf.
        /// </summary>
        public static String WriteFileFromByteArray(string fileName, byte[] bytes)
        {
            var folder = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            var pathToNewFile = Path.Combine(folder, fileName);

            File.WriteAllBytes(pathToNewFile, bytes);
            return pathToNewFile;
        }
        /// <summary>
        /// Fire-and-forget version check. The empty catch means a parse error, a network error or a
        /// missing JSON field ends the check silently.
        /// </summary>
        public async static void  update()
        { 
            try
            {
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                double installedVersionNumber = double.Parse(VersionTracking.CurrentVersion);
                double appStoreVersionNumber = installedVersionNumber;

                HttpClient httpClient = new HttpClient();
                // The platform code sent to the server is "I" on iOS and "A" everywhere else.
                string platform = "A";
                if (Device.RuntimePlatform == Device.iOS)
                {
                        platform = "I";
                }
                var response = await httpClient.GetAsync(Helpers.Constants.AppVersionUrl + "?&Platform="+platform+"&packageid="+AppInfo.PackageName);
                    var responseText = await response.Content.ReadAsStringAsync();
                    JObject parsed = JObject.Parse(responseText);
                // The "Mandatory" text check makes sure version details are present before
                // appVersionDetails[0] is indexed.
                if (parsed["message"]["status"].ToString() == "200" && responseText.Contains("Mandatory")) {
                    appStoreVersionNumber = double.Parse(parsed["appVersionDetails"][0]["VersionNumber"].ToString());
                    // Versions are compared as doubles; for example, installed 1.2 against server
                    // 1.3 prompts for an update.
                    if (installedVersionNumber < appStoreVersionNumber)
                    {
                        
                        // A mandatory update shows a single-button alert and then opens the store
                        // URL; an optional one opens it only if the user answers Yes.
                        if (parsed["appVersionDetails"][0]["Mandatory"].ToString()=="Y") {
                            await App.Current.MainPage.DisplayAlert("New Version", "There is a new version (v" + parsed["appVersionDetails"][0]["VersionNumber"].ToString() + ") of this app available.\nWhatsNew: " + parsed["appVersionDetails"][0]["WhatsNew"].ToString(), "Update");
                            await Launcher.OpenAsync(parsed["appVersionDetails"][0]["Url"].ToString());
                        }
                        else
                         if(await App.Current.MainPage.DisplayAlert("New Version", "There is a new version (v" + parsed["appVersionDetails"][0]["VersionNumber"].ToString() + ") of this app available.\nWhatsNew: " + parsed["appVersionDetails"][0]["WhatsNew"].ToString() + "\nWould you like to update now?", "Yes", "No"))
                            {
                                await Launcher.OpenAsync(parsed["appVersionDetails"][0]["Url"].ToString());
                            }
                    }
                    }
                }
            }
            catch
            {
                }
            
        }
        protected override void OnStart()
        {
            // Handle when your app starts
            
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
        }
    }
}
