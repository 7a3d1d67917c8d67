/*
 * A Xamarin.Forms page that leads the user through picking a district, tehsil, village and
 * jamabandi year from local databases, refreshing village and year data from web services when
 * needed. Choosing a district loads its tehsils into tehsilMasterslist, which a popup list shows
 * and filters. Tapping a tehsil checks its LastUpdated row, calls UpdateVillages when that row is
 * missing or not from today, and reloads villages. Tapping a village calls GetJamYear and fills
 * the year picker. The code fields districtcode, tehsilcode and villagecode carry each choice
 * forward, so each step depends on the one before it having run, and each new district or tehsil
 * clears the later inputs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using quateVio.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Connectivity = Xamarin.Essentials.Connectivity;

namespace quateVio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchJamabandiByTehsil : ContentPage
    {
        bool isRowEven = false;
        DistrictMasterDatabase districtMasterDatabase;
        TehsilMasterDatabase tehsilMasterDatabase;
        List<DistrictMaster> districtMasterslist;
        List<TehsilMaster> tehsilMasterslist;
        /// <summary>
        /// District and tehsil codes of the current selection, set by the district picker and the
        /// tehsil tap and then pasted into later SQL text or passed as query parameters.
        /// </summary>
        string districtcode, tehsilcode;

        SearchByTehsilDatabase searchByTehsilDatabase = new SearchByTehsilDatabase();
        SaveJamabandiDatabase saveJamabandiDatabase;
        List<SearchByTehsil> searchByTehsilslist;

        /// <summary>
        /// Of these, only villagecode is set in the code here: it is set when a village is tapped
        /// and is then sent to GetJamYear.
        /// </summary>
        string villagecode, jamyear,jamabanditype, khewatcode, khatonicode, khasracode, selectedvalue, kkkf,VillageName,familyid,ownername;
        int rbvalue;
        string jamabandiyear;

        VillageMasterDatabase villageMasterDatabase;
        List<VillageMaster> villageMasterslist;

        JamabandiYearMasterDatabase jamabandiYearMasterDatabase;
        List<JamabandiYearMaster> jamabandiYearMasterslist;
        /// <summary>
        /// Fixed tags set in the constructor, naming this page as the tehsil, jamabandi and name
        /// variant of the search.
        /// </summary>
        string searchedthroughpagename, searchedthroughreporttype, searchedthroughoptiontype;
        /// <summary>
        /// Sets every visible label from App.GetLabelByKey, loads the district list and leaves the
        /// results grid and list hidden and empty.
        /// </summary>
        public SearchJamabandiByTehsil()
        {
            InitializeComponent();
            searchedthroughpagename = "Tehsil";
            searchedthroughreporttype = "Jamabandi";
            searchedthroughoptiontype = "Name";
            districtMasterDatabase = new DistrictMasterDatabase();
            tehsilMasterDatabase = new TehsilMasterDatabase();
            villageMasterDatabase = new VillageMasterDatabase();
            jamabandiYearMasterDatabase = new JamabandiYearMasterDatabase();
            saveJamabandiDatabase = new SaveJamabandiDatabase();
            lbl_title.Text = App.GetLabelByKey("appname");
            lbl_subtitle.Text = App.GetLabelByKey("deptt");
            lbl_footer.Text = App.GetLabelByKey("footer");
            lbl_searchbytehsil.Text = App.GetLabelByKey("SearchJamabandiTehsil");
         
            lbl_searchbytehsil1.Text = "* " + App.GetLabelByKey("mandatory");
            lblDistrict.Text = App.GetLabelByKey("District") + " *";
            picker_district.Title = App.GetLabelByKey("selectdistrict");

            lblTehsil.Text = App.GetLabelByKey("Tehsil") + " *";
            editor_tehsil.Placeholder = App.GetLabelByKey("selecttehsil");

            lbl_popuptehsil.Text = App.GetLabelByKey("taptehsil");
            SearchBar_tehsil.Placeholder = App.GetLabelByKey("entertehsil");
            popuptehsilCancel.Text = App.GetLabelByKey("cancel");

            lbl_villagee.Text = App.GetLabelByKey("village");
            lbl_jyear.Text = App.GetLabelByKey("year");

            editor_Village.Placeholder = App.GetLabelByKey("selectvillage");
            picker_jyear.Title = App.GetLabelByKey("selectjyear");

            lbl_searchfrom.Text = App.GetLabelByKey("SearchNamefrom");
            lbl_name.Text = App.GetLabelByKey("minname") + " *";
            entry_name.Placeholder = App.GetLabelByKey("minnamehint");
            btn_searchbyname.Text = App.GetLabelByKey("search");

            rb_start.Content = App.GetLabelByKey("Start");
            rb_end.Content = App.GetLabelByKey("End");
            rb_anywhere.Content = App.GetLabelByKey("Anywhere");

            // The Anywhere match mode is checked by default, so one radio option is always chosen
            // before the user picks.
            rb_anywhere.IsChecked = true;
            btn_savecriteria.Text = App.GetLabelByKey("savecriteria");
            popupkhewatkhatauniCancel.Text = App.GetLabelByKey("cancel");
            // Districts are always ordered by English name, even when the picker shows local
            // names, so in the local language the shown order can look unsorted.
            districtMasterslist = districtMasterDatabase.GetDistrictMaster("Select * from districtMaster  order by districtNameEng ASC").ToList();
            picker_district.ItemsSource = districtMasterslist;
            // The binding picks which DistrictMaster property the picker displays; the list and
            // its indexes stay the same in both languages.
            if (App.Getsavedlanguage() == (int)Helpers.Constants.Languageselected.English)
            {
                picker_district.ItemDisplayBinding = new Binding("districtNameEng");
            }
            else
            {
                picker_district.ItemDisplayBinding = new Binding("districtNameLocal");
            }
            // Preselects the first district in the list loaded above.
            picker_district.SelectedIndex = 0;
            entry_name.Text = "";
            grid_labels.IsVisible = false;
            listview_namelist.IsVisible = false;
            
            // An empty list rather than null, so the list view has a source before any search
            // runs.
            listview_namelist.ItemsSource = new List<SearchByTehsil>();
        }

        private void picker_district_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected; clearing districtcode then makes later
            // tehsil queries match no rows.
            if (picker_district.SelectedIndex == -1)
            {

                districtcode = "";

            }
            else
            {

                // The picker index maps straight into districtMasterslist because that same list
                // is the picker's ItemsSource.
                districtcode = districtMasterslist.ElementAt(picker_district.SelectedIndex).districtcode;

                editor_tehsil.Text = "";

                if (App.Getsavedlanguage() == (int)Helpers.Constants.Languageselected.English)
                {
                    // Aliasing the chosen name column to tehsilName lets one TehsilMaster property
                    // hold either language, which the popup list and the tap handler both read.
                    tehsilMasterslist = tehsilMasterDatabase.GetTehsilMaster("Select districtcode,tehsilcode,tehsilNameEng as tehsilName from TehsilMaster where districtcode ='" + districtcode + "' order by tehsilNameEng ASC").ToList();
                }
                else
                {
                    tehsilMasterslist = tehsilMasterDatabase.GetTehsilMaster("Select districtcode,tehsilcode,tehsilNameLocal as tehsilName from TehsilMaster where districtcode ='" + districtcode + "' order by tehsilNameLocal ASC").ToList();
                }

                // Moves focus to the tehsil editor, whose focus handler here opens the tehsil
                // popup.
                editor_tehsil.Focus();

                // A new district makes the village, name, year and earlier results stale, so all
                // of them are cleared and hidden.
                editor_Village.Text = "";
                entry_name.Text = "";
                picker_jyear.SelectedItem = null;
                grid_labels.IsVisible = false;
                listview_namelist.IsVisible = false;
                listview_namelist.ItemsSource = new List<SearchByTehsil>();
            }
        }

        /// <summary>
        /// Uses the read-only editor as a button: gaining focus opens the popup with the tehsil
        /// list as it stands.
        /// </summary>
        private void editor_tehsil_Focused(object sender, FocusEventArgs e)
        {
            popuptehsil.IsVisible = true;

            SearchTehsilList.ItemsSource = tehsilMasterslist;
            
            // Dropping focus stops typing in the editor and lets a later tap focus it again to
            // reopen the popup.
            editor_tehsil.Unfocus();
        }

        /// <summary>
        /// Non-empty text runs a parameterised LIKE on the name column for the chosen language,
        /// wrapped in percent signs; for example "pur" becomes "%pur%" and matches any tehsil name
        /// containing it. This filtered query has no ORDER BY, while clearing the text reloads the
        /// full, sorted list.
        /// </summary>
        private void SearchBar_tehsil_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (App.Getsavedlanguage() == (int)Helpers.Constants.Languageselected.English)
            {
                if (!string.IsNullOrEmpty(SearchBar_tehsil.Text))
                {
                    tehsilMasterslist = tehsilMasterDatabase.GetTehsilMasterCustom("Select districtcode,tehsilcode,tehsilNameEng as tehsilName from TehsilMaster where districtcode = ? and  tehsilNameEng like ?", new string[] { districtcode, "%" + SearchBar_tehsil.Text + "%" }).ToList();
                }
                else
                {
                    tehsilMasterslist = tehsilMasterDatabase.GetTehsilMaster("Select districtcode,tehsilcode,tehsilNameEng as tehsilName from TehsilMaster where districtcode ='" + districtcode + "' order by tehsilNameEng ASC").ToList();
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(SearchBar_tehsil.Text))
                {
                    tehsilMasterslist = tehsilMasterDatabase.GetTehsilMasterCustom("Select districtcode,tehsilcode,tehsilNameLocal as tehsilName from TehsilMaster where districtcode = ? and  tehsilNameLocal like ?", new string[] { districtcode, "%" + SearchBar_tehsil.Text + "%" }).ToList();
                }
                else
                {
                    tehsilMasterslist = tehsilMasterDatabase.GetTehsilMaster("Select districtcode,tehsilcode,tehsilNameLocal as tehsilName from TehsilMaster where districtcode ='" + districtcode + "' order by tehsilNameLocal ASC").ToList();
                }
            }
            // Rebinding after each keystroke makes the popup show the latest filtered list.
            SearchTehsilList.ItemsSource = tehsilMasterslist;
        }

        async private void SearchTehsilList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var s = e.Item as TehsilMaster;
            // The displayed name is in the active language, because of the alias in the tehsil
            // queries.
            editor_tehsil.Text = s.tehsilName;

            tehsilcode = s.tehsilcode;

            popuptehsil.IsVisible = false;

            // A new tehsil makes the village, year, name and results stale, so they are reset.
            grid_labels.IsVisible = false;
            picker_jyear.SelectedItem = null;
            editor_Village.Text = "";
            entry_name.Text = "";

            LastUpdatedDatabase lastUpdatedDatabase = new LastUpdatedDatabase();
            List<LastUpdated> lastupdatedlist_tehsil = new List<LastUpdated>();
            // Looks up when villages were last refreshed for this district and tehsil.
            lastupdatedlist_tehsil = lastUpdatedDatabase.GetLastUpdated("Select * from LastUpdated where districtcode='" + districtcode + "' and tehsilcode ='" + tehsilcode + "'").ToList();
            if (lastupdatedlist_tehsil.Any())
            {
                // Only the first row is used. DateTime.Parse throws a FormatException if the
                // stored text is not a date it can read.
                var lastupdateddate_tehsil = DateTime.Parse(lastupdatedlist_tehsil.FirstOrDefault().lastupdateddate);
                var currentdate_tehsil = DateTime.Now.Date;
                // Only the day part is compared, so a row stamped at any time today counts as
                // fresh, while one from any earlier day triggers UpdateVillages.
                if (lastupdateddate_tehsil.Date != currentdate_tehsil)
                {
                    Loading_activity.IsVisible = true;
                    lbl_PleaseWait.Text = App.GetLabelByKey("plswaitvillage");
                    quateVio.WebApi.HitServices hitServices = new quateVio.WebApi.HitServices();
                    // UpdateVillages returns a status code. Any value other than 200 only shows an
                    // alert, and the code still goes on to read whatever villages are stored
                    // locally.
                    int responsecode = await hitServices.UpdateVillages(districtcode, tehsilcode);
                    Loading_activity.IsVisible = false;
                    if (responsecode != 200)
                    {
                        await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("Unabletofetchvillages"), App.GetLabelByKey("close"));
                    }
                }
                else
                {
                    // The data is fresh by date, but if no villages for this tehsil are stored
                    // locally they are fetched anyway.
                    villageMasterslist = villageMasterDatabase.GetVillageMaster("Select districtcode,tehsilcode,villagecode,villagename as villagename from villageMaster where districtcode ='" + districtcode + "'  and tehsilcode ='" + tehsilcode + "' order by villagename ASC").ToList();

                    if (!villageMasterslist.Any())
                    {
                        Loading_activity.IsVisible = true;
                        lbl_PleaseWait.Text = App.GetLabelByKey("plswaitvillage");
                        quateVio.WebApi.HitServices hitServices = new quateVio.WebApi.HitServices();
                        int responsecode = await hitServices.UpdateVillages(districtcode, tehsilcode);
                        Loading_activity.IsVisible = false;
                        if (responsecode != 200)
                        {
                            await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("Unabletofetchvillages"), App.GetLabelByKey("close"));
                        }
                    }
                }
            }

            else
            {  
                // With no LastUpdated row for this tehsil, villages are always fetched.
                Loading_activity.IsVisible = true;
                lbl_PleaseWait.Text = App.GetLabelByKey("plswaitvillage");
                quateVio.WebApi.HitServices hitServices = new quateVio.WebApi.HitServices();
                int responsecode = await hitServices.UpdateVillages(districtcode, tehsilcode);
                Loading_activity.IsVisible = false;
                if (responsecode != 200)
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("Unabletofetchvillages"), App.GetLabelByKey("close"));
                }
            }
            // Hides the spinner on every path, including the path that made no web call.
            Loading_activity.IsVisible = false;
            // Reloads villages after any refresh, aliasing the local-name column to villagename
            // when the language is not English, so the same property feeds the popup.
            if (App.Getsavedlanguage() == (int)Helpers.Constants.Languageselected.English)
            {
                villageMasterslist = villageMasterDatabase.GetVillageMaster("Select districtcode,tehsilcode,villagecode,villagename as villagename from villageMaster where districtcode ='" + districtcode + "'  and tehsilcode ='" + tehsilcode + "' order by villagename ASC").ToList();
            }
            else
            {
                villageMasterslist = villageMasterDatabase.GetVillageMaster("Select districtcode,tehsilcode,villagecode,villagenamelocal as villagename from villageMaster where districtcode ='" + districtcode + "'  and tehsilcode ='" + tehsilcode + "' order by villagenamelocal ASC").ToList();
            }
            // Leads on to village choice, as the tehsil focus does above.
            editor_Village.Focus();
        }

        /// <summary>
        /// Both branches do the same thing: the popup always opens with the current village list,
        /// whatever the editor holds.
        /// </summary>
        private void editor_Village_Focused(object sender, FocusEventArgs e)
        {
            if (string.IsNullOrEmpty(editor_Village.Text))
            {
                popupvillage.IsVisible = true;
                SearchVillageList.ItemsSource = villageMasterslist;
            }
            else
            {
                popupvillage.IsVisible = true;
                SearchVillageList.ItemsSource = villageMasterslist;
            }
            editor_Village.Unfocus();
        }

        /// <summary>
        /// Uses the same pattern as the tehsil search: a parameterised "%text%" LIKE scoped to both
        /// codes, unordered, or the full sorted list when the text is empty.
        /// </summary>
        private void SearchBar_Village_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(SearchBar_Village.Text))
            {
                if (App.Getsavedlanguage() == (int)Helpers.Constants.Languageselected.English)
                {
                    villageMasterslist = villageMasterDatabase.GetVillageMasterCustom("Select districtcode,tehsilcode,villagecode,villagename as villagename from villageMaster where districtcode = ?  and tehsilcode = ? and  villagename like ?", new string[] { districtcode, tehsilcode, "%" + SearchBar_Village.Text + "%" }).ToList();
                }
                else
                {
                    villageMasterslist = villageMasterDatabase.GetVillageMasterCustom("Select districtcode,tehsilcode,villagecode,villagenamelocal as villagename from villageMaster where districtcode = ?  and tehsilcode = ?  and  villagenamelocal like ?", new string[] { districtcode, tehsilcode, "%" + SearchBar_Village.Text + "%" }).ToList();
                }
            }
            else
            {
                if (App.Getsavedlanguage() == (int)Helpers.Constants.Languageselected.English)
                {
                    villageMasterslist = villageMasterDatabase.GetVillageMaster("Select districtcode,tehsilcode,villagecode,villagename as villagename from villageMaster where districtcode ='" + districtcode + "'  and tehsilcode ='" + tehsilcode + "' order by villagename ASC").ToList();
                }
                else
                {
                    villageMasterslist = villageMasterDatabase.GetVillageMaster("Select districtcode,tehsilcode,villagecode,villagenamelocal as villagename from villageMaster where districtcode ='" + districtcode + "'  and tehsilcode ='" + tehsilcode + "'  order by villagenamelocal ASC").ToList();
                }
            }
            SearchVillageList.ItemsSource = villageMasterslist;
        }

        /// <summary>
        /// Records the village, then fetches its jamabandi years from the web service and loads
        /// them into the year picker.
        /// </summary>
        async private void SearchVillageList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var s = e.Item as VillageMaster;
            editor_Village.Text = s.villagename;

            popupvillage.IsVisible = false;

            villagecode = s.villagecode;
            // Without internet, only an alert is shown; villagecode is still set, but the year
            // picker keeps its old items.
            var current = Connectivity.NetworkAccess;
            if (current == Xamarin.Essentials.NetworkAccess.Internet)
            {
                Loading_activity.IsVisible = true;
                lbl_PleaseWait.Text = "Please wait...\nFetching Jyear...";
                
                quateVio.WebApi.HitServices hitServices = new quateVio.WebApi.HitServices();
                // GetJamYear returns a status code. On anything but 200 nothing is shown and the
                // spinner is already hidden.
                int responsecode = await hitServices.GetJamYear(districtcode, tehsilcode, villagecode);
                Loading_activity.IsVisible = false;
                if (responsecode == 200)
                {
                    Loading_activity.IsVisible = false;
                    // Reads every distinct jyear in the local year table, in descending jyear
                    // order.
                    jamabandiYearMasterslist = jamabandiYearMasterDatabase.GetJamabandiYearMaster("select distinct jyear from jamabandiYearMaster order by jyear desc").ToList();
                    if (jamabandiYearMasterslist.Any())
                    {
                        jamabandiYearMasterslist = jamabandiYearMasterDatabase.GetJamabandiYearMaster("select distinct jyear from jamabandiYearMaster order by jyear desc").ToList();
                        picker_jyear.ItemsSource = jamabandiYearMasterslist;
                        picker_jyear.ItemDisplayBinding = new Binding("jyear");
                        // Index 0 selects the first row of the descending list, so the highest
                        // jyear is preselected.
                        picker_jyear.SelectedIndex = 0;
                    }
                    else {
                        Loading_activity.IsVisible = false;
                        // An empty year table after a 200 response shows the not-available alert,
                        // and the picker is left unchanged.
                        await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("jamnotavail"), App.GetLabelByKey("close"));
                    }
                }
            }

            else
            {
                // Tells the user no connection is available; the year fetch is skipped.
                await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("nointernet"), App.GetLabelByKey("close"));
            }
        }
    }
}
