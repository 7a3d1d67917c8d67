/*
 * Runs the number-based jamabandi search on this page. Choosing an option type fetches that type's
 * values from the web service and reads them into local lists. Focusing the value editor opens a
 * searchable popup over the list, and a tap there stores the chosen codes and reveals the action
 * buttons. The view, PDF and map buttons then send those codes to the service, check the local
 * saveJamabandi table for an earlier save, open the viewer pages and record the selection. All
 * handlers share page fields (optiontypeselected, the three codes, the location and year fields,
 * clickedfrom), so a type must be chosen and a value tapped before the buttons can be used.
 */
using System;
using System.Linq;
using quateVio.WebApi;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using quateVio.Models;
using Xamarin.Essentials;

namespace quateVio
{
    public partial class SearchJamabandiPage : ContentPage
    {
        /// <summary>
        /// Maps picker index 0–3 to Khewat, Khatauni, Khasra or Name, clears any earlier value,
        /// and, when online, fetches the values for that type. An index above 3 leaves
        /// optiontypeselected at its previous value, so the branches below then act on the old
        /// type.
        /// </summary>
        async void picker_optiontype_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The action buttons are hidden on every type change and come back only in
            // SearchkkkList_ItemTapped, so a new value must be tapped before codes from the
            // previous type can be sent.
            stack_savecriteria.IsVisible = false;
            stack_dvbuttons.IsVisible = false;
            stack_mapbutton.IsVisible = false;
            // SelectedIndex is -1 when the picker has no selection; nothing is changed or loaded
            // then apart from hiding the buttons above.
            if (((Picker)sender).SelectedIndex != -1)
            {

                if (picker_optiontype.SelectedIndex == 0)
                {
                    // optiontypeselected is the string every later handler compares against, and
                    // it is sent to the service as the search type; the exact spelling ("Khewat",
                    // "Khatauni", "Khasra", "Name") must match those comparisons.
                    optiontypeselected = "Khewat";
                    lbl_kkkvalue.Text = App.GetLabelByKey("khewat");
                    searchedthroughoptiontype = "Khewat";
                }
                else if (picker_optiontype.SelectedIndex == 1)
                {
                    optiontypeselected = "Khatauni";
                    lbl_kkkvalue.Text = App.GetLabelByKey("khatauni");
                    searchedthroughoptiontype = "Khatauni";
                }

                else if (picker_optiontype.SelectedIndex == 2)
                {
                    optiontypeselected = "Khasra";
                    lbl_kkkvalue.Text = App.GetLabelByKey("khasra");
                    searchedthroughoptiontype = "Khasra";
                }
                else if (picker_optiontype.SelectedIndex == 3)
                {
                    optiontypeselected = "Name";
                    lbl_kkkvalue.Text = App.GetLabelByKey("ChooseName");
                    searchedthroughoptiontype = "Name";
                }

                //clear out the values if exist in text box for kkkvalues
                SearchkkkList.ItemsSource = null;
                // Emptying the editor matters because its text is later sent as the KKKF value and
                // used in the saveJamabandi lookup; a KName left from another type would produce a
                // mismatched request.
                editor_kkkvalues.Text = "";
                HitServices service = new HitServices();
                // Offline, only an alert is shown; the local lists keep whatever was loaded on an
                // earlier selection.
                if (Xamarin.Essentials.Connectivity.NetworkAccess == Xamarin.Essentials.NetworkAccess.Internet)
                {
                    //get the values of KhewatMaster from webservice and load them into the local list on Success
                    if (optiontypeselected.Equals("Khewat"))
                    {
                        Loading_activity.IsVisible = true;
                        lbl_PleaseWait.Text = App.GetLabelByKey("plswait") + "\n" + App.GetLabelByKey("FetchingKhewat");
                        // The service returns a status code. Only on 200 is the list rebuilt from
                        // the local KhewatMaster table; on any other code the previous
                        // khewatMasterslist is kept and no message is shown.
                        var result = await service.GetKhewat(districtcode, tehsilcode, villagecode, jamyear);
                        Loading_activity.IsVisible = false;
                        if (result == 200)
                        {
                            // Ordering by cast(Kname as int) sorts numerically, so names "2",
                            // "10", "9" come out as 2, 9, 10 rather than the text order 10, 2, 9.
                            khewatMasterslist = khewatMasterDatabase.GetKhewatMaster("select KValue,KName from KhewatMaster order by cast(Kname as int) Asc").ToList();
                        }
                        // Number-based types show the value label and editor and hide and clear
                        // the name-based controls, so a leftover owner name is not shown next to a
                        // number selection.
                        lbl_kkkvalue.IsVisible = true;
                        editor_kkkvalues.IsVisible = true;
                        lbl_namebasedshajraname.IsVisible = false;
                        editor_namebaseshajravalues.IsVisible = false;
                        editor_namebaseshajravalues.Text = "";
                        stack_namebasedbuttons.IsVisible = false;
                        stack_dwnldbuttonsnamebased.IsVisible = false;
                    }
                    //get the values of KhatoniMaster from webservice and load them into the local list on Success
                    else if (optiontypeselected.Equals("Khatauni"))
                    {
                        Loading_activity.IsVisible = true;
                        lbl_PleaseWait.Text = App.GetLabelByKey("plswait") + "\n" + App.GetLabelByKey("Fetchingkhatauni");
                        var result = await service.GetKhatoni(districtcode, tehsilcode, villagecode, jamyear);
                        Loading_activity.IsVisible = false;
                        if (result == 200)
                        {
                            // Same pattern as Khewat: the khatoniMaster table is reread with
                            // numeric ordering only when the fetch returned 200.
                            khatoniMasterslist = khatoniMasterDatabase.GetKhatoniMaster("select KValue,KName from khatoniMaster order by cast(Kname as int) Asc").ToList();
                        }
                        lbl_kkkvalue.IsVisible = true;
                        editor_kkkvalues.IsVisible = true;
                        lbl_namebasedshajraname.IsVisible = false;
                        editor_namebaseshajravalues.IsVisible = false;
                        editor_namebaseshajravalues.Text = "";
                        stack_namebasedbuttons.IsVisible = false;
                        stack_dwnldbuttonsnamebased.IsVisible = false;
                    }
                    //get the values of KhasraMaster from webservice and load them into the local list on Success
                    else if (optiontypeselected.Equals("Khasra"))
                    {
                        Loading_activity.IsVisible = true;
                        lbl_PleaseWait.Text = App.GetLabelByKey("plswait") + "\n" + App.GetLabelByKey("Fetchingkhasra");
                        var result = await service.GetKhasra(districtcode, tehsilcode, villagecode, jamyear);
                        Loading_activity.IsVisible = false;
                        if (result == 200)
                        {
                            // Same pattern for KhasraMaster; this list also feeds the map path,
                            // since the map button is shown only for Khasra selections.
                            khasraMasterslist = khasraMasterDatabase.GetKhasraMaster("select KValue ,KName from KhasraMaster order by cast(Kname as int) Asc").ToList();
                        }
                        lbl_kkkvalue.IsVisible = true;
                        editor_kkkvalues.IsVisible = true;
                        lbl_namebasedshajraname.IsVisible = false;
                        editor_namebaseshajravalues.IsVisible = false;
                        editor_namebaseshajravalues.Text = "";
                        stack_namebasedbuttons.IsVisible = false;
                        stack_dwnldbuttonsnamebased.IsVisible = false;
                    }
                    //get the values of OwnerName from webservice and show them in the name based list on Success
                    else if (optiontypeselected.Equals("Name"))
                    {
                        // The Name type hides every number-based and shajra control before
                        // fetching, and on success shows the name popup in place of the value
                        // popup.
                        lbl_kkkvalue.IsVisible = false;
                        editor_kkkvalues.IsVisible = false;
                        stack_dvbuttons.IsVisible = false;
                        lbl_shajraname.IsVisible = false;
                        editor_shajravalues.IsVisible = false;
                        stack_shajrabuttons.IsVisible = false;
                        stack_dwnldbuttonsnamebased.IsVisible = false;
                        Loading_activity.IsVisible = true;
                        lbl_PleaseWait.Text = App.GetLabelByKey("plswait") + "\n" + App.GetLabelByKey("fetchowner");
                        var result = await service.GetShajraNames(districtcode, tehsilcode, villagecode, jamyear);
                        Loading_activity.IsVisible = false;
                        if (result == 200)
                        {
                            // On 200 all OwnerName rows are read; an empty result only raises the
                            // norecfndvalues alert and leaves the name popup hidden.
                            ownerNamelist = ownerNameDatabase.GetOwnerName("select * from OwnerName").ToList();
                            if (!ownerNamelist.Any())
                            {
                                await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("norecfndvalues"), App.GetLabelByKey("close"));
                            }
                            else
                            {
                                popupkkkvalues.IsVisible = false;
                                popupnamebaseshajra.IsVisible = true;
                                Searchnamebaseshjaralistview.ItemsSource = ownerNamelist;
                                lbl_namebasedshajraname.IsVisible = true;
                                editor_namebaseshajravalues.IsVisible = true;
                            }
                        }
                    }
                    // Focusing the editor raises editor_kkkvalues_Focused, which validates the
                    // selection and opens the value popup, so the list appears right after it has
                    // loaded.
                    editor_kkkvalues.Focus();
                }
                else
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("nointernet"), App.GetLabelByKey("close"));
                }
            }
        }

        /// <summary>
        /// Opens the value popup only when both validation checks return true, binding the list,
        /// prompt and search placeholder for the current type.
        /// </summary>
        async void editor_kkkvalues_Focused(object sender, FocusEventArgs e)
        {
            if (await checkvalidationTehsilVillage(picker_optiontype))
            {
                if (await checkvalidationReportType(picker_optiontype))
                {
                    // Unfocusing first keeps the keyboard from opening on the editor, so the value
                    // can only be set by tapping an item in the popup.
                    editor_kkkvalues.Unfocus();
                    popupkkkvalues.IsVisible = true;
                    if (optiontypeselected.Equals("Khewat"))
                    {
                        // The popup binds to the list loaded in
                        // picker_optiontype_SelectedIndexChanged; if that fetch did not return
                        // 200, the list shown is whatever was loaded before.
                        SearchkkkList.ItemsSource = khewatMasterslist;
                        lbl_taptoselect.Text = App.GetLabelByKey("tapkhewat");
                        SearchBar_kkkvalues.Placeholder = App.GetLabelByKey("searchkhewat");
                    }
                    else if (optiontypeselected.Equals("Khatauni"))
                    {
                        SearchkkkList.ItemsSource = khatoniMasterslist;
                        lbl_taptoselect.Text = App.GetLabelByKey("tapkhatauni");
                        SearchBar_kkkvalues.Placeholder = App.GetLabelByKey("searchkhatauni");
                    }
                    else if (optiontypeselected.Equals("Khasra"))
                    {
                        SearchkkkList.ItemsSource = khasraMasterslist;
                        lbl_taptoselect.Text = App.GetLabelByKey("tapkhasra");
                        SearchBar_kkkvalues.Placeholder = App.GetLabelByKey("searchKhasra");
                    }
                }
            }
        }
        /// <summary>
        /// Copies the tapped item's KName into the editor and its KValue into the code field for
        /// the current type. It then closes the popup and shows the view and save-criteria
        /// controls, plus the map button for Khasra only.
        /// </summary>
        void SearchkkkList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (optiontypeselected.Equals("Khewat"))
            {
                var selectedKKKValue = e.Item as KhewatMaster;
                editor_kkkvalues.Text = selectedKKKValue.KName;
                khewatcode = selectedKKKValue.KValue;
                // Every tap sets all three codes, so a code kept from an earlier selection of
                // another type is overwritten with "9999". For example, tapping a khewat with
                // KValue "12" leaves khewatcode "12", khatonicode "9999" and khasracode "9999".
                khatonicode = "9999";
                khasracode = "9999";
            }
            else if (optiontypeselected.Equals("Khatauni"))
            {
                var selectedKKKValue = e.Item as KhatoniMaster;
                editor_kkkvalues.Text = selectedKKKValue.KName;
                khewatcode = "9999";
                khatonicode = selectedKKKValue.KValue;
                khasracode = "9999";
            }
            else if (optiontypeselected.Equals("Khasra"))
            {
                var selectedKKKValue = e.Item as KhasraMaster;
                editor_kkkvalues.Text = selectedKKKValue.KName;
                khewatcode = "9999";
                khatonicode = "9999";
                khasracode = selectedKKKValue.KValue;
                // A map viewed before belongs to another khasra.
                Preferences.Set("mapexistsornot", "False");
            }
            stack_dwnldbuttonsnamebased.IsVisible = false;
            popupkkkvalues.IsVisible = false;
            // These buttons were hidden on the type change; showing them only here ties each
            // request to a value picked for the current type.
            stack_dvbuttons.IsVisible = true;
            stack_savecriteria.IsVisible = true;
            if (optiontypeselected.Equals("Khasra"))
            {
                stack_mapbutton.IsVisible = true;

            }
            else
            {
                stack_mapbutton.IsVisible = false;

            }
        }
        /// <summary>
        /// Non-empty search text filters the current type's table with a parameterised LIKE on
        /// KValue; for example, "12" becomes "%12%" and matches "112" and "120". These filtered
        /// queries have no ORDER BY, unlike the full lists.
        /// </summary>
        void SearchBar_kkkvalues_TextChanged(System.Object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(SearchBar_kkkvalues.Text))
            {

                if (optiontypeselected.Equals("Khewat"))
                {
                    SearchkkkList.ItemsSource = khewatMasterDatabase.GetKhewatMasterCustom("select KValue,KName from KhewatMaster where KValue like ?", new string[] { "%" + SearchBar_kkkvalues.Text + "%" });
                }
                else if (optiontypeselected.Equals("Khatauni"))
                {
                    SearchkkkList.ItemsSource = khatoniMasterDatabase.GetKhatoniMasterCustom("select KValue,KName from khatoniMaster where KValue like ?", new string[] { "%" + SearchBar_kkkvalues.Text + "%" });
                }

                else if (optiontypeselected.Equals("Khasra"))
                {
                    SearchkkkList.ItemsSource = khasraMasterDatabase.GetKhasraMasterCustom("select KValue,KName from KhasraMaster where KValue like ?", new string[] { "%" + SearchBar_kkkvalues.Text + "%" });
                }
            }
            else
            {
                // Empty text reloads all three lists with numeric ordering, not just the current
                // one, and then binds the list that matches optiontypeselected.
                khewatMasterslist = khewatMasterDatabase.GetKhewatMaster("select KValue,KName from KhewatMaster order by cast(Kname as int) Asc").ToList();
                khatoniMasterslist = khatoniMasterDatabase.GetKhatoniMaster("select KValue,KName from khatoniMaster order by cast(Kname as int) Asc").ToList();
                khasraMasterslist = khasraMasterDatabase.GetKhasraMaster("select KValue,KName from KhasraMaster order by cast(Kname as int) Asc").ToList();
                if (optiontypeselected.Equals("Khewat"))
                {
                    SearchkkkList.ItemsSource = khewatMasterslist;
                }
                else if (optiontypeselected.Equals("Khatauni"))
                {
                    SearchkkkList.ItemsSource = khatoniMasterslist;
                }

                else if (optiontypeselected.Equals("Khasra"))
                {
                    SearchkkkList.ItemsSource = khasraMasterslist;
                }
            }
        }
        /// <summary>
        /// Closing a popup only hides it; the current selection, codes and editor text are left
        /// unchanged.
        /// </summary>
        void popupkkkvaluesCancel_Clicked(object sender, EventArgs e)
        {
            popupkkkvalues.IsVisible = false;
        }

        void popupvillageCancel_Clicked(object sender, EventArgs e)
        {
            popupvillage.IsVisible = false;
        }

        void popuptehsilCancel_Clicked(object sender, EventArgs e)
        {
            popuptehsil.IsVisible = false;
        }
        /// <summary>
        /// The PDF path calls GetViewJamabandi and then GetJamabandiPDFurl, one after the other.
        /// The selection is saved only when the first returned 200 and the second returned a
        /// non-null value; otherwise the noservice alert is shown.
        /// </summary>
        async void btn_downloadpdf_Clicked(object sender, EventArgs e)
        {
            if (Xamarin.Essentials.Connectivity.NetworkAccess == Xamarin.Essentials.NetworkAccess.Internet)
            {
                // clickedfrom records which button started the request ("P" here, "V" for view,
                // "Map" for the map) and is a page field read outside these handlers.
                clickedfrom = "P";
                HitServices service = new HitServices();
                Loading_activity.IsVisible = true;
                lbl_PleaseWait.Text = App.GetLabelByKey("plswait") + "\n" + App.GetLabelByKey("Fetchingpdf");
                var result = await service.GetViewJamabandi(districtcode, tehsilcode, villagecode, jamyear, optiontypeselected, khewatcode, khatonicode, khasracode, editor_kkkvalues.Text);
                Loading_activity.IsVisible = false;

                //get the pdf url from the webservice with district code, tehsil code, village code and jamyear
                Loading_activity.IsVisible = true;
                lbl_PleaseWait.Text = App.GetLabelByKey("plswait") + "\n" + App.GetLabelByKey("Fetchingpdf");
                var result2 = await service.GetJamabandiPDFurl(districtcode, tehsilcode, villagecode, jamyear, optiontypeselected, khewatcode, khatonicode, khasracode);
                Loading_activity.IsVisible = false;
                if (result == 200 && result2 != null)
                {
                    saveselectiononlyforpdf();
                }
                else
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("noservice"), App.GetLabelByKey("close"));
                }
            }
            else
            {
                await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("nointernet"), App.GetLabelByKey("close"));
            }

        }

        /***this function is called when the user Hits on view jamabandi button**/
        async void btn_viewjamabandi_Clicked(object sender, EventArgs e)
        {
            // Looks up a saved jamabandi matching the six current values. If one exists, the user
            // can view it offline or download it again; if not, it is fetched. After a successful
            // fetch the viewer page is pushed and the selection is saved.
            clickedfrom = "V";
            HitServices service = new HitServices();
            // The network state is read once, before any prompt, and every branch below uses that
            // value, even after the user has spent time on the action sheet.
            var n = Connectivity.NetworkAccess;
            // Each value goes through SqlText and is wrapped in single quotes to build the WHERE
            // clause; KKKF is matched against the editor's displayed KName, not the stored code.
            string conditions = " DistrictCode = " + "'" + SqlText(districtcode) + "'" + " and TehsilCode = " + "'" + SqlText(tehsilcode) + "'" + " and VillageCode = " + "'" + SqlText(villagecode) + "'" + " and Jyear = " + "'" + SqlText(jamyear) + "'" + " and KKKF = " + "'" + SqlText(editor_kkkvalues.Text) + "'" + " and JamabandiType = " + "'" + SqlText(optiontypeselected) + "'";
            saveJamabandilist = saveJamabandiDatabase.GetSaveJamabandi("Select * from saveJamabandi where " + conditions).ToList();
            if (saveJamabandilist.Any())
            {
                // DisplayActionSheet returns null when it is dismissed, and "?? \"\"" keeps the
                // Contains checks below from getting null. Choosing Cancel matches neither branch,
                // so nothing happens.
                var action = await DisplayActionSheet(App.GetLabelByKey("jamsaved") + "\n" + App.GetLabelByKey("doyou"), App.GetLabelByKey("cancel"), null, App.GetLabelByKey("viewsaved"), App.GetLabelByKey("downloadagain")) ?? "";

                if (action.Contains(App.GetLabelByKey("viewsaved")))
                {
                    // Viewing the saved copy needs no service call, so this branch works offline.
                    await Navigation.PushAsync(new ViewJamabandiPage(districtcode, tehsilcode, villagecode, jamyear, editor_kkkvalues.Text, optiontypeselected));
                }
                else if (action.Contains(App.GetLabelByKey("downloadagain")))
                {
                    if (n == Xamarin.Essentials.NetworkAccess.Internet)
                    {

                        Loading_activity.IsVisible = true;
                        lbl_PleaseWait.Text = App.GetLabelByKey("plswait") + "\n" + App.GetLabelByKey("Fetchingjam");
                        var result = await service.GetViewJamabandi(districtcode, tehsilcode, villagecode, jamyear, optiontypeselected, khewatcode, khatonicode, khasracode, editor_kkkvalues.Text);

                        Loading_activity.IsVisible = false;
                        if (result == 200)
                        {
                            // The viewer page is pushed before saveselection runs, so the
                            // selection is recorded only after a 200 response and the navigation
                            // call.
                            await Navigation.PushAsync(new ViewJamabandiPage(districtcode, tehsilcode, villagecode, jamyear, editor_kkkvalues.Text, optiontypeselected));
                            saveselection();

                        }
                        else
                        {
                            await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("noservice"), App.GetLabelByKey("close"));
                        }

                    }
                    else
                    {
                        await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("nointernet"), App.GetLabelByKey("close"));

                    }
                }
            }
            else
            {
                // No saved row exists, so a download is the only option and it needs internet.
                if (n == Xamarin.Essentials.NetworkAccess.Internet)
                {

                    Loading_activity.IsVisible = true;
                    lbl_PleaseWait.Text = App.GetLabelByKey("plswait") + "\n" + App.GetLabelByKey("Fetchingjam");
                    var result = await service.GetViewJamabandi(districtcode, tehsilcode, villagecode, jamyear, optiontypeselected, khewatcode, khatonicode, khasracode, editor_kkkvalues.Text);

                    Loading_activity.IsVisible = false;
                    if (result == 200)
                    {
                        await Navigation.PushAsync(new ViewJamabandiPage(districtcode, tehsilcode, villagecode, jamyear, editor_kkkvalues.Text, optiontypeselected));
                        saveselection();
                    }
                    else
                    {
                        await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("noservice"), App.GetLabelByKey("close"));
                    }
                }
                else
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("nointernet"), App.GetLabelByKey("close"));

                }
            }
        }
        /*********this function is called when the user hits view map button***********/
        async void btn_viewmap_Clicked(object sender, EventArgs e)
        {
            // The first saved row's Mapexists value chooses the path. A value containing "Y"
            // offers a download or the saved map. Any other value, an empty value, or no saved row
            // at all triggers a fresh fetch, after which the map page opens only if the
            // mapexistsornot preference contains "True".
            clickedfrom = "Map";
            HitServices service = new HitServices();
            var n = Connectivity.NetworkAccess;
            string conditions = " DistrictCode = " + "'" + SqlText(districtcode) + "'" + " and TehsilCode = " + "'" + SqlText(tehsilcode) + "'" + " and VillageCode = " + "'" + SqlText(villagecode) + "'" + " and Jyear = " + "'" + SqlText(jamyear) + "'" + " and KKKF = " + "'" + SqlText(editor_kkkvalues.Text) + "'" + " and JamabandiType = " + "'" + SqlText(optiontypeselected) + "'";
            saveJamabandilist = saveJamabandiDatabase.GetSaveJamabandi("Select * from saveJamabandi where " + conditions).ToList();
            if (saveJamabandilist.Any())
            {
                // Only the first matching row is read; if more than one row matches, the others
                // are ignored.
                var mapexists = saveJamabandilist.ElementAt(0).Mapexists;
                if (!string.IsNullOrEmpty(mapexists))
                {
                    if (mapexists.Contains("Y"))
                    {
                        // The sheet offers downloadagain and viewmap; the button text returned is
                        // matched with Contains in the checks that follow.
                        var action = await DisplayActionSheet(App.GetLabelByKey("mapsaved") + "\n" + App.GetLabelByKey("doyou"), App.GetLabelByKey("cancel"), null, App.GetLabelByKey("downloadagain"), App.GetLabelByKey("viewmap")) ?? "";

                        if (action.Contains(App.GetLabelByKey("viewsaved")))
                        {
                            await Navigation.PushAsync(new ViewJamabandiPage(districtcode, tehsilcode, villagecode, jamyear, editor_kkkvalues.Text, optiontypeselected));
                        }
                        else if (action.Contains(App.GetLabelByKey("downloadagain")))
                        {
                            if (n == Xamarin.Essentials.NetworkAccess.Internet)
                            {

                                Loading_activity.IsVisible = true;
                                lbl_PleaseWait.Text = App.GetLabelByKey("plswait") + "\n" + App.GetLabelByKey("Fetchingjam");
                                // The GetViewJamabandi result is not checked here; only
                                // Getcheckmapexists's status and the preference decide whether the
                                // map page opens.
                                await service.GetViewJamabandi(districtcode, tehsilcode, villagecode, jamyear, optiontypeselected, khewatcode, khatonicode, khasracode, editor_kkkvalues.Text);
                                
                                var result2 = await service.Getcheckmapexists(districtcode, tehsilcode, villagecode, jamyear, editor_kkkvalues.Text);
                                Loading_activity.IsVisible = false;
                                // saveselection runs before the map check, so the selection is
                                // recorded even when no map page is opened.
                                saveselection();
                                // Preferences.Get with a default of "" makes a missing key read as
                                // an empty string, so Contains("True") is false and no page is
                                // pushed.
                                if (Preferences.Get("mapexistsornot","").Contains("True"))
                                {
                                    if (result2 == 200)
                                    {
                                        await Navigation.PushAsync(new ViewMapImagePage(districtcode, tehsilcode, villagecode, jamyear, editor_kkkvalues.Text));
                                    }

                                }
                                
                               

                            }
                            else
                            {
                                await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("nointernet"), App.GetLabelByKey("close"));

                            }
                        }
                        else if (action.Contains(App.GetLabelByKey("viewmap")))
                        {
                            // Opening the saved map makes no service call, so it works offline.
                            await Navigation.PushAsync(new ViewMapImagePage(districtcode, tehsilcode, villagecode, jamyear, editor_kkkvalues.Text));
                        }


                    }
                    else
                    {
                        // Mapexists is set but contains no "Y": the record and map check are
                        // fetched again without asking. Unlike the download branch above, the map
                        // check's status is not examined here.
                        if (n == Xamarin.Essentials.NetworkAccess.Internet)
                        {

                            Loading_activity.IsVisible = true;
                            lbl_PleaseWait.Text = App.GetLabelByKey("plswait") + "\n" + App.GetLabelByKey("Fetchingjam");
                            await service.GetViewJamabandi(districtcode, tehsilcode, villagecode, jamyear, optiontypeselected, khewatcode, khatonicode, khasracode, editor_kkkvalues.Text);
                            await service.Getcheckmapexists(districtcode, tehsilcode, villagecode, jamyear, editor_kkkvalues.Text);
                            Loading_activity.IsVisible = false;
                            saveselection();
                            if (Preferences.Get("mapexistsornot","").Contains("True"))
                            {
                                await Navigation.PushAsync(new ViewMapImagePage(districtcode, tehsilcode, villagecode, jamyear, editor_kkkvalues.Text));
                            }
                            
                           

                        }
                        else
                        {
                            await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("nointernet"), App.GetLabelByKey("close"));

                        }
                    }
                }
                else
                {
                    // A saved row whose Mapexists is null or empty takes the same fetch-and-check
                    // path as above.
                    if (n == Xamarin.Essentials.NetworkAccess.Internet)
                    {

                        Loading_activity.IsVisible = true;
                        lbl_PleaseWait.Text = App.GetLabelByKey("plswait") + "\n" + App.GetLabelByKey("Fetchingjam");
                        await service.GetViewJamabandi(districtcode, tehsilcode, villagecode, jamyear, optiontypeselected, khewatcode, khatonicode, khasracode, editor_kkkvalues.Text);


                        await service.Getcheckmapexists(districtcode, tehsilcode, villagecode, jamyear, editor_kkkvalues.Text);
                        Loading_activity.IsVisible = false;
                        saveselection();
                        if (Preferences.Get("mapexistsornot","").Contains("True"))
                        {
                            await Navigation.PushAsync(new ViewMapImagePage(districtcode, tehsilcode, villagecode, jamyear, editor_kkkvalues.Text));
                        }
                        
                        

                    }
                    else
                    {
                        await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("nointernet"), App.GetLabelByKey("close"));

                    }
                }

            }
            else
            {
                // No saved row exists: the record and map check are fetched. Here the map opens
                // only when the check did not return 400 and the preference is non-empty and
                // contains "True"; for example, status 400 blocks navigation even if the
                // preference still says "True".
                if (n == Xamarin.Essentials.NetworkAccess.Internet)
                {

                    Loading_activity.IsVisible = true;
                    lbl_PleaseWait.Text = App.GetLabelByKey("plswait") + "\n" + App.GetLabelByKey("Fetchingjam");
                    await service.GetViewJamabandi(districtcode, tehsilcode, villagecode, jamyear, optiontypeselected, khewatcode, khatonicode, khasracode, editor_kkkvalues.Text);


                    var result2 = await service.Getcheckmapexists(districtcode, tehsilcode, villagecode, jamyear, editor_kkkvalues.Text);
                    Loading_activity.IsVisible = false;
                    saveselection();
                    // When this condition fails, nothing is shown to the user and the page stays
                    // as it is.
                    if (result2 != 400 && !string.IsNullOrEmpty(Preferences.Get("mapexistsornot","")) && Preferences.Get("mapexistsornot","").Contains("True"))
                    {
                        await Navigation.PushAsync(new ViewMapImagePage(districtcode, tehsilcode, villagecode, jamyear, editor_kkkvalues.Text));
                    }
                    
                    

                }
                else
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("nointernet"), App.GetLabelByKey("close"));

                }
            }
        }

    }



}
