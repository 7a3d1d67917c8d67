/*
 * Checks the app's refresh of districts, tehsils and villages from the land-records service, its
 * version prompt and its digitised-village search. The Db helper opens the app's own SQLite file,
 * so a test can read what a refresh stored or delete and backdate rows between calls to
 * Phone.Start. The refresh is then triggered on the next start or from Preferences. Today uses the
 * same yyyy-MM-dd text that the LastUpdated table holds, so dates can be compared as plain
 * strings.
 */
using System;
using System.IO;
using quateVio.Helpers;
using SQLite;
using Xamarin.Essentials;
using Xunit;

namespace quateVio.Tests
{
    /// <summary>Refreshing the app's lists from the land-records service, and the version check.</summary>
    public class WebServiceTests : AppTest
    {
        public WebServiceTests() : base(false) { }

        static string Today => DateTime.Now.ToString("yyyy-MM-dd");

        /// <summary>
        /// Opens a new connection for each call and disposes of it before returning, so the file is
        /// closed again before the app reads it.
        /// </summary>
        T Db<T>(Func<SQLiteConnection, T> query)
        {
            using (var db = new SQLiteConnection(Path.Combine(DataDir, "quateVio.db3"))) return query(db);
        }

        [Fact]
        public void Start_refreshes_districts_and_tehsils_once_a_day()
        {
            Phone.Start();
            Assert.Equal(Today, Db(db => db.ExecuteScalar<string>("select lastupdateddate from LastUpdated where lastupdatedtablename = 'TehsilMaster'")));
            // Removing district 19 right after a refresh dated today must not bring it back on the
            // next start.
            Db(db => db.Execute("delete from DistrictMaster where districtcode = '19'"));
            Phone.Start();
            Run("tap btn_Preferences");
            Assert.DoesNotContain("UPPER SHIMLA", Run("tap btn_updvillage"));
            // Backdating every LastUpdated row makes the next start refresh again, and the missing
            // district returns at the end of the picker.
            Db(db => db.Execute("update LastUpdated set lastupdateddate = '2020-01-01'"));
            Phone.Start();
            Run("tap btn_Preferences");
            Assert.Contains("|UNA|UPPER SHIMLA]", Run("tap btn_updvillage"));
        }

        [Fact]
        public void Start_offers_a_newer_mandatory_version_with_update_only_then_opens_the_store()
        {
            // An installed version of 1.0 is older than the offered v1.1, and the only button
            // shown is Update.
            VersionTracking.CurrentVersion = "1.0";
            Phone.Start();
            Assert.Contains("ALERT New Version: There is a new version (v1.1) of this app available. WhatsNew: Khasra maps [Update]", Run("show"));
            Assert.Contains("OPEN market://details?id=com.quatevio.landrecords", Run("answer Update"));
        }

        [Fact]
        public void A_newer_version_that_is_not_mandatory_can_be_declined()
        {
            VersionTracking.CurrentVersion = "1.0";
            // With the beta package name the service offers v1.2, and the prompt shows Yes and No
            // instead of Update alone.
            AppInfo.PackageName = "com.quatevio.landrecords.beta";
            Phone.Start();
            Assert.Contains("(v1.2) of this app available. WhatsNew: Owner search Would you like to update now? [Yes|No]", Run("show"));
            // Declining opens no store link.
            Assert.DoesNotContain("OPEN", Run("answer No"));
        }

        [Fact]
        public void Preferences_update_districts_and_tehsils()
        {
            Phone.Start();
            // The two delete counts are added only so the lambda returns a value for Db<T>.
            Db(db => db.Execute("delete from TehsilMaster where districtcode = '19'") + db.Execute("delete from DistrictMaster where districtcode = '19'"));
            Run("tap btn_Preferences");
            Assert.Contains("ALERT quateVio: Updated successfully. [Close]", Run("tap btn_upddisteh"));
            Run("answer Close");
            // The update from Preferences restores all 15 tehsils of district 19.
            Assert.Equal(15, Db(db => db.ExecuteScalar<int>("select count(*) from TehsilMaster where districtcode = '19'")));
            Assert.Contains("|UNA|UPPER SHIMLA]", Run("tap btn_updvillage"));
        }

        [Fact]
        public void Preferences_update_the_villages_of_a_district()
        {
            Phone.Start();
            Run("tap btn_Preferences");
            Run("tap btn_updvillage");
            Run("pick picker_district 1");
            Assert.Contains("ALERT quateVio: Updated successfully. [Close]", Run("tap popupDistrictUpdate"));
            Assert.Equal("Kuranh,Sarol", Db(db => string.Join(",", db.QueryScalars<string>("select villagename from VillageMaster where districtcode = '01' order by villagename"))));
            // Village updates are also stamped per district and tehsil, here district 01 with
            // tehsil 04.
            Assert.Equal(Today, Db(db => db.ExecuteScalar<string>("select lastupdateddate from LastUpdated where districtcode = '01' and tehsilcode = '04'")));
        }

        [Fact]
        public void Digitised_villages_show_what_is_digitised_in_the_chosen_village_only()
        {
            Phone.Start();
            Run("tap lbl_viewdigitisedvillage");
            Run("pick picker_district 1");
            // Tehsil row 3 and then village row 1 select Sarol, whose jamabandi years are
            // digitised but whose settlement map is not.
            Run("row SearchTehsilList 3");
            Run("row SearchVillageList 1");
            var sarol = Run("tap btn_search");
            Assert.Contains("lbl_jamshjvalue Label: 2014-2015, 2019-2020", sarol);
            Assert.Contains("lbl_MapSettlementvalue Label: Not Available", sarol);
            Run("focus editor_Village");
            Run("row SearchVillageList 0");
            // Village row 0 has nothing digitised, so no jamabandi label is shown at all.
            Assert.DoesNotContain("lbl_jamshjvalue", Run("tap btn_search"));
            // Picking another tehsil clears the village, and cancelling the village popup leaves
            // none chosen, so the search alerts.
            Run("focus editor_tehsil");
            Run("row SearchTehsilList 2");
            Run("tap popupvillageCancel");
            Assert.Contains("ALERT quateVio: Select Village", Run("tap btn_search"));
        }

        [Fact]
        public void Without_the_service_villages_alert()
        {
            Phone.Start();
            // The URL is changed only after start, so the start refresh has already run and only
            // the village fetch reaches the unreachable address.
            Constants.ServiceUrl = "http://127.0.0.1:1/";
            Run("tap lbl_viewdigitisedvillage");
            Run("pick picker_district 1");
            Assert.Contains("ALERT quateVio: Unable to fetch villages. Please try again.", Run("row SearchTehsilList 3"));
        }
    }
}
