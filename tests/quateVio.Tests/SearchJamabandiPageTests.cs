/*
 * Covers the main search page for village Sarol (and once Kuranh): choosing district, tehsil,
 * village and year through popups, then picking a Khewat, Khatauni, Khasra or owner name and the
 * jamabandi views, PDFs, maps, Shajra Nasab and saved criteria that follow. Several tests change
 * things from outside between commands: they edit the app's SQLite file, turn Connectivity off, or
 * point Constants.ServiceUrl at a port where nothing listens, to check cached villages, saved
 * copies and failed requests. The tests that change ServiceUrl set it back themselves; AppTest
 * resets the network and preferences for the next test.
 */
using System.IO;
using System.Linq;
using SQLite;
using quateVio.Helpers;
using Xamarin.Essentials;
using Xunit;

namespace quateVio.Tests
{
    public class SearchJamabandiPageTests : AppTest
    {
        // Report Jamabandi, option 0 Khewat / 1 Khatauni / 2 Khasra, then row `row` of the numbers.
        string PickNumber(int option, int row)
        {
            Run("pick picker_reporttype 0");
            Run("pick picker_optiontype " + option);
            // Returns the screen after the pick, so a caller can check which buttons it shows, as
            // 594 does.
            return Run("row SearchkkkList " + row);
        }

        [Fact]
        public void District_tehsil_village_and_year_are_chosen_through_the_popups()
        {
            Run("tap btn_search");
            // Picking the district opens the tehsil popup with every tehsil of the district.
            Assert.Contains("SearchTehsilList#3 CHAMBA", Run("pick picker_district 1"));
            // The typed text narrows the tehsil list, keeping only the names it matches.
            var tehsils = Run("type SearchBar_tehsil CHA");
            Assert.Contains("SearchTehsilList#1 CHAURAH", tehsils);
            Assert.DoesNotContain("PANGI", tehsils);
            // Choosing a tehsil opens the village popup for it.
            Assert.Contains("SearchVillageList#1 Sarol", Run("row SearchTehsilList 0"));
            Assert.Contains("SearchVillageList#0 Sarol", Run("type SearchBar_Village Sar"));
            // Choosing a village fills the year picker and selects the newest year.
            Assert.Contains("picker_jyear Picker: Select Year: 2019-2020 [2019-2020|2014-2015]", Run("row SearchVillageList 0"));
            Run("focus editor_tehsil");
            // A different tehsil is chosen, which opens the village popup again; cancelling it
            // leaves no village, so the next step is refused.
            Run("row SearchTehsilList 1");
            Run("tap popupvillageCancel");
            Assert.Contains("ALERT quateVio: Select Village [Close]", Run("focus picker_reporttype"));
        }

        [Fact]
        public void Khewat_jamabandi_opens_its_khewat_and_khatauni_details()
        {
            OpenSarol();
            PickNumber(0, 1);
            var jamabandi = Run("tap btn_viewjamabandi");
            Assert.Contains("lbl_JamabandiDetails Label: Jamabandi - Khewat 12/3", jamabandi);
            Assert.Contains("lbl_Hadbastval Label: 41", jamabandi);
            Assert.Contains("lbl_areaunitvalue Label: Hectare", jamabandi);
            Assert.Contains("listView_khatauni#0 46", jamabandi);
            // Tapping an owner row opens that owner's details; back returns to the jamabandi.
            Assert.Contains("lbl_Ownerval Label: Ram Kumar s/o Ram Lal", Run("row listView_khewat 0"));
            Run("back");
            // A khatauni row opens its cultivator and its khasra rows (type, number, area).
            var khatauni = Run("row listView_khatauni 0");
            Assert.Contains("lbl_Cultivatorval Label: Ram Kumar (self cultivation)", khatauni);
            Assert.Contains("listView_khasradetails#0 Barani | 130 | 0.0506", khatauni);
        }

        [Fact]
        public void Jamabandi_pdf_shows_in_the_pdf_page_which_shares_it()
        {
            OpenSarol();
            PickNumber(1, 0);
            Assert.StartsWith("PAGE ViewPDF_Page", Run("tap btn_downloadpdf"));
            // On the PDF page, toolbar item 0 shares the PDF link under the title Jamabandi.
            Assert.Contains("SHARE Jamabandi " + ServerUrl + "pdf/jamabandi?", Run("toolbar 0"));
        }

        [Fact]
        public void Khasra_map_shows_with_its_stage()
        {
            OpenSarol();
            // A Khewat pick shows no map button; the map button appears only for a Khasra (option
            // 2).
            Assert.DoesNotContain("btn_viewmap", PickNumber(0, 0));
            Run("pick picker_optiontype 2");
            Run("row SearchkkkList 0");
            var map = Run("tap btn_viewmap");
            Assert.StartsWith("PAGE ViewMapImagePage", map);
            Assert.Contains("lbl_mapinfo Label: Latest map (2019)", map);
        }

        [Fact]
        public void Saved_criteria_are_listed_under_saved_records()
        {
            OpenSarol();
            PickNumber(1, 0);
            Assert.Contains("ALERT quateVio: Search criteria saved successfully.", Run("tap btn_savecriteria"));
            Run("answer Close");
            Run("toolbar 0");
            Assert.Contains("Searched Through | View Jamabandi | Report Type | Jamabandi | Search By | Khatauni", Run("tap btn_savedrecords"));
            // The saved group opens on its single saved Khatauni number.
            Assert.Contains("listView_jamabandidetails#0 Khatauni 45", Run("row listView_saveddetails 0"));
        }

        [Fact]
        public void Shajra_nasab_of_an_owner_comes_as_the_family_pdf()
        {
            OpenSarol();
            // Choosing the Shajra Nasab report fills the owner list for the village.
            Assert.Contains("Searchshjaralistview#5 Bali Ram", Run("pick picker_reporttype 1"));
            Run("type SearchBar_shajra Kumar");
            Run("row Searchshjaralistview 0");
            var pdf = Run("tap btn_downloadshajra");
            Assert.StartsWith("PAGE ViewPDF_Page", pdf);
            // The link carries the district, tehsil and village codes, the year and the picked
            // owner's family id.
            Assert.Contains("pdf/shajra?districtcode=01&tehsilcode=04&villagecode=0012&jyear=2019-2020&familyid=F0007", pdf);
        }

        [Fact]
        public void Owner_name_leads_to_their_khewat_khatauni_pdf_and_shajra()
        {
            OpenSarol();
            Run("pick picker_reporttype 0");
            Run("pick picker_optiontype 3");
            // Picking an owner fills a picker with each khewat and khatauni they hold; the first
            // is selected.
            Assert.Contains("picker_namebasejambandi Picker: : Khewat12 [Khewat12|Khatauni(45)]", Run("row Searchnamebaseshjaralistview 0"));
            Assert.Contains("lbl_JamabandiDetails Label: Jamabandi - Khewat 12", Run("tap btn_viewjamabandinamebased"));
            Run("back");
            Run("pick picker_namebasejambandi 1");
            // The PDF button asks first when a download is already recorded; answering Yes fetches
            // it again.
            Assert.Contains("ALERT quateVio: Jamabandi already downloaded on ", Run("tap btn_downloadpdfnamebased"));
            Assert.Contains("jamabanditype=Khatauni&khewatcode=9999&khatonicode=4500&", Run("answer Yes"));
            Run("back");
            Assert.Contains("lbl_namebaseshajra Label: Ram Lal", Run("tap btn_nameshajra"));
            Run("tap btn_downloadshajranamebased");
            // The name-based Shajra download also asks first; Yes sends the owner's family id.
            Assert.Contains("familyid=F0007", Run("answer Yes"));
        }

        [Theory]
        [InlineData(0, 1, "jamabanditype=Khewat&khewatcode=1203&khatonicode=9999&khasracode=9999")]   // "12/3": 12*100+3
        [InlineData(1, 2, "jamabanditype=Khatauni&khewatcode=9999&khatonicode=4700&khasracode=9999")] // "47": 47+"00"
        [InlineData(2, 1, "jamabanditype=Khasra&khewatcode=9999&khatonicode=9999&khasracode=124")]    // the khasra itself
        public void A_picked_number_sends_its_code_and_9999_for_the_others(int option, int row, string codes)
        {
            OpenSarol();
            PickNumber(option, row);
            // Each code not picked is sent as 9999.
            Assert.Contains(codes, Run("tap btn_downloadpdf"));
        }

        [Theory]
        [InlineData(0, "focus picker_reporttype", "Select Tehsil")]
        [InlineData(1, "focus picker_reporttype", "Select Village")]
        [InlineData(2, "focus editor_kkkvalues", "Select Report Type")]
        public void A_missing_choice_is_named(int chosen, string command, string alert)
        {
            Run("tap btn_search");
            Run("pick picker_district 1");
            // The chosen value is how many choices are made: 0 cancels the tehsil popup, 1 picks a
            // tehsil but cancels the village popup, 2 picks both, so the first missing choice is
            // named.
            Run(chosen == 0 ? "tap popuptehsilCancel" : "row SearchTehsilList 3");
            if (chosen > 0) Run(chosen == 1 ? "tap popupvillageCancel" : "row SearchVillageList 1");
            Assert.Contains("ALERT quateVio: " + alert + " [Close]", Run(command));
        }

        [Fact]
        public void Villages_are_fetched_again_only_when_the_tehsil_stamp_is_not_today()
        {
            OpenSarol();
            using (var db = new SQLiteConnection(Path.Combine(DataDir, "quateVio.db3")))
            {
                // Marks the tehsil's village list as fetched on another day and empties the cached
                // villages of the district, so the next tehsil pick must fetch from the server.
                db.Execute("update LastUpdated set lastupdateddate = ? where districtcode = ? and tehsilcode = ?", "2020-01-01", "01", "04");
                db.Execute("delete from villageMaster where districtcode = ?", "01");
            }
            Run("focus editor_tehsil");
            Assert.Contains("ALERT quateVio: villages different date", Run("row SearchTehsilList 0"));
            // After the alert closes, the villages come from the server.
            Assert.Contains("SearchVillageList#1 Sarol", Run("answer Close"));
            Run("tap popupvillageCancel");
            Run("focus editor_tehsil");
            var cached = Run("row SearchTehsilList 0");
            // The fetch above stamped today, so this pick uses the cached villages with no alert.
            Assert.DoesNotContain("ALERT", cached);
            Assert.Contains("SearchVillageList#1 Sarol", cached);
        }

        [Fact]
        public void A_viewed_jamabandi_opens_again_offline_from_the_saved_copy()
        {
            OpenSarol();
            PickNumber(0, 0);
            Run("tap btn_viewjamabandi");
            Run("back");
            // With the network off, the next view must come from the stored copy.
            Connectivity.NetworkAccess = NetworkAccess.None;
            using (var db = new SQLiteConnection(Path.Combine(DataDir, "quateVio.db3")))
                db.Execute("update ViewKhewat set kafiyat = null");
            Run("tap btn_viewjamabandi");
            Run("back");
            // A viewed jamabandi counts as saved, so the button now offers the saved copy.
            Assert.Contains("SHEET This Jamabandi is already saved.", Run("tap btn_viewjamabandi"));
            var saved = Run("answer View Saved");
            Assert.Contains("lbl_JamabandiDetails Label: Jamabandi - Khewat 12", saved);
            Assert.Contains("listView_khatauni#0 45", saved);
            Assert.Contains("lbl_Ownerval Label: Ram Lal s/o Hari Ram 1/2", Run("row listView_khewat 0"));
        }

        [Fact]
        public void Khatauni_details_total_only_the_jamabandi_shown()
        {
            OpenSarol();
            PickNumber(2, 0);
            Run("tap btn_viewjamabandi");
            Run("back");
            Run("pick picker_optiontype 1");
            Run("row SearchkkkList 0");
            Run("tap btn_viewjamabandi");
            var rows = Run("row listView_khatauni 0").Split('\n').Where(l => l.StartsWith("listView_khasradetails#"));
            // Viewing a khasra before the khatauni must not leave a second Total row in the
            // khatauni's khasra list.
            Assert.Single(rows, l => l.Contains("Total"));
        }

        [Fact]
        public void A_khasra_without_a_map_is_not_saved_with_the_map_viewed_before()
        {
            OpenSarol();
            PickNumber(2, 0);
            Run("tap btn_viewmap");
            Run("back");
            Run("focus editor_kkkvalues");
            Run("row SearchkkkList 1");
            // Viewing a jamabandi stores it under Saved Records, with no save step.
            Run("tap btn_viewjamabandi");
            Run("back");
            Run("toolbar 0");
            Run("tap btn_savedrecords");
            var saved = Run("row listView_saveddetails 0").Split('\n');
            // The khasra whose map was viewed is saved with it; the other khasra, viewed after it,
            // is saved without.
            Assert.Contains(saved, l => l.StartsWith("listView_jamabandidetails#0 Khasra 123/2") && l.Contains("lbl_map=Map"));
            Assert.Contains(saved, l => l.StartsWith("listView_jamabandidetails#1 Khasra 124") && !l.Contains("lbl_map"));
            Run("rowtap listView_jamabandidetails 0 img_map");
            Run("answer Download Again");
            Run("back");
            // After the map is downloaded again, the other khasra is still saved and the filter
            // finds it.
            Assert.Contains("listView_jamabandidetails#0 Khasra 124", Run("type searchBar_jamabandi 124"));
        }

        [Fact]
        public void A_khasra_saved_after_another_khasras_map_is_saved_without_it()
        {
            OpenSarol();
            PickNumber(2, 0);
            Run("tap btn_viewmap");
            Run("back");
            Run("focus editor_kkkvalues");
            Run("row SearchkkkList 1");
            Run("tap btn_savecriteria");
            Run("answer Close");
            Run("toolbar 0");
            Run("tap btn_savedrecords");
            var saved = Run("row listView_saveddetails 0").Split('\n');
            // Saving the criteria directly after another khasra's map also stores this khasra
            // without a map.
            Assert.Contains(saved, l => l.StartsWith("listView_jamabandidetails#1 Khasra 124") && !l.Contains("lbl_map"));
        }

        [Fact]
        public void A_failed_view_is_not_recorded_as_saved()
        {
            OpenSarol();
            PickNumber(0, 0);
            // Nothing listens on port 1, so the view request fails.
            Constants.ServiceUrl = "http://127.0.0.1:1/";
            Assert.Contains("ALERT quateVio: Service is not available", Run("tap btn_viewjamabandi"));
            Run("answer Close");
            Constants.ServiceUrl = ServerUrl;
            // The failed view was not stored, so the tap opens the view directly with no
            // saved-copy prompt.
            Assert.StartsWith("PAGE ViewJamabandiPage", Run("tap btn_viewjamabandi"));
        }

        // Name search: Report Jamabandi, option 3 Name, then the owner whose name holds `name`.
        void PickOwner(string name)
        {
            Run("pick picker_reporttype 0");
            Run("pick picker_optiontype 3");
            Run("type SearchBar_namebaseshajra " + name);
            Run("row Searchnamebaseshjaralistview 0");
        }

        [Fact]
        public void A_saved_owner_search_without_its_rows_fetches_the_picked_record()
        {
            OpenSarol();
            // Saving right after picking the owner stores the search without fetched rows.
            PickOwner("Ram Lal");
            Run("tap btn_savecriteria");
            Run("answer Close");
            Run("tap btn_viewjamabandinamebased");
            // View Saved fetches the picked owner's record, as nothing was stored for it.
            Assert.Contains("lbl_JamabandiDetails Label: Jamabandi - Khewat 12", Run("answer View Saved"));
            Run("back");
            Run("tap btn_viewjamabandinamebased");
            Assert.Contains("lbl_JamabandiDetails Label: Jamabandi - Khewat 12", Run("answer Download Again"));
        }

        [Fact]
        public void An_owners_slash_khewat_is_sent_and_saved_as_its_combined_code()
        {
            OpenSarol();
            PickOwner("Kumar");
            // Khewat 12/3 goes out as 1203 on the first download, with no prompt.
            Assert.Contains("khewatcode=1203&", Run("tap btn_downloadpdfnamebased"));
            Run("back");
            Run("tap btn_downloadpdfnamebased");
            // The second download prompts first, and Yes sends the same combined code.
            Assert.Contains("khewatcode=1203&", Run("answer Yes"));
            Run("back");
            Run("toolbar 0");
            Run("tap btn_savedrecords");
            // The saved list shows the combined code, not 12/3.
            Assert.Contains("listView_jamabandidetails#1 Khewat 1203", Run("row listView_saveddetails 0"));
        }

        [Fact]
        public void An_owners_only_number_holding_00_keeps_its_digits()
        {
            Run("tap btn_search");
            Run("pick picker_district 1");
            Run("type SearchBar_tehsil CHA");
            Run("row SearchTehsilList 0");
            Run("row SearchVillageList 0"); // Kuranh: Mohan Singh holds khewat 100, Gian Chand khatauni 200
            PickOwner("Mohan");
            // Khewat 100 keeps its digits in the view title, with no "00" appended.
            Assert.Contains("lbl_JamabandiDetails Label: Jamabandi - Khewat 100", Run("tap btn_viewjamabandinamebased"));
            Run("back");
            // Focusing the editor reopens the owner list so another owner can be picked.
            Run("focus editor_namebaseshajravalues");
            Run("type SearchBar_namebaseshajra Gian");
            Run("row Searchnamebaseshjaralistview 0");
            Run("tap btn_savecriteria");
            Run("answer Close");
            Run("toolbar 0");
            Run("tap btn_savedrecords");
            var saved = Run("row listView_saveddetails 0");
            Assert.Contains("listView_jamabandidetails#0 Khewat 100", saved);
            Assert.Contains("listView_jamabandidetails#1 Khatauni 200", saved);
        }

        [Fact]
        public void An_owner_of_no_khewat_gets_no_jamabandi_buttons()
        {
            OpenSarol();
            Run("pick picker_reporttype 0");
            Run("pick picker_optiontype 3");
            Run("type SearchBar_namebaseshajra Hari");
            var owner = Run("row Searchnamebaseshjaralistview 0");
            // An owner who holds no khewat gets a label in place of the jamabandi view and PDF
            // buttons.
            Assert.Contains("lbl_notanowner Label: Not an owner of any Khewat", owner);
            Assert.DoesNotContain("btn_viewjamabandinamebased", owner);
        }
    }
}
