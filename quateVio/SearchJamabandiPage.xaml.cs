/*
 * Drives the chain of location and report choices on the search page. Choosing a tehsil loads its
 * villages, choosing a village fetches Jamabandi years, choosing a year resets the report and
 * option pickers, and choosing a report type switches the visible controls. For Shajra Nasab it
 * also fetches owner names. Most stages clear the selections that depend on them, so earlier codes
 * are not carried forward. Lists are read from local SQLite tables, after HitServices calls where
 * needed, and the chosen codes stay in shared fields used by the save and download handlers. Name
 * columns follow the saved language and are aliased to one property name.
 */
using quateVio.Helpers;
using quateVio.Models;
using quateVio.WebApi;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace quateVio
{
    public partial class SearchJamabandiPage : ContentPage
    {
        /// <summary>
        /// Tehsil chosen: clears the year table and the downstream selections and records the
        /// tehsil, then checks whether the village table needs refetching before it lists the
        /// villages.
        /// </summary>
        private async void SearchTehsilList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            jamabandiYearMasterDatabase.DeleteJamabandiYearMaster();
            picker_jyear.SelectedIndex = -1;
            jamabandiYearMasterslist = new List<JamabandiYearMaster>();
            picker_jyear.ItemsSource = jamabandiYearMasterslist;

            loadreporttype();
            loadoptiontype();

            khewatMasterslist = new List<KhewatMaster>();
            khatoniMasterslist = new List<KhatoniMaster>();
            khasraMasterslist = new List<KhasraMaster>();
            editor_kkkvalues.Text = "";
            

            TehsilMaster selectedTehsil = e.Item as TehsilMaster;
            editor_tehsil.Text = selectedTehsil.tehsilName;
            tehsilcode = selectedTehsil.tehsilcode;
            editor_Village.Text = "";
            popuptehsil.IsVisible = false;




            LastUpdatedDatabase lastUpdatedDatabase = new LastUpdatedDatabase();
            List<LastUpdated> lstcheckdate = new List<LastUpdated>();

            // The LastUpdated row for this district and tehsil decides the refetch: villages are
            // fetched when there is no row, when its date is not today, or when today's local
            // village list is empty.
            lstcheckdate = lastUpdatedDatabase.GetLastUpdated("Select * from LastUpdated where districtcode='" + districtcode + "' and tehsilcode ='" + tehsilcode + "'").ToList();

            if (lstcheckdate.Any())
            {
                var dval1 = lstcheckdate.FirstOrDefault();
                // DateTime.Parse uses the current culture and throws FormatException if the stored
                // text does not parse. Only the date part is compared, so any time earlier today
                // counts as today.
                DateTime gotval = DateTime.Parse(dval1.lastupdateddate);


                var currdate = DateTime.Now.Date;
                if (gotval.Date != currdate)
                {
                    await DisplayAlert("quateVio", "villages different date", "Close");

                    Loading_activity.IsVisible = true;
                    lbl_PleaseWait.Text = App.GetLabelByKey("plswaitvillage");

                    HitServices hitServices = new HitServices();
                    var resp = await hitServices.UpdateVillages(districtcode, tehsilcode);
                    Loading_activity.IsVisible = false;
                    // A 200 status needs no action here because the village list is read from the
                    // table further down; any other status shows an alert.
                    if (resp == 200)
                    {
                       
                    }
                    else
                    {
                        await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("Unabletofetchvillages"), App.GetLabelByKey("close"));
                    }
                }
                else
                {
                    villageMasterslist = villageMasterDatabase.GetVillageMaster("Select districtcode,tehsilcode,villagecode,villagename as villagename from villageMaster where districtcode ='" + districtcode + "'  and tehsilcode ='" + tehsilcode + "' order by villagename ASC").ToList();


                    if (!villageMasterslist.Any())
                    {
                        Loading_activity.IsVisible = true;
                        lbl_PleaseWait.Text = App.GetLabelByKey("plswaitvillage");
                        HitServices hitServices = new HitServices();
                        var resp = await hitServices.UpdateVillages(districtcode, tehsilcode);
                        Loading_activity.IsVisible = false;
                        if (resp == 200)
                        {
                            
                        }
                        else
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

                HitServices hitServices = new HitServices();
                var resp = await hitServices.UpdateVillages(districtcode, tehsilcode);
                Loading_activity.IsVisible = false;
                if (resp == 200)
                {
                 
                }
                else
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("Unabletofetchvillages"), App.GetLabelByKey("close"));
                }
            }
            // Villages are read in the saved language; the local name is aliased as villagename,
            // so the list binding is the same for either language.
            Loading_activity.IsVisible = false;
            if (App.Getsavedlanguage() == (int)Helpers.Constants.Languageselected.English)
            {
                villageMasterslist = villageMasterDatabase.GetVillageMaster("Select districtcode,tehsilcode,villagecode,villagename as villagename from villageMaster where districtcode ='" + districtcode + "'  and tehsilcode ='" + tehsilcode + "' order by villagename ASC").ToList();
            }
            else
            {
                villageMasterslist = villageMasterDatabase.GetVillageMaster("Select districtcode,tehsilcode,villagecode,villagenamelocal as villagename from villageMaster where districtcode ='" + districtcode + "'  and tehsilcode ='" + tehsilcode + "' order by villagenamelocal ASC").ToList();
            }
            // Focusing the village editor opens the village popup through editor_Village_Focused.
            editor_Village.Focus();
        }

        /// <summary>
        /// Filters the tehsils of the current district with a parameterised LIKE on the name column
        /// for the saved language; an empty box lists all of them sorted by that column.
        /// </summary>
        private void SearchBar_tehsil_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(SearchBar_tehsil.Text))
            {
                if (App.Getsavedlanguage() == ((int)Helpers.Constants.Languageselected.English))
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
                if (App.Getsavedlanguage() == ((int)Helpers.Constants.Languageselected.English))
                {
                    tehsilMasterslist = tehsilMasterDatabase.GetTehsilMaster("Select districtcode,tehsilcode,tehsilNameEng as tehsilName from TehsilMaster where districtcode ='" + districtcode + "' order by tehsilNameEng ASC").ToList();


                }
                else
                {
                    tehsilMasterslist = tehsilMasterDatabase.GetTehsilMaster("Select districtcode,tehsilcode,tehsilNameLocal as tehsilName from TehsilMaster where districtcode ='" + districtcode + "' order by tehsilNameLocal ASC").ToList();

                }
            }

            SearchTehsilList.ItemsSource = tehsilMasterslist;
        }

        /// <summary>
        /// The village editor acts as a button: focusing it opens the popup. If a village was
        /// already picked, the report, option and KKK selections are reset first because they
        /// depend on it. Unfocusing at the end lets the next tap raise Focused again.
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
          

                loadreporttype();
                loadoptiontype();

                khewatMasterslist = new List<KhewatMaster>();
                khatoniMasterslist = new List<KhatoniMaster>();
                khasraMasterslist = new List<KhasraMaster>();
                editor_kkkvalues.Text = "";
            

                popupvillage.IsVisible = true;
                SearchVillageList.ItemsSource = villageMasterslist;
            }
            editor_Village.Unfocus();
        }

        /// <summary>
        /// Same filtering as the tehsil search, limited to the current district and tehsil, with
        /// sorted full lists when the box is empty.
        /// </summary>
        private void SearchBar_Village_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(SearchBar_Village.Text))
            {
           
                if (App.Getsavedlanguage() == ((int)Helpers.Constants.Languageselected.English))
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
                if (App.Getsavedlanguage() == ((int)Helpers.Constants.Languageselected.English))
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
        /// Village chosen: records its name and code and, when online, fetches the Jamabandi years
        /// for the location.
        /// </summary>
        private async void SearchVillageList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            VillageMaster selectedVillage = e.Item as VillageMaster;
            editor_Village.Text = selectedVillage.villagename;
            popupvillage.IsVisible = false;
            villagecode = selectedVillage.villagecode;

            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {

                HitServices hitServices = new HitServices();

                Loading_activity.IsVisible = true;
                lbl_PleaseWait.Text = App.GetLabelByKey("plswait") + "\n" + App.GetLabelByKey("Fetchingyear");
                var resp = await hitServices.GetJamYear(districtcode, tehsilcode,villagecode);
                Loading_activity.IsVisible = false;

                if (resp == 200)
                {
                    // Years are read distinct in descending order, so index 0 is the highest
                    // jyear. Setting it raises picker_jyear_SelectedIndexChanged, which sets
                    // jamyear.
                    jamabandiYearMasterslist = jamabandiYearMasterDatabase.GetJamabandiYearMaster("select distinct jyear from jamabandiYearMaster order by jyear desc").ToList();
                    if (jamabandiYearMasterslist.Any())
                    {
                        picker_jyear.ItemsSource = jamabandiYearMasterslist;
                        picker_jyear.ItemDisplayBinding = new Binding("jyear");
                        picker_jyear.SelectedIndex = 0; //first will be selected
                        picker_jyear.Focus();
                    }
                    else
                    {
                        Loading_activity.IsVisible = false;
                        await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("jamnotavail"), App.GetLabelByKey("close"));
                    }
                }
                else
                {
                    // On a non-200 status the picker is emptied, while jamabandiYearMasterslist
                    // keeps its previous contents.
                    picker_jyear.ItemsSource = null;
                }
            }
            else
            {
                await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("nointernet"), App.GetLabelByKey("close"));
            }
        }

        private async void picker_jyear_Focused(object sender, FocusEventArgs e)
        {
            // Validation runs first and always, so its alert can appear even when a year is
            // already selected. Years are refetched only when validation passes and no year is
            // selected.
            if(await checkvalidationTehsilVillage(picker_jyear) && picker_jyear.SelectedIndex == -1) {
                HitServices hitServices = new HitServices();

                Loading_activity.IsVisible = true;
                lbl_PleaseWait.Text = App.GetLabelByKey("plswait") + "\n" + App.GetLabelByKey("Fetchingyear");
                var resp = await hitServices.GetJamYear(districtcode, tehsilcode, villagecode);
                Loading_activity.IsVisible = false;

                if (resp == 200)
                {
                    Loading_activity.IsVisible = false;
                    jamabandiYearMasterslist = jamabandiYearMasterDatabase.GetJamabandiYearMaster("select distinct jyear from jamabandiYearMaster order by jyear desc").ToList();
                    if (jamabandiYearMasterslist.Any())
                    {
                        picker_jyear.ItemsSource = jamabandiYearMasterslist;
                        picker_jyear.ItemDisplayBinding = new Binding("jyear");
                        picker_jyear.SelectedIndex = 0; //first will be selected
                        picker_jyear.Focus();
                    }
                    else
                    {
                        Loading_activity.IsVisible = false;
                        await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("jamnotavail"), App.GetLabelByKey("close"));
                    }
                }
            }
        }

        private void picker_jyear_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedIndex -1 occurs when the picker is reset, and jamyear then becomes an empty
            // string.
            if (picker_jyear.SelectedIndex == -1)
            {
                jamyear = "";
            }
            else
            {
                // Indexes jamabandiYearMasterslist by picker position, which holds only while that
                // list is the picker's ItemsSource. A new year resets the report and option
                // pickers and clears the KKK value.
                jamyear = jamabandiYearMasterslist.ElementAt(picker_jyear.SelectedIndex).jyear;
                loadreporttype();
                loadoptiontype();
                picker_reporttype.Focus();

                editor_kkkvalues.Text = "";
          

            }
        }



        /// <summary>
        /// Only shows validation alerts; the result is discarded, so it does not stop the picker.
        /// </summary>
        private async void picker_reporttype_Focused(object sender, FocusEventArgs e)
        {
            await checkvalidationTehsilVillage(picker_reporttype);
        }

        /// <summary>
        /// Switches the form between the two report types. Index 0 means Jamabandi; every other
        /// index means Shajra Nasab and fixes the search option to Name. btn_savecriteria_Clicked
        /// later branches on whether reporttypeselected contains Jamabandi.
        /// </summary>
        private async void picker_reporttype_SelectedIndexChanged(object sender, EventArgs e)
        {
            stack_savecriteria.IsVisible = false;

            var item = (Picker)sender;
            int selectedIndex = item.SelectedIndex;


            khewatMasterslist = new List<KhewatMaster>();
            khatoniMasterslist = new List<KhatoniMaster>();
            khasraMasterslist = new List<KhasraMaster>();
            editor_kkkvalues.Text = "";

            if (selectedIndex != -1)
            {
                if (picker_reporttype.SelectedIndex == 0)
                {
                     reporttypeselected = "Jamabandi";
                    searchedthroughreporttype = reporttypeselected;
                }
                else
                {
                     reporttypeselected = "Shajra Nasab";
                    searchedthroughreporttype = reporttypeselected;
                    searchedthroughoptiontype = "Name";
                }


                // Jamabandi shows the option picker and the KKK editor and hides the Shajra and
                // name-based controls and the save-criteria stack.
                if (reporttypeselected.Equals("Jamabandi"))
                {
                    loadoptiontype();
                    picker_optiontype.Focus();
                    lbl_optiontype.IsVisible = true;
                    picker_optiontype.IsVisible = true;
                    lbl_kkkvalue.IsVisible = true;
                    editor_kkkvalues.IsVisible = true;
                    lbl_shajraname.IsVisible = false;
                    editor_shajravalues.IsVisible = false;
                    stack_shajrabuttons.IsVisible = false;
                    stack_savecriteria.IsVisible = false;
                    editor_shajravalues.Unfocus();
                    lbl_namebasedshajraname.IsVisible = false;
                    editor_namebaseshajravalues.IsVisible = false;
                    stack_namebasedbuttons.IsVisible = false;
                    stack_dwnldbuttonsnamebased.IsVisible = false;
                    stack_savecriteria.IsVisible = false;
                    lbl_notanowner.IsVisible = false;
                    stack_dwnldbuttonsnamebased.IsVisible = false;
                }
                else
                {
                    // Shajra Nasab hides and clears the option and KKK controls and shows the
                    // owner-name editor. Its buttons stay hidden until an owner is tapped.
                    lbl_optiontype.IsVisible = false;
                    picker_optiontype.IsVisible = false;
                    picker_optiontype.SelectedIndex = -1;
                    lbl_kkkvalue.IsVisible = false;
                    editor_kkkvalues.IsVisible = false;
                    editor_kkkvalues.Text = "";
                    stack_dvbuttons.IsVisible = false;
                    lbl_shajraname.IsVisible = true; 
                    editor_shajravalues.IsVisible = true;
                    stack_shajrabuttons.IsVisible = false;
                    lbl_namebasedshajraname.IsVisible = false;
                    editor_namebaseshajravalues.IsVisible = false;
                    stack_namebasedbuttons.IsVisible = false;
                    stack_dwnldbuttonsnamebased.IsVisible = false;
                    stack_savecriteria.IsVisible = false;
                    lbl_notanowner.IsVisible = false;
                    stack_dwnldbuttonsnamebased.IsVisible = false;  

                    if(Connectivity.NetworkAccess == NetworkAccess.Internet)
                    {
                        Loading_activity.IsVisible = true;
                        lbl_PleaseWait.Text = App.GetLabelByKey("plswait") + "\n" + App.GetLabelByKey("fetchowner");

                        HitServices hitServices = new HitServices();
                        // Fetches owner names for the chosen location and year. On status 200 the
                        // OwnerName table is read and shown in the popup, or an alert reports no
                        // records. Other statuses show nothing.
                        var resp = await hitServices.GetShajraNames(districtcode, tehsilcode, villagecode, jamyear);
                        Loading_activity.IsVisible = false;

                        if (resp == 200)
                        {
                            ownerNamelist = ownerNameDatabase.GetOwnerName("select * from OwnerName").ToList();

                            if (!ownerNamelist.Any())
                            {
                                await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("norecfndvalues"), "Close");
                            }
                            else { 
                            popupshajra.IsVisible = true;
                            Searchshjaralistview.ItemsSource = ownerNamelist;
                            }

                        }

                    }
                    else
                    {
                        await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("nointernet"), App.GetLabelByKey("close"));

                    }
                }
            }
        }

        /// <summary>
        /// Runs both checks in turn without stopping at the first failure, so two alerts can appear
        /// one after the other.
        /// </summary>
        private async void picker_optiontype_Focused(object sender, FocusEventArgs e)
        {
            await checkvalidationTehsilVillage(picker_optiontype);
            await checkvalidationReportType(picker_optiontype);

        }
    }
}
