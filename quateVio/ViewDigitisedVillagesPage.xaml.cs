/*
 * Lets the user pick a district, a tehsil and a village, then fetches and shows digitisation
 * details for that village. Districts load into the picker once in the constructor; choosing one
 * loads its tehsils and moves focus to the tehsil editor, whose focus opens a searchable popup
 * list. Tapping a tehsil refreshes the local village table from the web service when needed, loads
 * its villages and moves focus on to the village editor and its popup. The search button validates
 * the three choices, calls the service with the stored codes and, on a 200 result, reads the
 * DigitisedVillagesDetails table and shows its first row. The handlers share the selected codes
 * and lists in fields, so the queries only work when choices are made in district, tehsil, village
 * order.
 */
using quateVio.Models;
using quateVio.WebApi;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace quateVio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViewDigitisedVillagesPage : ContentPage
    {

        /// <summary>
        /// Local table helpers used for every lookup on this page; the first three are created in
        /// the constructor.
        /// </summary>
        DistrictMasterDatabase districtMasterDatabase;
        TehsilMasterDatabase tehsilMasterDatabase;
        VillageMasterDatabase villageMasterDatabase;
        /// <summary>
        /// Read only after a search returns 200.
        /// </summary>
        DigitisedVillagesDetailsDatabase digitisedVillagesDetailsDatabase = new DigitisedVillagesDetailsDatabase();


        //tehsil popup
        List<DistrictMaster> districtMasterslist;
        /// <summary>
        /// Tehsils of the selected district. A district change replaces the list, and so does every
        /// keystroke in the tehsil search bar; the tehsil popup shows whatever it holds when the
        /// tehsil editor gains focus.
        /// </summary>
        List<TehsilMaster> tehsilMasterslist;

        //village popup
        List<VillageMaster> villageMasterslist;


        //selected values
        private string districtcode;
        /// <summary>
        /// Codes of the current choices, passed as query parameters and to the service. A district
        /// change doesn't clear tehsilcode or villagecode, but it does clear both editors, so
        /// checkvalidation rejects a search until new choices are tapped.
        /// </summary>
        private string tehsilcode;
        private string villagecode;

        /// <summary>
        /// Filled after a successful search; only its first element is displayed.
        /// </summary>
        List<DigitisedVillagesDetails> digitisedVillagesDetailsList;

        public ViewDigitisedVillagesPage()
        {
            InitializeComponent();
            districtMasterDatabase = new DistrictMasterDatabase();
            tehsilMasterDatabase = new TehsilMasterDatabase();
            villageMasterDatabase = new VillageMasterDatabase();
            // Every visible string comes from App.GetLabelByKey, so the page follows the saved
            // language.
            lbl_title.Text = App.GetLabelByKey("appname");
            lbl_subtitle.Text = App.GetLabelByKey("deptt");
            lbl_footer.Text = App.GetLabelByKey("footer");
            lbl_viewdigiti.Text = App.GetLabelByKey("viewdigistedvillage");
            // The asterisk marks the three choices checkvalidation requires.
            lbl_District.Text = App.GetLabelByKey("District") + " *";
            lbl_Tehsil.Text = App.GetLabelByKey("Tehsil") + " *";
            lbl_village.Text = App.GetLabelByKey("village") + " *";
            picker_district.Title = App.GetLabelByKey("selectdistrict");
            editor_tehsil.Placeholder = App.GetLabelByKey("selecttehsil");
            editor_Village.Placeholder = App.GetLabelByKey("selectvillage");

            //tehsil popup
            lbl_popuptehsil.Text = App.GetLabelByKey("taptehsil");
            SearchBar_tehsil.Placeholder = App.GetLabelByKey("entertehsil");
            popuptehsilCancel.Text = App.GetLabelByKey("cancel");

            //village popup
            lbl_popupvillage.Text = App.GetLabelByKey("tapvillage");
            SearchBar_Village.Placeholder = App.GetLabelByKey("entervillage");
            popupvillageCancel.Text = App.GetLabelByKey("cancel");

            btn_search.Text = App.GetLabelByKey("searckkkk");

            // Loaded once, sorted by English name. Its order matches the picker's indices, which
            // picker_district_SelectedIndexChanged relies on through ElementAt.
            districtMasterslist = districtMasterDatabase.GetDistrictMaster("Select * from districtMaster  order by districtNameEng ASC").ToList();
            picker_district.ItemsSource = districtMasterslist;
            // Only the displayed name property depends on the language; the sort order stays
            // English in both cases.
            if (App.Getsavedlanguage() == (int)Helpers.Constants.Languageselected.English)
            {
                this.picker_district.ItemDisplayBinding = new Binding("districtNameEng");
            }
            else
            {
                this.picker_district.ItemDisplayBinding = new Binding("districtNameLocal");
            }
            // Preselects the first district, so the picker starts with a value instead of -1.
            picker_district.SelectedIndex = 0;

            // Both popups stay hidden until their editors gain focus.
            popuptehsil.IsVisible = false;
            popupvillage.IsVisible = false;

            // Empty text is what checkvalidation reads as "not yet chosen".
            editor_tehsil.Text = "";
            editor_Village.Text = "";
        }
        /// <summary>
        /// Clears both editors, because a tehsil or village chosen earlier belongs to the old
        /// district. With no selection (-1) only districtcode is cleared, and tehsilMasterslist
        /// keeps its previous contents.
        /// </summary>
        private void picker_district_SelectedIndexChanged(object sender, EventArgs e)
        {
            editor_tehsil.Text = "";
            editor_Village.Text = "";
            if (picker_district.SelectedIndex == -1)
            {
                districtcode = "";
                return;
            }

            // The index maps straight into districtMasterslist because that list is the picker's
            // ItemsSource; for example, SelectedIndex 2 gives the third district of the sorted
            // query.
            districtcode = districtMasterslist.ElementAt(picker_district.SelectedIndex).districtcode;

            // The name column for the chosen language is aliased as tehsilName, so
            // TehsilMaster.tehsilName holds that language's name. The district code fills the ?
            // placeholder, and the list is sorted by the same column.
            if (App.Getsavedlanguage() == (int)Helpers.Constants.Languageselected.English)
            {
                tehsilMasterslist = tehsilMasterDatabase.GetTehsilMasterCustom("Select districtcode,tehsilcode,tehsilNameEng as tehsilName from TehsilMaster where districtcode = ? order by tehsilNameEng ASC", new string[] { districtcode }).ToList();
            }
            else
            {
                tehsilMasterslist = tehsilMasterDatabase.GetTehsilMasterCustom("Select districtcode,tehsilcode,tehsilNameLocal as tehsilName from TehsilMaster where districtcode = ? order by tehsilNameLocal ASC", new string[] { districtcode }).ToList();
            }

            // Lets the user move straight on to choosing a tehsil from the list just loaded.
            editor_tehsil.Focus();

        }

        /// <summary>
        /// The editor acts as a tap target: focus shows the popup with the current tehsil list.
        /// Unfocus then drops focus again, so a later tap can raise the Focused event once more.
        /// </summary>
        private void editor_tehsil_Focused(object sender, FocusEventArgs e)
        {
            popuptehsil.IsVisible = true;
            SearchTehsilList.ItemsSource = tehsilMasterslist;
            editor_tehsil.Unfocus();
        }

        /// <summary>
        /// Records the tapped tehsil and clears the village text, since any earlier village belongs
        /// to another tehsil. It then decides whether to fetch villages from the service. It
        /// fetches when there is no LastUpdated row for this district and tehsil, when that row's
        /// date isn't today, or when it is today but no local villages exist. Otherwise it uses the
        /// local table as is.
        /// </summary>
        private async void SearchTehsilList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            TehsilMaster selectedTehsil = e.Item as TehsilMaster;
            editor_tehsil.Text = selectedTehsil.tehsilName;
            tehsilcode = selectedTehsil.tehsilcode;
            editor_Village.Text = "";
            popuptehsil.IsVisible = false;

            LastUpdatedDatabase lastUpdatedDatabase = new LastUpdatedDatabase();
            List<LastUpdated> lastupdatedlist = new List<LastUpdated>();
            // Finds the refresh record for this district and tehsil pair.
            lastupdatedlist = lastUpdatedDatabase.GetLastUpdated("Select * from LastUpdated where districtcode='" + districtcode + "' and tehsilcode ='" + tehsilcode + "'").ToList();
            if (lastupdatedlist.Any())
            {
                // Only the first matching row counts, and its stored text has to parse as a date.
                DateTime databasedate = DateTime.Parse(lastupdatedlist.FirstOrDefault().lastupdateddate);
                DateTime currentdate = DateTime.Now.Date;
                // Only the date parts are compared: a record stored yesterday at 23:50 differs
                // from today and triggers a fetch, while one stored this morning matches and skips
                // it.
                if (databasedate.Date != currentdate)
                {
                    Loading_activity.IsVisible = true;
                    lbl_PleaseWait.Text = App.GetLabelByKey("plswaitvillage");
                    HitServices myservices = new HitServices();
                    int rtn = await myservices.UpdateVillages(districtcode, tehsilcode);
                    Loading_activity.IsVisible = false;
                    // Any result other than 200 only shows an alert; the method carries on and
                    // loads whatever villages the local table holds.
                    if (rtn != 200)
                    {
                        await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("Unabletofetchvillages"), App.GetLabelByKey("close"));
                    }

                }
                else
                {
                    // Here the query only checks whether local villages exist; the list is rebuilt
                    // below in the chosen language.
                    villageMasterslist = villageMasterDatabase.GetVillageMasterCustom("Select districtcode,tehsilcode,villagecode,villagename as villagename from villageMaster where districtcode = ?  and tehsilcode = ? order by villagename ASC", new string[] { districtcode, tehsilcode }).ToList();
                    if (!villageMasterslist.Any())
                    {
                        Loading_activity.IsVisible = true;
                        lbl_PleaseWait.Text = App.GetLabelByKey("plswaitvillage");
                        HitServices myservices = new HitServices();
                        int rtn = await myservices.UpdateVillages(districtcode, tehsilcode);
                        Loading_activity.IsVisible = false;
                        if (rtn != 200)
                        {
                            await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("Unabletofetchvillages"), App.GetLabelByKey("close"));
                        }
                    }
                }

            }
            else
            {
                Loading_activity.IsVisible = true;
                lbl_PleaseWait.Text = App.GetLabelByKey("plswaitvillage");
                HitServices myservices = new HitServices();
                int rtn = await myservices.UpdateVillages(districtcode, tehsilcode);
                Loading_activity.IsVisible = false;
                if (rtn != 200)
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("Unabletofetchvillages"), App.GetLabelByKey("close"));
                }
            }

            // Hides the indicator on every path, including those that never showed it.
            Loading_activity.IsVisible = false;
            // The village name column for the chosen language is aliased as villagename, so
            // VillageMaster.villagename holds that language's name.
            if (App.Getsavedlanguage() == (int)Helpers.Constants.Languageselected.English)
            {
                villageMasterslist = villageMasterDatabase.GetVillageMasterCustom("Select districtcode,tehsilcode,villagecode,villagename as villagename from villageMaster where districtcode = ?  and tehsilcode = ? order by villagename ASC", new string[] { districtcode, tehsilcode }).ToList();
            }
            else
            {
                villageMasterslist = villageMasterDatabase.GetVillageMasterCustom("Select districtcode,tehsilcode,villagecode,villagenamelocal as villagename from villageMaster where districtcode = ?  and tehsilcode = ? order by villagenamelocal ASC", new string[] { districtcode, tehsilcode }).ToList();
            }

            // Moves focus on to the village editor once its list is ready.
            editor_Village.Focus();


        }

        /// <summary>
        /// Rebuilds the tehsil list on each text change. Non-empty text filters the selected
        /// district's tehsils with LIKE '%text%' on the language's name column, so typing "pur"
        /// keeps every tehsil whose name contains "pur"; those results carry no ORDER BY. Clearing
        /// the text restores the full sorted list.
        /// </summary>
        private void SearchBar_tehsil_TextChanged(object sender, TextChangedEventArgs e)
        {

            if (!string.IsNullOrEmpty(SearchBar_tehsil.Text))
            {
                if (App.Getsavedlanguage() == (int)Helpers.Constants.Languageselected.English)
                {
                    tehsilMasterslist = tehsilMasterDatabase.GetTehsilMasterCustom("Select districtcode,tehsilcode,tehsilNameEng as tehsilName from TehsilMaster where districtcode = ? and  tehsilNameEng like ?", new string[] { districtcode, "%" + SearchBar_tehsil.Text + "%" }).ToList();
                }
                else
                {
                    tehsilMasterslist = tehsilMasterDatabase.GetTehsilMasterCustom("Select districtcode,tehsilcode,tehsilNameLocal as tehsilName from TehsilMaster where districtcode = ? and  tehsilNameLocal like ?", new string[] { districtcode, "%" + SearchBar_tehsil.Text + "%" }).ToList();
                }
            }
            else
            {
                if (App.Getsavedlanguage() == (int)Helpers.Constants.Languageselected.English)
                {
                    tehsilMasterslist = tehsilMasterDatabase.GetTehsilMasterCustom("Select districtcode,tehsilcode,tehsilNameEng as tehsilName from TehsilMaster where districtcode = ? order by tehsilNameEng ASC", new string[] { districtcode }).ToList();
                }
                else
                {
                    tehsilMasterslist = tehsilMasterDatabase.GetTehsilMasterCustom("Select districtcode,tehsilcode,tehsilNameLocal as tehsilName from TehsilMaster where districtcode = ? order by tehsilNameLocal ASC", new string[] { districtcode }).ToList();
                }
            }

            // The filtered list also stays in the field, so reopening the popup shows it until the
            // search text changes or another district is picked.
            SearchTehsilList.ItemsSource = tehsilMasterslist;
        }

        /// <summary>
        /// Opens the village popup with the list loaded for the tapped tehsil; before any tehsil
        /// tap, villageMasterslist may still be null.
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
        /// Same filtering as the tehsil search, restricted to both the selected district and the
        /// selected tehsil codes.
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
                    villageMasterslist = villageMasterDatabase.GetVillageMasterCustom("Select districtcode,tehsilcode,villagecode,villagename as villagename from villageMaster where districtcode = ?  and tehsilcode = ? order by villagename ASC", new string[] { districtcode, tehsilcode }).ToList();
                }
                else
                {
                    villageMasterslist = villageMasterDatabase.GetVillageMasterCustom("Select districtcode,tehsilcode,villagecode,villagenamelocal as villagename from villageMaster where districtcode = ?  and tehsilcode = ?  order by villagenamelocal ASC", new string[] { districtcode, tehsilcode }).ToList();
                }
            }

            SearchVillageList.ItemsSource = villageMasterslist;
        }
        /// <summary>
        /// Replaces the app's main page with a new navigation stack rooted at MainPage, so this
        /// page is discarded rather than popped.
        /// </summary>
        private void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            App.Current.MainPage = new NavigationPage(new MainPage()) { BarBackgroundColor = Color.FromHex("#598cc3"), BarTextColor = Color.WhiteSmoke };

        }

        /// <summary>
        /// Stores the village name for display and its code for the search; unlike a tehsil tap,
        /// nothing else is fetched.
        /// </summary>
        private void SearchVillageList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            VillageMaster selectedVillage = e.Item as VillageMaster;
            editor_Village.Text = selectedVillage.villagename;
            popupvillage.IsVisible = false;
            villagecode = selectedVillage.villagecode;
        }

        /// <summary>
        /// Cancel only hides the popup; the earlier choice and its code are kept.
        /// </summary>
        private void popupvillageCancel_Clicked(object sender, EventArgs e)
        {
            popupvillage.IsVisible = false;
        }

        /// <summary>
        /// Hides the popup and keeps the earlier tehsil choice.
        /// </summary>
        private void popuptehsilCancel_Clicked(object sender, EventArgs e)
        {
            popuptehsil.IsVisible = false;
        }

        /// <summary>
        /// Hides any earlier result first, so a failed or rejected search leaves nothing stale on
        /// screen. The handler then checks the choices and requires internet access before calling
        /// the service. A 200 result fills the four labels from the first stored row; any other
        /// result just hides the indicator, with no message.
        /// </summary>
        private async void btn_search_Clicked(object sender, EventArgs e)
        {
            grid_labels.IsVisible = false;
            if (!await checkvalidation())
            {
                return;
            }
            if (Xamarin.Essentials.Connectivity.NetworkAccess == Xamarin.Essentials.NetworkAccess.Internet)
            {
                Loading_activity.IsVisible = true;
                lbl_PleaseWait.Text = App.GetLabelByKey("plswait") + "\n";
                HitServices myservices = new HitServices();
                // villagecode comes only from SearchVillageList_ItemTapped.
                int rtn = await myservices.ShowDIgitisedVilaagesresult(districtcode, tehsilcode, villagecode);
                Loading_activity.IsVisible = false;
                if (rtn == 200)
                {
                    // Every row is read but only the first is shown, so ElementAt(0) needs at
                    // least one row in the table.
                    digitisedVillagesDetailsList = digitisedVillagesDetailsDatabase.GetDigitisedVillagesDetails("Select * from DigitisedVillagesDetails").ToList();
                    grid_labels.IsVisible = true;
                    lbl_jamshj.Text = App.GetLabelByKey("availablejamabandi");
                    lbl_jamshjvalue.Text = digitisedVillagesDetailsList.ElementAt(0).jamshj;
                    lbl_MapLatest.Text = App.GetLabelByKey("maplatest");
                    lbl_MapLatestvalue.Text = digitisedVillagesDetailsList.ElementAt(0).MapLatest;
                    lbl_MapSettlement.Text = App.GetLabelByKey("mapsettlement");
                    lbl_MapSettlementvalue.Text = digitisedVillagesDetailsList.ElementAt(0).MapSettlement;
                    lbl_MapConsolidation.Text = App.GetLabelByKey("mapconsolidation");
                    lbl_MapConsolidationvalue.Text = digitisedVillagesDetailsList.ElementAt(0).MapConsolidation;
                }
            }
            else
            {
                await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("nointernet"), App.GetLabelByKey("close"));
            }
        }

        /// <summary>
        /// Checks district, then tehsil, then village, stopping at the first missing choice and
        /// showing its prompt. Tehsil and village are judged by editor text, not by the stored
        /// codes. Any exception is shown as an alert and counts as failed validation.
        /// </summary>
        async Task<bool> checkvalidation()
        {
            try
            {
                if (picker_district.SelectedIndex == -1)
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("selectdistrict"), App.GetLabelByKey("close"));
                    return false;
                }

                if (string.IsNullOrEmpty(editor_tehsil.Text))
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("selecttehsil"), App.GetLabelByKey("close"));
                    return false;
                }
                if (editor_tehsil.Text.Length < 0)
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("selecttehsil"), App.GetLabelByKey("close"));
                    return false;
                }
                if (string.IsNullOrEmpty(editor_Village.Text))

                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("selectvillage"), App.GetLabelByKey("close"));
                    return false;

                }
                if (editor_Village.Text.Length < 0)
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("selectvillage"), App.GetLabelByKey("close"));
                    return false;
                }

            }
            catch (Exception ex)
            {
                await DisplayAlert(App.GetLabelByKey("appname"), ex.Message, App.GetLabelByKey("close"));
                return false;
            }
            return true;

        }
    }
}
