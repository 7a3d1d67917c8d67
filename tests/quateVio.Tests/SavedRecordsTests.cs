/*
 * Drives the app through saved Jamabandi and Shajra Nasab searches for village Sarol and checks
 * the Saved Records page: how saved criteria are grouped and filtered, which tab a group opens,
 * viewing a saved copy or downloading it again, PDF links, maps and deletion. Each test first
 * saves criteria from the search page, then goes to Saved Records through the toolbar. Some tests
 * open the app's SQLite file in the data folder between commands to change stored rows, and one
 * points Constants.ServiceUrl at a closed port and then restores it.
 */
using System.IO;
using SQLite;
using quateVio.Helpers;
using Xunit;

namespace quateVio.Tests
{
    public class SavedRecordsTests : AppTest
    {
        // Search page, village Sarol 2019-2020: report type 0 Jamabandi / 1 Shajra Nasab.
        void OpenSarol(int report)
        {
            // The base overload takes no arguments, so this call reaches it rather than recursing;
            // after it the search page holds village Sarol and its newest year.
            OpenSarol();
            Run("pick picker_reporttype " + report);
        }

        void Save(string list, int row)
        {
            // Picking a number or owner row must come before saving, since the save records the
            // picked row.
            Run("row " + list + " " + row);
            Run("tap btn_savecriteria");
            // Closes the success alert so the next command reaches the page again.
            Run("answer Close");
        }

        [Fact]
        public void Saved_records_list_groups_filter_and_open_the_right_tab()
        {
            OpenSarol(0);
            Run("pick picker_optiontype 0");
            Save("SearchkkkList", 0);
            // Only the report type changes, so the second save differs from the first by report
            // type alone and lands in its own group.
            Run("pick picker_reporttype 1");
            Save("Searchshjaralistview", 0);
            Run("toolbar 0");
            var groups = Run("tap btn_savedrecords");
            // The Jamabandi group ends with the search-by field (Khewat); the Shajra group below
            // has no such field.
            Assert.Contains("listView_saveddetails#0 District | CHAMBA | Tehsil | CHAMBA | Village | Sarol | Year | 2019-2020 | Searched Through | View Jamabandi | Report Type | Jamabandi | Search By | Khewat", groups);
            Assert.Contains("listView_saveddetails#1 District | CHAMBA | Tehsil | CHAMBA | Village | Sarol | Year | 2019-2020 | Searched Through | View Jamabandi | Report Type | Shajra Nasab", groups);
            // With the filter applied, the Shajra group is the only match and moves up to index 0.
            var shajra = Run("type searchBar_savedrecords shajra");
            Assert.Contains("listView_saveddetails#0 District | CHAMBA | Tehsil | CHAMBA | Village | Sarol | Year | 2019-2020 | Searched Through | View Jamabandi | Report Type | Shajra Nasab", shajra);
            Assert.DoesNotContain("listView_saveddetails#1", shajra);
            var tab = Run("row listView_saveddetails 0");
            Assert.Contains("TAB ViewSavedShajraPage", tab);
            Assert.Contains("listView_shajradetails#0 Ram Lal", tab);
            Run("back");
            // Typing nothing clears the filter, so index 0 is the Jamabandi group again.
            Run("type searchBar_savedrecords ");
            tab = Run("row listView_saveddetails 0");
            Assert.Contains("TAB ViewSavedJamabandiPage", tab);
            Assert.Contains("listView_jamabandidetails#0 Khewat 12 ", tab);
        }

        [Fact]
        public void Saved_jamabandi_views_saved_offline_downloads_again_pdf_map_and_deletes()
        {
            OpenSarol(0);
            Run("pick picker_optiontype 0");
            Run("row SearchkkkList 0");
            Run("tap btn_viewjamabandi");
            Run("back");
            Run("tap btn_savecriteria");
            Run("answer Close");
            Run("pick picker_optiontype 2");
            Run("row SearchkkkList 0");
            Run("tap btn_viewmap");
            Run("back");
            Run("tap btn_savecriteria");
            Run("answer Close");
            Run("toolbar 0");
            Run("tap btn_savedrecords");
            // Row 1 is the Khewat group; row 0 holds the Khasra saved later, the one shown with a
            // map at 397.
            Run("row listView_saveddetails 1");
            using (var db = new SQLiteConnection(Path.Combine(DataDir, "quateVio.db3")))
                db.Execute("update savejamabandi set PortDate = ?", "01-01-2000 00:00:00");
            Assert.Contains("downloaded 01-01-2000 00:00:00 . Do you want to view the saved copy or download it again? [View Saved|Download Again]", Run("rowtap listView_jamabandidetails 0 img_view"));
            Assert.Contains("listView_khewat#0 12", Run("answer Download Again"));
            Run("back");
            Assert.DoesNotContain("01-01-2000", Run("rowtap listView_jamabandidetails 0 img_view"));
            Run("answer View Saved");
            Run("back");
            // Khewat 12 goes into the PDF link as 1200: 12 with "00" appended.
            Assert.Contains("khewatcode=1200&", Run("rowtap listView_jamabandidetails 0 img_pdf"));
            Run("back");
            Constants.ServiceUrl = "http://127.0.0.1:1/"; // the server is gone: the stored rows still show
            Run("rowtap listView_jamabandidetails 0 img_view");
            // View Saved shows the stored khatauni rows although no server answers.
            Assert.Contains("listView_khatauni#0 45", Run("answer View Saved"));
            // Restored so the map steps below can download.
            Constants.ServiceUrl = ServerUrl;
            Run("back");
            Run("back");
            Assert.Contains("lbl_map=Map", Run("row listView_saveddetails 0"));
            Run("rowtap listView_jamabandidetails 0 img_map");
            Run("back");
            // Once a map is stored, the tap offers a sheet instead of opening the map directly.
            Assert.Contains("SHEET quateVio: [View Saved|Download Again|Cancel]", Run("rowtap listView_jamabandidetails 0 img_map"));
            Assert.Contains("lbl_mapinfo Label: Latest map (2019)", Run("answer View Saved"));
            Run("back");
            Run("rowtap listView_jamabandidetails 0 img_map");
            Assert.StartsWith("PAGE ViewMapImagePage", Run("answer Download Again"));
            Run("back");
            // Deleting the only row of the Khasra group removes the group and returns to the Saved
            // Records list, leaving the Khewat group.
            var left = Run("rowtap listView_jamabandidetails 0 img_delete");
            Assert.StartsWith("PAGE ViewSavedRecordsPage", left);
            Assert.DoesNotContain("Search By | Khasra", left);
            Assert.Contains("Search By | Khewat", left);
        }

        [Fact]
        public void Saved_shajra_filters_opens_pdf_and_deletes()
        {
            OpenSarol(1);
            Save("Searchshjaralistview", 0);
            // Focusing the editor reopens the owner list so a second row can be picked and saved
            // into the same group.
            Run("focus editor_shajravalues");
            Save("Searchshjaralistview", 4);
            Run("toolbar 0");
            Run("tap btn_savedrecords");
            // Both saved owners appear under one Shajra group; the second save (row 4) shows at
            // index 1.
            Assert.Contains("listView_shajradetails#1 Devi Singh", Run("row listView_saveddetails 0"));
            var none = Run("type searchBar_shajra Nobody");
            // A filter with no match empties the list but keeps the typed text in the search bar.
            Assert.Contains("searchBar_shajra SearchBar: Nobody", none);
            Assert.DoesNotContain("listView_shajradetails#", none);
            Assert.Contains("listView_shajradetails#1 Devi Singh", Run("type searchBar_shajra "));
            var found = Run("type searchBar_shajra Devi");
            // The filter moves the matching owner to index 0, so the row taps below act on it and
            // not on the first saved owner.
            Assert.Contains("listView_shajradetails#0 Devi Singh", found);
            Assert.DoesNotContain("Ram Lal", found);
            Assert.Contains("familyid=F0009", Run("rowtap listView_shajradetails 0 img_pdf"));
            Run("back");
            Run("rowtap listView_shajradetails 0 img_delete");
            // Reopening the group shows the remaining owner alone at index 0.
            var left = Run("row listView_saveddetails 0");
            Assert.Contains("listView_shajradetails#0 Ram Lal", left);
            Assert.DoesNotContain("Devi Singh", left);
        }
    }
}
