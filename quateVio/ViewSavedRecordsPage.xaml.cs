/*
 * Lists the saved searches grouped from the savejamabandi table, lets the user filter them by text
 * and opens a tapped one in SavedRecordsTabbedPage. The constructor builds the SQL once from the
 * query and groupby parts, embedding localized captions as string literals, and runs it through
 * SaveJamabandiDatabase. The result list is kept in saveJamabandilist, which the search handler
 * filters in memory. When the search text is cleared, the handler reruns the same stored SQL. Rows
 * get alternating backgrounds as their cells appear.
 */
using quateVio.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace quateVio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViewSavedRecordsPage : ContentPage
    {
        SaveJamabandiDatabase saveJamabandiDatabase;
        List<SaveJamabandi> saveJamabandilist;
        /// <summary>
        /// Flipped on every cell Appearing event, so it tracks the order in which cells appear
        /// rather than item positions.
        /// </summary>
        bool isRowEven;
        /// <summary>
        /// query and groupby are kept separately so the search handler can rebuild finalquery after
        /// the constructor.
        /// </summary>
        string query;
        string groupby;
        string finalquery;
        int savedlang;
        public ViewSavedRecordsPage()
        {
            InitializeComponent();
            saveJamabandiDatabase = new SaveJamabandiDatabase();
            lbl_title.Text = App.GetLabelByKey("appname");
            lbl_subtitle.Text = App.GetLabelByKey("deptt");
            lbl_footer.Text = App.GetLabelByKey("footer");
            lbl_saverec.Text = App.GetLabelByKey("savedrecords");
            lbl_norecordsfound.Text = App.GetLabelByKey("norecfnd");
            searchBar_savedrecords.Placeholder = App.GetLabelByKey("saveplaceholder");
            try
            {
                // If reading the saved language throws, the page falls back to English rather than
                // failing to open.
                savedlang = App.Getsavedlanguage();
            }
            catch
            {
                savedlang = (int)Helpers.Constants.Languageselected.English;
            }

            // English reads the names stored on the savejamabandi rows; any other language joins
            // the master tables to show their local-name columns instead.
            if (savedlang == (int)Helpers.Constants.Languageselected.English)
            {
                finalquery = "";
                saveJamabandilist = new List<SaveJamabandi>();
                // Each row carries its own captions (lblDistrict and so on) as SQL literals. The
                // CASE blocks map the stored English values to display text: for example
                // searchedthroughoption 'Khewat' becomes LabelForSql("khewat"), and an unlisted
                // value becomes ''. optionvisibility is the text 'true' only when an option was
                // stored.
                query = "Select DistrictCode,TehsilCode,VillageCode,Jyear, districtName as DistrictName, tehsilName as TehsilName,villagename as VillageName, searchedthroughpagename,searchedthroughreport, searchedthroughoption," +
                    "'" + LabelForSql("District") + "' as lblDistrict,'" + LabelForSql("Tehsil") + "' as lblTehsil,'" + LabelForSql("village") + "' as lblVillage " +
                    ",'" + LabelForSql("year") + "' as lblJyear,'" + LabelForSql("searchthru") + "' as lblsearchedthru " +
                    ",'" + LabelForSql("reporttype") + "' as lblreport ,'" + LabelForSql("searchBy") + "' as lbloption " +
                    ",( case " +
                    " when searchedthroughpagename = 'View Jamabandi' then '" + LabelForSql("viewjamabandi") + "' " +
                    "when  searchedthroughpagename ='Shajra Nasab' then '" + LabelForSql("shajranasb") + "' " +
                    "when  searchedthroughpagename ='Tehsil' then '" + LabelForSql("Tehsil") + "' " +
                    "else '' end)searchedthroughvaluetoshow" +
                    ", ( case " +
                    " when searchedthroughreport = 'Jamabandi' then '" + LabelForSql("jamabandi") + "' " +
                    "when  searchedthroughreport ='Shajra Nasab' then '" + LabelForSql("shajranasb") + "' " +
                    "else '' end)searchedthroughreportvaluetoshow" +
                    ", ( case " +
                    " when searchedthroughoption = 'Khasra' then '" + LabelForSql("khasra") + "' " +
                    "when  searchedthroughoption ='Khatauni' then '" + LabelForSql("khatauni") + "' " +
                    " when  searchedthroughoption ='Khewat' then '" + LabelForSql("khewat") + "' " +
                    "when  searchedthroughoption ='Name' then '" + LabelForSql("name") + "' " +
                    "else '' end)searchedthroughoptionvaluetoshow" +
                    ",  (case when searchedthroughoption <> '' then 'true' else 'false' end)optionvisibility " +
                    " from savejamabandi  ";
                // Grouping on the codes, year, page, report and option collapses repeated saves of
                // the same search into one list row.
                groupby = " group by DistrictCode, TehsilCode,VillageCode,Jyear,searchedthroughpagename,searchedthroughreport, searchedthroughoption";
                finalquery = query + groupby;
            }
            else
            {
                finalquery = "";
                saveJamabandilist = new List<SaveJamabandi>();
                // Left joins keep every saved row even without a master match. The village join
                // needs all three codes to match, and the tehsil join needs two, because codes are
                // only unique within their parent.
                query = "Select sm.DistrictCode,sm.TehsilCode,sm.VillageCode,sm.Jyear, dm.districtNameLocal as DistrictName, tm.tehsilNameLocal as TehsilName,vm.villagenamelocal as VillageName, searchedthroughpagename,searchedthroughreport, searchedthroughoption," +
                    "'" + LabelForSql("District") + "' as lblDistrict,'" + LabelForSql("Tehsil") + "' as lblTehsil,'" + LabelForSql("village") + "' as lblVillage" +
                    ", '" + LabelForSql("year") + "' as lblJyear,'" + LabelForSql("searchthru") + "' as lblsearchedthru " +
                    ",'" + LabelForSql("reporttype") + "' as lblreport ,'" + LabelForSql("searchBy") + "' as lbloption " +
                    ",( case " +
                    " when searchedthroughpagename = 'View Jamabandi' then '" + LabelForSql("viewjamabandi") + "' " +
                    "when  searchedthroughpagename ='Shajra Nasab' then '" + LabelForSql("shajranasb") + "' " +
                    "when  searchedthroughpagename ='Tehsil' then '" + LabelForSql("Tehsil") + "' " +
                    "else '' end)searchedthroughvaluetoshow" +
                    ", ( case " +
                    " when searchedthroughreport = 'Jamabandi' then '" + LabelForSql("jamabandi") + "' " +
                    "when  searchedthroughreport ='Shajra Nasab' then '" + LabelForSql("shajranasb") + "' " +
                    "else '' end)searchedthroughreportvaluetoshow" +
                    ", ( case " +
                    " when searchedthroughoption = 'Khasra' then '" + LabelForSql("khasra") + "' " +
                    "when  searchedthroughoption ='Khatauni' then '" + LabelForSql("khatauni") + "' " +
                    " when  searchedthroughoption ='Khewat' then '" + LabelForSql("khewat") + "' " +
                    "when  searchedthroughoption ='Name' then '" + LabelForSql("name") + "' " +
                    "else '' end)searchedthroughoptionvaluetoshow" +
                    ",  (case when searchedthroughoption <> '' then 'true' else 'false' end)optionvisibility " +
                    " from savejamabandi sm " +
                    " left join DistrictMaster dm on dm.districtcode = sm.districtcode" +
                    " left join TehsilMaster tm on tm.districtcode = sm.districtcode and tm.tehsilcode = sm.tehsilcode " +
                    " left join VillageMaster vm on vm.districtcode = sm.districtcode" +
                    " and vm.tehsilcode = sm.tehsilcode and vm.villagecode = sm.villagecode ";
                // Columns are qualified with sm. because the joined master tables also have
                // districtcode and tehsilcode columns.
                groupby = " group by sm.DistrictCode, sm.TehsilCode,sm.VillageCode,Jyear,searchedthroughpagename,searchedthroughreport, searchedthroughoption";
                finalquery = query + groupby;
            }
            saveJamabandilist = saveJamabandiDatabase.GetSaveJamabandi(finalquery).ToList();
            // With no rows, the no-records label is shown and both the list and the search frame
            // are hidden, so there is nothing to filter.
            if (saveJamabandilist.Any())
            {
                listView_saveddetails.ItemsSource = saveJamabandilist;
                lbl_norecordsfound.IsVisible = false;
                listView_saveddetails.IsVisible = true;
                frm_searchBar_savedrecords.IsVisible = true;
            }
            else
            {
                lbl_norecordsfound.IsVisible = true;
                frm_searchBar_savedrecords.IsVisible = false;
                listView_saveddetails.IsVisible = false;
            }
        }

        /// <summary>
        /// Doubles single quotes so a label such as Owner's becomes Owner''s and stays inside its
        /// SQL literal. A null label stays null, and concatenating it adds nothing.
        /// </summary>
        private static string LabelForSql(string key)
        {
            string label = App.GetLabelByKey(key);
            return label == null ? null : label.Replace("'", "''");
        }

        private void listView_saveddetails_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Values are read off the tapped row as strings because SavedRecordsTabbedPage takes
            // every argument as a string.
            var record = e.Item as SaveJamabandi;
            string DistrictCode = record.DistrictCode.ToString();
            string TehsilCode = record.TehsilCode.ToString();
            string VillageCode = record.VillageCode.ToString();
            string Jyear = record.Jyear.ToString();
            string DistrictName = record.DistrictName.ToString();
            string TehsilName = record.TehsilName.ToString();
            string VillageName = record.VillageName.ToString();
            string searchedthroughpagename = record.searchedthroughpagename.ToString();
            string searchedthroughreport = record.searchedthroughreport.ToString();
            string searchedthroughoption = record.searchedthroughoption.ToString();

            // Chooses the tab to open first, using substring matches. A page of View Jamabandi or
            // Tehsil with a Jamabandi report gives tab 0; a Shajra Nasab report gives tab 1. Any
            // other page, such as Shajra Nasab, also gives tab 1.
            if (searchedthroughpagename.Contains("View Jamabandi") || searchedthroughpagename.Contains("Tehsil"))
            {
                if (searchedthroughreport.Contains("Jamabandi"))
                {
                    App.CurrentTabpageIndex = 0;
                }
                else
                {
                    App.CurrentTabpageIndex = 1;
                }
            }
            else
            {
                App.CurrentTabpageIndex = 1;
            }
            // CurrentTabpageIndex is set before the push so the tabbed page can read it when it is
            // built.
            Navigation.PushAsync(new SavedRecordsTabbedPage(DistrictCode, TehsilCode, VillageCode, Jyear, DistrictName, TehsilName, VillageName, searchedthroughpagename, searchedthroughreport, searchedthroughoption));

        }

        private void searchBar_savedrecords_TextChanged(object sender, TextChangedEventArgs e)
        {

            // Filtering runs over the list loaded from the database, not over the currently shown
            // subset, so each keystroke starts from the full set.
            if (!string.IsNullOrEmpty(searchBar_savedrecords.Text))
            {
                // Lowering before trimming makes the match case-insensitive. Jyear is compared
                // without lowering, so typing 2019 matches any year containing those digits.
                string texttosearch = searchBar_savedrecords.Text.ToLower().Trim();
                listView_saveddetails.ItemsSource = saveJamabandilist
                .Where(t => t.DistrictName.ToLower().Contains(texttosearch)
                || t.TehsilName.ToLower().Contains(texttosearch)
                || t.VillageName.ToLower().Contains(texttosearch)
                || t.Jyear.Contains(texttosearch)
                || t.searchedthroughoptionvaluetoshow.ToLower().Contains(texttosearch)
                || t.searchedthroughreportvaluetoshow.ToLower().Contains(texttosearch)
                ).ToList();
            }
            else
            {
                // Clearing the text reloads from the database with the stored SQL, so the list
                // reflects any saves made since the page opened. The search frame's visibility is
                // left unchanged here.
                finalquery = query + groupby;
                saveJamabandilist = saveJamabandiDatabase.GetSaveJamabandi(finalquery).ToList();
                if (saveJamabandilist.Any())
                {
                    listView_saveddetails.ItemsSource = saveJamabandilist;
                    lbl_norecordsfound.IsVisible = false;
                    listView_saveddetails.IsVisible = true;
                }
                else
                {
                    lbl_norecordsfound.IsVisible = true;
                    listView_saveddetails.IsVisible = false;
                }


            }
        }

        /// <summary>
        /// Alternates white and pale-red backgrounds between cells. Because cells can be recycled
        /// and reappear while scrolling, the flip happens on every appearance.
        /// </summary>
        private void ViewCell_Appearing(object sender, EventArgs e)
        {
            var cell = (ViewCell)sender;
            if (cell.View != null)
            {
                // Only a view still holding the default colour is painted, so a cell that has
                // already been coloured keeps its first colour.
                if (cell.View.BackgroundColor == default(Xamarin.Forms.Color))
                {
                    cell.View.BackgroundColor = isRowEven
                            ? Xamarin.Forms.Color.FromHex("#FFFFFF")
                            : Xamarin.Forms.Color.FromHex("#FCF2F0");

                }
            }

            // The toggle happens even when no colour was applied, keeping the flip count equal to
            // the number of appearances.
            isRowEven = !isRowEven;

        }
        private void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            // Replaces the app's main page with a fresh navigation page rooted at MainPage, which
            // drops the current navigation stack instead of popping back to it.
            Xamarin.Forms.Application.Current.MainPage = new NavigationPage(new MainPage())
            {
                BarBackgroundColor = Xamarin.Forms.Color.FromHex("#598cc3"),
                BarTextColor = Xamarin.Forms.Color.WhiteSmoke
            };
        }

    }
}
