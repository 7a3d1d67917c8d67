/*
 * Lists locally saved family records (JamabandiType 'Family') from the savejamabandi SQLite table
 * for one district, tehsil, village and year, and for the page, report and option they were saved
 * through. The constructor stores those filters in fields that the search handler reuses to
 * rebuild the same query with a KKKF or owner-name filter added. Each row carries a comma-joined
 * key built in SQL, which the PDF and delete handlers split back into codes. Deleting a record
 * also replaces the app's main page with ViewSavedRecordsPage. Every query is built by string
 * concatenation, with each value passed through SqlText.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

//For Using the Sqlite DB PCL Items
using SQLite;
using quateVio.Models;
using quateVio.WebApi;
using Xamarin.Essentials;


namespace quateVio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViewSavedShajraPage : ContentPage
    {
        /// <summary>
        /// Filter values captured once in the constructor; the search handler reads them again on
        /// every keystroke.
        /// </summary>
        string DistrictCode;
        string TehsilCode;
        string VillageCode;
        string Jyear;
        string DistrictName;
        string TehsilName;
        string VillageName;
        /// <summary>
        /// Stripe state shared across all ViewCell_Appearing calls.
        /// </summary>
        bool isRowEven = false;
        /// <summary>
        /// These three saved-through values appear in every SELECT's where clause, so the page only
        /// shows rows saved from the same source.
        /// </summary>
        string searchedthrupagename;
        string searchedoptionby;
        string searchedreportby;
        SaveJamabandiDatabase saveJamabandiDatabase;
        List<SaveJamabandi> saveJamabandilist;


        /// <summary>
        /// Fills the header labels, then runs the initial query and chooses between showing the
        /// list or the empty-result message.
        /// </summary>
        public ViewSavedShajraPage(string districtCode, string tehsilCode, string villageCode, string jyear, string districtName, string tehsilName, string villageName, string searchedthroughpagename, string searchthrureport, string searchthruoption)
        {

            InitializeComponent();
            DistrictCode = districtCode;
            TehsilCode = tehsilCode;
            VillageCode = villageCode;
            Jyear = jyear;
            DistrictName = districtName;
            TehsilName = tehsilName;
            VillageName = villageName;
            lbl_DistrictName.Text = DistrictName;
            lbl_TehsilName.Text = TehsilName;
            lbl_VillageName.Text = VillageName;
            lbl_Jyear.Text = Jyear;
            searchedreportby = searchthrureport;
            searchedoptionby = searchthruoption;
            searchedthrupagename = searchedthroughpagename;
            shj_contentpage_title.Title = App.GetLabelByKey("shajranasb");
            searchBar_shajra.Placeholder = App.GetLabelByKey("searchname");

            lblDistrict.Text = App.GetLabelByKey("District");
            lblTehsil.Text = App.GetLabelByKey("Tehsil");
            lblVillage.Text = App.GetLabelByKey("village");
            lblJyear.Text = App.GetLabelByKey("year");

            saveJamabandiDatabase = new quateVio.Models.SaveJamabandiDatabase();

            // DISTINCT applies to the whole selected row, not only OwnerName, so rows with equal
            // values in every column collapse into one. The uniquekey column joins six columns
            // with commas, e.g. "5,12,301,2020,47,Family". The localized pdf and delete texts are
            // selected as constant columns so each row can bind its button captions.
            string searchquery = "Select DISTINCT(OwnerName),KKKF,(districtcode|| ','|| tehsilcode|| ','||villagecode|| ','||jyear|| ','||KKKF|| ','||JamabandiType) uniquekey,  '" + SqlText(App.GetLabelByKey("pdf")) + "' as lblpdf,'" + SqlText(App.GetLabelByKey("delete")) + "' as lbldelete from savejamabandi " +
                                 " where DistrictCode='" + SqlText(DistrictCode) +"' and TehsilCode='" + SqlText(TehsilCode) +"' and VillageCode='" + SqlText(VillageCode) +"' and Jyear= '" + SqlText(Jyear) + "'  and searchedthroughpagename ='" + SqlText(searchedthrupagename) + "'" +
                                 " and searchedthroughreport ='" + SqlText(searchedreportby) + "' and searchedthroughoption='"+ SqlText(searchedoptionby) + "' and JamabandiType='Family'";

            saveJamabandilist = saveJamabandiDatabase.GetSaveJamabandi(searchquery).ToList();


            // With no rows, the message label is shown and both the search bar and the list are
            // hidden, since there is nothing to filter.
            if (saveJamabandilist.Any())
            {
                lbl_namebasesearch.IsVisible = false;
                frame_searchBar_shajra.IsVisible = true;
                listView_shajradetails.IsVisible = true;
                listView_shajradetails.ItemsSource = saveJamabandilist;
            }
            else
            {
               
                lbl_namebasesearch.IsVisible = true;
                frame_searchBar_shajra.IsVisible = false;
                listView_shajradetails.IsVisible = false;
            }
        }

        /// <summary>
        /// Gives list rows alternating backgrounds in the order their cells appear.
        /// </summary>
        void ViewCell_Appearing(Object sender, EventArgs e)
        {
            var viewCell = (ViewCell)sender;
            if (viewCell.View != null)
            {
                // A view that already has a background keeps it; only uncoloured views get a
                // stripe colour.
                if (viewCell.View.BackgroundColor == default(Color))
                {
                    if (isRowEven)
                    {
                        viewCell.View.BackgroundColor = Color.FromHex("#FFFFFF");
                    }
                    else
                    {
                        viewCell.View.BackgroundColor = Color.FromHex("#faf0fc");
                    }
                }
            }
            // Alternate the flag
            isRowEven = !isRowEven;
        }

        /// <summary>
        /// Asks the web service for the PDF of the tapped record; only the first five key parts are
        /// used, and the type part is ignored.
        /// </summary>
        async void pdfimage_Tapped(object sender, EventArgs e)
        {
            var imageButton = (ImageButton)sender;
            // CommandParameter holds the row's uniquekey, so the index positions depend on none of
            // the six joined columns containing a comma.
            string[] uniqueid = imageButton.CommandParameter.ToString().Split(',');
            string districtCode = uniqueid[0];
            string tehsilCode = uniqueid[1];
            string villageCode = uniqueid[2];
            string jyear = uniqueid[3];
            string Kkkf = uniqueid[4];

            // Without internet access an alert is shown and no request is made.
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                // Hit the service.
                HitServices objHit = new HitServices();
                // The wait overlay stays up while GetShjaraPDFurl is awaited and is hidden once it
                // returns.
                Loading_activity.IsVisible = true;
                lbl_PleaseWait.Text = App.GetLabelByKey("plswait") + "\n" + App.GetLabelByKey("Fetchingpdf");
                await objHit.GetShjaraPDFurl(districtCode, tehsilCode, villageCode, jyear, Kkkf);
                Loading_activity.IsVisible = false;
            }
            else
            {
                await DisplayAlert(App.Apptitle, App.GetLabelByKey("nointernet"), App.GetLabelByKey("close"));
                return;
            }


        }

        /// <summary>
        /// Deletes the tapped record and then resets navigation to the saved-records list.
        /// </summary>
        void deleteimage_Tapped(object sender, EventArgs e)
        {
            var imageButton = (ImageButton)sender;
            string[] uniqueid = imageButton.CommandParameter.ToString().Split(',');
            string districtCode = uniqueid[0];
            string tehsilCode = uniqueid[1];
            string villageCode = uniqueid[2];
            string jyear = uniqueid[3];
            string Kkkf = uniqueid[4];
            string type = uniqueid[5];

            // The delete matches all six key parts but not the saved-through page, report or
            // option, so matching rows saved through any source are removed.
            string conditions = " DistrictCode = '" + SqlText(districtCode) +"' and TehsilCode = '" + SqlText(tehsilCode) +"' and VillageCode = '" + SqlText(villageCode) + "' and Jyear = '" + SqlText(jyear) +"' and KKKF = '" + SqlText(Kkkf) +"' and JamabandiType = '"+ SqlText(type) + "'";
            saveJamabandiDatabase.DeleteCustomSaveJamabandi("delete from savejamabandi where " + conditions);

            // The list is re-queried with the tapped row's codes; on this page they equal the
            // constructor's fields because every listed row was filtered by them.
            string searchquery = "Select DISTINCT(OwnerName),KKKF,(districtcode|| ','|| tehsilcode|| ','||villagecode|| ','||jyear|| ','||KKKF|| ','||JamabandiType) uniquekey,  '" + SqlText(App.GetLabelByKey("pdf")) + "' as lblpdf,'" + SqlText(App.GetLabelByKey("delete")) + "' as lbldelete from savejamabandi " +
                                 " where DistrictCode='" + SqlText(districtCode) + "' and TehsilCode='" + SqlText(tehsilCode) + "' and VillageCode='" + SqlText(villageCode) + "' and Jyear= '" + SqlText(jyear) + "'  and searchedthroughpagename ='" + SqlText(searchedthrupagename) + "'";
            searchquery += " and searchedthroughreport ='" + SqlText(searchedreportby) + "' and searchedthroughoption='" + SqlText(searchedoptionby) + "'  and JamabandiType='Family'";

            saveJamabandilist = saveJamabandiDatabase.GetSaveJamabandi(searchquery).ToList();


            if (saveJamabandilist.Any())
            {
                listView_shajradetails.IsVisible = true;
                listView_shajradetails.ItemsSource = saveJamabandilist;
            }
            else
            {
                listView_shajradetails.IsVisible = false;
            }
            // Setting MainPage discards this page and its back stack, so the user lands on a fresh
            // ViewSavedRecordsPage root.
            App.Current.MainPage = new NavigationPage(new ViewSavedRecordsPage())
            {
                // set the title colour of the Navigation page
                BarBackgroundColor = Color.FromHex("#598cc3"),
                // set the back button colour of the Navigaton page
                BarTextColor = Color.WhiteSmoke,
            };
        }

        /// <summary>
        /// Re-filters the list by KKKF or owner name each time the search text changes.
        /// </summary>
        void searchBar_shajra_TextChanged(System.Object sender, Xamarin.Forms.TextChangedEventArgs e)
        {

            // Unlike the constructor query, this one has no DISTINCT, so rows with identical
            // values all show up while searching.
            string searchquery = "Select KKKF,OwnerName,(districtcode|| ','|| tehsilcode|| ','||villagecode|| ','||jyear|| ','||KKKF|| ','||JamabandiType) uniquekey,  '" + SqlText(App.GetLabelByKey("pdf")) + "' as lblpdf,'" + SqlText(App.GetLabelByKey("delete")) + "' as lbldelete from savejamabandi " +
                                 " where DistrictCode='" + SqlText(DistrictCode) + "' and TehsilCode='" + SqlText(TehsilCode) + "' and VillageCode='" + SqlText(VillageCode) + "' and Jyear= '" + SqlText(Jyear) + "'  and searchedthroughpagename ='" + SqlText(searchedthrupagename) + "'";
            searchquery += " and searchedthroughreport ='" + SqlText(searchedreportby) + "' and searchedthroughoption='" + SqlText(searchedoptionby) + "'  and JamabandiType='Family'";

            // This unfiltered result is overwritten on the next step and only matters again when
            // the search text is empty.
            saveJamabandilist = saveJamabandiDatabase.GetSaveJamabandi(searchquery).ToList();

            // A substring match on either column, e.g. "12" matches KKKF 112 or any owner name
            // containing 12. A null Text gives null from SqlText, which concatenates as empty text
            // and yields '%%'.
            string searchkkkforowner = " (KKKF like '%" + SqlText(searchBar_shajra.Text) + "%' or OwnerName like '%" + SqlText(searchBar_shajra.Text) + "%')";

            string searchdemandquery = searchquery + " and  " + searchkkkforowner;
            saveJamabandilist = saveJamabandiDatabase.GetSaveJamabandi(searchdemandquery).ToList();

            // With text entered, an empty result shows the message but keeps the search bar
            // visible so the user can change the text.
            if (!string.IsNullOrEmpty(searchBar_shajra.Text))
            {
                if (saveJamabandilist.Any())
                {
                    lbl_namebasesearch.IsVisible = false;
                    listView_shajradetails.IsVisible = true;
                    frame_searchBar_shajra.IsVisible = true;
                    listView_shajradetails.ItemsSource = saveJamabandilist;
                }
                else
                {
                    
                    lbl_namebasesearch.IsVisible = true;
                    frame_searchBar_shajra.IsVisible = true;
                    listView_shajradetails.IsVisible = false;

                }
            }
            else
            {

                // Cleared text reruns the base query and restores the constructor's visibility
                // rules, hiding the search bar if nothing is saved.
                saveJamabandilist = saveJamabandiDatabase.GetSaveJamabandi(searchquery).ToList();

                if (saveJamabandilist.Any())
                {
                    lbl_namebasesearch.IsVisible = false;
                    frame_searchBar_shajra.IsVisible = true;
                    listView_shajradetails.IsVisible = true;
                    listView_shajradetails.ItemsSource = saveJamabandilist;
                }
                else
                {

                    lbl_namebasesearch.IsVisible = true;
                    frame_searchBar_shajra.IsVisible = false;
                    listView_shajradetails.IsVisible = false;

                }

            }
        }

        // Escapes a value for use inside a quoted SQL string literal.
        static string SqlText(string value)
        {
            // Doubles each single quote, e.g. O'Brien becomes O''Brien, so the value cannot close
            // the surrounding literal; null in gives null out.
            return value?.Replace("'", "''");
        }
    }
}
