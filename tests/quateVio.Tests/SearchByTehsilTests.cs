/*
 * Exercises the search by tehsil: choosing district, tehsil and village, then finding owners by
 * name with start, end or anywhere matching. The tests check which owners each mode lists, how an
 * owner's combined entry splits into khewat and khatauni rows, the codes those rows send in PDF
 * requests, and how the search is stored and shown under Saved Records.
 */
using Xunit;

namespace quateVio.Tests
{
    public class SearchByTehsilTests : AppTest
    {
        void OpenSarol(string name)
        {
            Run("tap btn_searchbytehsil");
            Run("pick picker_district 1");
            Run("type SearchBar_tehsil CHAM");
            Run("row SearchTehsilList 0");
            // With the tehsil filter CHAM, village row 1 is Sarol and row 0 is Kuranh; the name is
            // only typed here, not searched.
            Run("row SearchVillageList 1");
            Run("type entry_name " + name);
        }

        [Fact]
        public void Owner_search_lists_rows_whose_khewats_view_pdf_and_save()
        {
            OpenSarol("Ra");
            // Two letters are refused; a name search needs at least three.
            Assert.Contains("ALERT quateVio: Enter at least 3 letters of the name", Run("tap btn_searchbyname"));
            Run("answer Close");
            Run("type entry_name Ram");
            Run("check rb_start");
            // Start matching lists names beginning with the text, so a name that only ends in it
            // is left out.
            var start = Run("tap btn_searchbyname");
            Assert.Contains("listview_namelist#1 Sarol | 2019-2020 | Ram Kumar | 12/3,(46)", start);
            Assert.DoesNotContain("Hari Ram", start);
            Run("check rb_end");
            Run("type entry_name Lal");
            // End matching lists names ending with the text and drops names that only begin with
            // another match.
            var end = Run("tap btn_searchbyname");
            Assert.Contains("Sham Lal", end);
            Assert.DoesNotContain("Ram Kumar", end);
            Run("check rb_anywhere");
            Run("type entry_name Ram");
            // Anywhere matching finds the text in any position; an owner holding no khewat shows X
            // in place of the numbers.
            Assert.Contains("listview_namelist#2 Sarol | 2019-2020 | Hari Ram | X", Run("tap btn_searchbyname"));
            // The entry "12/3,(46)" splits at the comma: the bare number becomes a Khewat row, the
            // one in parentheses a Khatauni row.
            var khewats = Run("row listview_namelist 1");
            Assert.Contains("listview_khewatkhatauni#0 Khewat  12/3", khewats);
            Assert.Contains("listview_khewatkhatauni#1 Khatauni  (46)", khewats);
            // Khewat 12/3 becomes 1203: 12*100+3.
            Assert.Contains("lbl_JamabandiDetails Label: Jamabandi - Khewat 1203", Run("rowtap listview_khewatkhatauni 0 img_view"));
            Run("back");
            Assert.StartsWith("PAGE ViewPDF_Page", Run("rowtap listview_khewatkhatauni 1 img_pdf"));
            Run("back");
            Assert.Contains("ALERT quateVio: Search criteria saved successfully.", Run("tap btn_savecriteria"));
            Run("answer Close");
            Run("toolbar 0");
            Assert.Contains("Searched Through | Tehsil | Report Type | Jamabandi | Search By | Name", Run("tap btn_savedrecords"));
            var saved = Run("row listView_saveddetails 0");
            Assert.Contains("listView_jamabandidetails#0 Khatauni 46", saved);
            Assert.Contains("listView_jamabandidetails#1 Khewat 1203", saved);
            // Tab 1 is the Shajra tab, where the same search lists the owner.
            Assert.Contains("listView_shajradetails#0 Ram Kumar", Run("tab 1"));
        }

        [Fact]
        public void An_owners_only_number_holding_00_is_saved_with_its_digits()
        {
            Run("tap btn_searchbytehsil");
            Run("pick picker_district 1");
            Run("type SearchBar_tehsil CHAM");
            Run("row SearchTehsilList 0");
            Run("row SearchVillageList 0"); // Kuranh: Mohan Singh holds khewat 100, Gian Chand khatauni 200
            // Each owner is searched, picked and saved in turn, adding one entry to the same saved
            // group.
            foreach (var name in new[] { "Mohan", "Gian" })
            {
                Run("type entry_name " + name);
                Run("tap btn_searchbyname");
                Run("row listview_namelist 0");
                Run("tap btn_savecriteria");
                Run("answer Close");
                // Cancels the owner's entries popup so the next name can be typed.
                Run("tap popupkhewatkhatauniCancel");
            }
            Run("toolbar 0");
            Run("tap btn_savedrecords");
            var saved = Run("row listView_saveddetails 0");
            // A number that already ends in 00 is kept as shown (100, 200), with no further "00"
            // appended.
            Assert.Contains("listView_jamabandidetails#0 Khewat 100", saved);
            Assert.Contains("listView_jamabandidetails#1 Khatauni 200", saved);
        }

        [Theory]
        [InlineData("Sham", 1, "jamabanditype=Khatauni&khewatcode=9999&khatonicode=4500&")]  // "(45)": 45+"00"
        [InlineData("Devi", 0, "jamabanditype=Khewat&khewatcode=1400&khatonicode=9999&")]    // "14", the owner's only entry: 14+"00"
        public void Khewat_entries_become_the_codes_sent(string name, int entry, string codes)
        {
            OpenSarol(name);
            Run("tap btn_searchbyname");
            Run("row listview_namelist 0");
            // The code not used by the entry's type is sent as 9999.
            Assert.Contains(codes, Run("rowtap listview_khewatkhatauni " + entry + " img_pdf"));
        }
    }
}
