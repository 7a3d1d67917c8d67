/*
 * Drives the app through text commands passed to Run and checks the text of the page or alert each
 * command returns. The tests cover the first start showing the seeded districts and tehsils in
 * English, each home item opening its page, the language switch and the version line on
 * Preferences. Phone.Start is called before every command, and the language test calls it a second
 * time to check what survives a restart.
 */
using quateVio.Helpers;
using Xunit;

namespace quateVio.Tests
{
    public class StartTests : AppTest
    {
        public StartTests() : base(false) { }

        [Fact]
        public void First_start_seeds_districts_and_tehsils_and_shows_home_in_english()
        {
            Constants.ServiceUrl = "http://127.0.0.1:1/"; // no refresh: what shows is the seed
            Phone.Start();
            var home = Run("show");
            Assert.StartsWith("PAGE MainPage", home);
            Assert.Contains("btn_search Label: Search Jamabandi By Khewat/Khatoni/Khasra/Owner Name", home);
            // Tapping the digitised-villages item shows the district picker, whose seeded entries
            // appear between brackets separated by bars.
            Assert.Contains("[BILASPUR|CHAMBA|HAMIRPUR|KANGRA|KINNAUR|KULLU|LAHUL AND SPITI|MANDI|SHIMLA|SIRMAUR|SOLAN|UNA|UPPER SHIMLA]", Run("tap lbl_viewdigitisedvillage"));
            // Focusing the tehsil editor shows the tehsil search list, so the seeded tehsil rows
            // reach the list.
            Assert.Contains("SearchTehsilList#2 GHUMARWIN", Run("focus editor_tehsil"));
        }

        [Theory]
        [InlineData("lbl_viewdigitisedvillage", "ViewDigitisedVillagesPage")]
        [InlineData("btn_search", "SearchJamabandiPage")]
        [InlineData("btn_searchbytehsil", "SearchJamabandiByTehsil")]
        [InlineData("btn_savedrecords", "ViewSavedRecordsPage")]
        [InlineData("btn_Preferences", "PreferencePage")]
        public void Home_opens_each_page_and_its_home_item_returns(string item, string page)
        {
            Phone.Start();
            Assert.StartsWith("PAGE " + page, Run("tap " + item));
            Assert.StartsWith("PAGE MainPage", Run("toolbar 0"));
        }

        [Fact]
        public void Language_switch_changes_labels_everywhere_and_is_kept_at_next_start()
        {
            Phone.Start();
            Run("tap btn_Preferences");
            // Tapping btn_language once switches the labels to Hindi, and the tap at the end of
            // this test switches them back, so the button toggles between the two.
            var hindi = Run("tap btn_language");
            Assert.Contains("lbl_heading Label: वरीयताएं", hindi);
            Assert.Contains("btn_upddisteh Button: जिले और तहसीलें अपडेट करें", hindi);
            // The home page reached from the toolbar already shows Hindi labels, not just the
            // Preferences page.
            Assert.Contains("btn_savedrecords Label: सहेजे गए रिकॉर्ड", Run("toolbar 0"));
            // Restarting checks that the chosen language is stored and not just held in memory.
            Phone.Start();
            Assert.Contains("btn_Preferences Label: वरीयताएं", Run("show"));
            Run("tap btn_Preferences");
            Assert.Contains("lbl_heading Label: Preferences", Run("tap btn_language"));
        }

        [Fact]
        public void Preferences_show_disclaimer_and_version()
        {
            Phone.Start();
            var prefs = Run("tap btn_Preferences");
            Assert.Contains("lbl_disclaimer Label: Disclaimer", prefs);
            Assert.Contains("lbl_disclaimertext Label: The land records shown in this app are for information only.", prefs);
            // Only the text before the update date is checked.
            Assert.Contains("lbl_appversion Label: Version : 1.1 (Updated On : ", prefs);
        }
    }
}
