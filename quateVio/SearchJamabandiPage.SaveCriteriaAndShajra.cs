/*
 * Saves the user's current search selection as SaveJamabandi rows in the local SQLite store. It
 * also handles the owner-name (Shajra) popup, the PDF download, input validation, the toolbar and
 * the back button for the search page. btn_savecriteria_Clicked branches on the reporttypeselected
 * and optiontypeselected strings set by the pickers in the other part of this partial class. It
 * reads shared fields such as districtcode, tehsilcode, villagecode, jamyear, Familyid and the
 * khewat, khatauni and khasra codes. Each save first removes any row matching the same criteria
 * and then inserts a new one, so repeating a save replaces the row instead of adding a second.
 * Searchshjaralistview_ItemTapped has to run before a Shajra save or download, because it sets
 * Familyid.
 */
using quateVio.Models;
using quateVio.WebApi;
using SQLite;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace quateVio
{
    public partial class SearchJamabandiPage : ContentPage
    {
        /// <summary>
        /// Escapes a value for a single-quoted SQL literal by doubling each apostrophe, so O'Neil
        /// becomes O''Neil. Null stays null, and concatenating null into the query text yields an
        /// empty literal.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Stores the current selection for later reuse along three paths: Jamabandi searched by
        /// owner name, Jamabandi searched by a typed value, and Shajra Nasab, which is any report
        /// text not containing Jamabandi. Every path indexes picker_district.Items by
        /// SelectedIndex, so a district must be selected or the lookup throws.
        /// </summary>
        async void btn_savecriteria_Clicked(object sender, EventArgs e)
        {
            if (reporttypeselected.Contains("Jamabandi"))
            {   
              
                if (optiontypeselected.Contains("Name"))
                {
                    // Name search looks up the comma-separated khewat list stored for the chosen
                    // owner name in the ownername table; only the first matching row is used.
                    ownerNamelist = ownerNameDatabase.GetOwnerNameCustom("Select khewats from ownername where name=?", namebaseownername).ToList();

                    if (ownerNamelist.Any())
                    {
                        var khewat_kha = ownerNamelist.ElementAt(0).khewats;

                        // Split always returns at least one element, so the else branch below
                        // handles exactly one entry and the loop handles two or more.
                        String[] khewatkha_array = khewat_kha.Split(',');



                        // Per-entry selections are written only when a Jamabandi is chosen in
                        // picker_namebasejambandi; the Family row further down is written either
                        // way.
                        if (picker_namebasejambandi.SelectedIndex != -1)
                        {
                            

                            if (khewatkha_array.Length > 1)
                            {
                                
                              
                                // The code fields are shared class fields, so after the loop they
                                // hold the values of the last entry.
                                for (int i = 0; i < khewatkha_array.Length; i++)
                                {
                                    // Each entry is classified by its text: with parentheses it is
                                    // a khatauni, with a slash a combined khewat, otherwise a
                                    // plain khewat; 9999 is written for the codes the entry type
                                    // does not use.
                                    if (khewatkha_array[i].Contains("("))
                                    {
                                        namebasejamabanditype = "Khatauni";

                                        // Takes the text between the parentheses and appends 00.
                                        // For 12(34) the split gives 12, 34 and an empty string,
                                        // so khatonicode is 3400 and the next line drops the two
                                        // zeros to give 34.
                                        khatonicode = khewatkha_array[i].Split('(', ')')[1].Trim() + "00";
                                        khewatcode = "9999";
                                        khasracode = "9999";
                                        namebasekkkfvalues = khatonicode.Remove(khatonicode.Length - 2);
                                    }
                                    else if (khewatkha_array[i].Contains("/"))
                                    {
                                       
                                        // A slashed entry combines both parts as first * 100 +
                                        // second, so 5/2 gives 500 + 2 = 502, stored with no extra
                                        // 00. Int32.Parse throws FormatException if either part is
                                        // not a plain integer.
                                        String first = khewatkha_array[i].Split('/')[0].Trim();

                                        // Overwrites the array element with the text after the
                                        // slash so that it can be parsed as the second part.
                                        khewatkha_array[i] = khewatkha_array[i].Substring(khewatkha_array[i].IndexOf("/") + 1);

                                        int totalsum = (Int32.Parse(first) * 100) + Int32.Parse(khewatkha_array[i].Trim());

                                        namebasejamabanditype = "Khewat";

                                        khewatcode = totalsum.ToString();
                                        khatonicode = "9999";
                                        khasracode = "9999";
                                        
                                        namebasekkkfvalues = khewatcode;
                                    }
                                    else
                                    {
                                        namebasejamabanditype = "Khewat";

                                        // A plain entry gets 00 appended to the code, so 7 becomes
                                        // 700, while the KKKF value keeps the entry with all
                                        // spaces removed.
                                        khewatcode = khewatkha_array[i].Trim() + "00";
                                        khatonicode = "9999";
                                        khasracode = "9999";
                                        namebasekkkfvalues = khewatkha_array[i].Replace(" ", "");
                                       
                                    }


                                    // For each entry the delete call runs before the save call,
                                    // and both get the same KKKF value and type.
                                    deletenamebasedjamabndikk(namebasekkkfvalues, namebasejamabanditype);

                                    saveselectionkhewatsnamebased(khewatcode, khatonicode, khasracode, namebasekkkfvalues, namebasejamabanditype);
                                }
                            }
                            else
                            {

                                // The single-entry case mirrors the loop body; jmvalue is a local
                                // string, so the slash branch rewrites only the local and not the
                                // array.
                                var jmvalue = khewatkha_array[0];

                                if (jmvalue.Contains("("))
                                {
                                    namebasejamabanditype = "Khatauni";

                                    khatonicode = khewatkha_array[0].Split('(', ')')[1].Trim() + "00";
                                    khewatcode = "9999";
                                    khasracode = "9999";
                                    namebasekkkfvalues = khatonicode.Remove(khatonicode.Length - 2);
                                }
                                else if (jmvalue.Contains("/"))
                                {

                                    String first = jmvalue.Split('/')[0].Trim();

                                    jmvalue = jmvalue.Substring(jmvalue.IndexOf("/") + 1);

                                    int totalsum = (Int32.Parse(first) * 100) + Int32.Parse(jmvalue.Trim());

                                    namebasejamabanditype = "Khewat";

                                    khewatcode = totalsum.ToString();
                                    khatonicode = "9999";
                                    khasracode = "9999";

                                    namebasekkkfvalues = khewatcode ;
                                }
                                else
                                {
                                    namebasejamabanditype = "Khewat";

                                    // With one entry khewat_kha equals khewatkha_array[0].
                                    // Trimming it, appending 00 and then removing the last two
                                    // characters gives the trimmed entry as the KKKF value: 7
                                    // gives 700 and 7.
                                    khewatcode = khewat_kha.Trim() + "00";
                                    khatonicode = "9999";
                                    khasracode = "9999";
                                    namebasekkkfvalues = khewatcode.Remove(khewatcode.Length - 2);

                                }

                                    deletenamebasedjamabndikk(namebasekkkfvalues, namebasejamabanditype);
                                saveselectionkhewatsnamebased(khewatcode, khatonicode, khasracode, namebasekkkfvalues, namebasejamabanditype);
                            }
                        }
                      

                        // Also records the owner's family as a Family row keyed by Familyid. Each
                        // value goes through SqlText because the criteria is concatenated into the
                        // SQL text.
                        var ownernamesearchcriteria = " DistrictCode = '" + SqlText(districtcode) + "' and TehsilCode = '" + SqlText(tehsilcode) +
                                    "' and VillageCode = '" + SqlText(villagecode) +
                                    "' and Jyear = '" + SqlText(jamyear) +
                                    "' and KKKF = '" + SqlText(Familyid) +
                                    "' and JamabandiType ='Family'";

                        saveJamabandilist = saveJamabandiDatabase.GetSaveJamabandi("Select * from savejamabandi where " + ownernamesearchcriteria).ToList();

                        // An existing Family row for the same district, tehsil, village, year and
                        // family is deleted, so only one remains after the insert.
                        if (saveJamabandilist.Any())
                        {
                            saveJamabandiDatabase.DeleteCustomSaveJamabandi("delete from SaveJamabandi where " + ownernamesearchcriteria);
                        }

                        SaveJamabandi saveJamabandi = new SaveJamabandi();
                        var selecteddistrict = picker_district.Items[picker_district.SelectedIndex];

                        saveJamabandi.DistrictCode = districtcode;
                        saveJamabandi.DistrictName = selecteddistrict;
                        saveJamabandi.TehsilCode = tehsilcode;
                        saveJamabandi.TehsilName = editor_tehsil.Text;
                        saveJamabandi.VillageCode = villagecode;
                        saveJamabandi.VillageName = editor_Village.Text;
                        saveJamabandi.Jyear = jamyear;
                        saveJamabandi.KKKF = Familyid;
                        saveJamabandi.JamabandiType = "Family";
                        saveJamabandi.Family = Familyid;
                        saveJamabandi.OwnerName = editor_namebaseshajravalues.Text;

                        // PortDate is a local-time string in the dd-MM-yyyy HH:mm:ss pattern, with
                        // the day first and a 24-hour clock.
                        saveJamabandi.PortDate = DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss");

                        saveJamabandi.searchedthroughpagename = searchedthroughpagename;
                        saveJamabandi.searchedthroughreport = searchedthroughreporttype;
                        saveJamabandi.searchedthroughoption = searchedthroughoptiontype;

                        saveJamabandiDatabase.AddSaveJamabandi(saveJamabandi);
                       
                    }

                    // Runs whether or not an ownername row was found.
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("criteriasuccess"), App.GetLabelByKey("close"));
                    
                    stack_savecriteria.IsVisible = true;
                    
                }
                else
                {
                   
                    // Value search: the criteria uses the typed KKK value as KKKF and the option
                    // text, for example Khasra, as JamabandiType.
                    var searchcriteria = " DistrictCode = '" + SqlText(districtcode) + "' and TehsilCode = '" + SqlText(tehsilcode) +
                                "' and VillageCode = '" + SqlText(villagecode) +
                                "' and Jyear = '" + SqlText(jamyear) +
                                "' and KKKF = '" + SqlText(editor_kkkvalues.Text) +
                                "' and JamabandiType = '" + SqlText(optiontypeselected) + "'";

                    saveJamabandilist = saveJamabandiDatabase.GetSaveJamabandi("Select * from savejamabandi where " + searchcriteria ).ToList();
                    if (saveJamabandilist.Any())
                    {
                        // The delete runs as a parameterised statement on the ISQLite connection
                        // and matches the same six fields as the select above.
                        DependencyService.Get<ISQLite>().GetConnection().Execute("delete from SaveJamabandi where DistrictCode = ? and TehsilCode = ? and VillageCode = ? and Jyear = ? and KKKF = ? and JamabandiType = ?", districtcode, tehsilcode, villagecode, jamyear, editor_kkkvalues.Text, optiontypeselected);
                    }



                    SaveJamabandi saveJamabandi = new SaveJamabandi();
                    var selecteddistrict = picker_district.Items[picker_district.SelectedIndex];

                    saveJamabandi.DistrictCode = districtcode;
                    saveJamabandi.DistrictName = selecteddistrict;
                    saveJamabandi.TehsilCode = tehsilcode;
                    saveJamabandi.TehsilName = editor_tehsil.Text;
                    saveJamabandi.VillageCode = villagecode;
                    saveJamabandi.VillageName = editor_Village.Text;
                    saveJamabandi.Jyear = jamyear;
                    // The khewat, khatauni and khasra codes come from the shared class fields
                    // rather than from anything computed in this method.
                    saveJamabandi.KhewatCode = khewatcode;
                    saveJamabandi.KhatauniCode = khatonicode;
                    saveJamabandi.KhasraCode = khasracode;
                    saveJamabandi.KKKF = editor_kkkvalues.Text;
                    saveJamabandi.JamabandiType = optiontypeselected;
                    saveJamabandi.searchedthroughpagename = searchedthroughpagename;
                    saveJamabandi.searchedthroughreport = searchedthroughreporttype;
                    saveJamabandi.searchedthroughoption = searchedthroughoptiontype;

                    // Map data is attached only to Khasra saves, and only when the mapexistsornot
                    // preference text contains True. The image comes from App.mapimagetosave and
                    // the stage from the mapstage preference.
                    if (optiontypeselected.Equals("Khasra") && !string.IsNullOrEmpty(Preferences.Get("mapexistsornot",""))
                        && Preferences.Get("mapexistsornot", "").Contains("True"))
                    {
                        saveJamabandi.Mapexists = "Y";
                        saveJamabandi.mapimage = App.mapimagetosave;
                        saveJamabandi.mapstage = Preferences.Get("mapstage", "");
                    }
                    saveJamabandi.PortDate = DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss");


                    saveJamabandiDatabase.AddSaveJamabandi(saveJamabandi);
                    
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("criteriasuccess"), App.GetLabelByKey("close"));
                }


                stack_savecriteria.IsVisible = true;
            }
            else
            {
             

                // Shajra Nasab path: stores a Family row for the owner picked in the Shajra popup,
                // using Familyid and the text of editor_shajravalues.
                var searchcriteria = " DistrictCode = '" + SqlText(districtcode) + "' and TehsilCode = '" + SqlText(tehsilcode) +
                                    "' and VillageCode = '" + SqlText(villagecode) +
                                    "' and Jyear = '" + SqlText(jamyear) +
                                    "' and KKKF = '" + SqlText(Familyid) +
                                    "' and JamabandiType ='Family'";

                saveJamabandilist = saveJamabandiDatabase.GetSaveJamabandi("Select * from savejamabandi where " + searchcriteria).ToList();

                // The delete runs without checking the select result; when nothing matches, no
                // rows are removed and the insert still follows.
                saveJamabandiDatabase.DeleteCustomSaveJamabandi("delete from SaveJamabandi where " + searchcriteria);

                SaveJamabandi saveJamabandi = new SaveJamabandi();
                var selecteddistrict = picker_district.Items[picker_district.SelectedIndex];

                saveJamabandi.DistrictCode = districtcode;
                saveJamabandi.DistrictName = selecteddistrict;
                saveJamabandi.TehsilCode = tehsilcode;
                saveJamabandi.TehsilName = editor_tehsil.Text;
                saveJamabandi.VillageCode = villagecode;
                saveJamabandi.VillageName = editor_Village.Text;
                saveJamabandi.Jyear = jamyear;
                saveJamabandi.KKKF = Familyid;
                saveJamabandi.JamabandiType = "Family";
                saveJamabandi.Family = Familyid;
                saveJamabandi.OwnerName = editor_shajravalues.Text;

                saveJamabandi.PortDate = DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss");

                saveJamabandi.searchedthroughpagename = searchedthroughpagename;
                saveJamabandi.searchedthroughreport = searchedthroughreporttype;
                saveJamabandi.searchedthroughoption = searchedthroughoptiontype;

                saveJamabandiDatabase.AddSaveJamabandi(saveJamabandi);

                await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("criteriasuccess"), App.GetLabelByKey("close"));



                stack_savecriteria.IsVisible = true;
            }

          
        }

        private void Searchshjaralistview_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // e.Item is cast with as, so an item that is not an OwnerName gives null and the next
            // line throws NullReferenceException.
            var item = e.Item as OwnerName;

            editor_shajravalues.Text = item.name;
            
            // Familyid is the key that the Shajra save and btn_downloadshajra_Clicked send on.
            Familyid = item.family;

            popupshajra.IsVisible = false;

            // The Shajra buttons and the save-criteria stack appear only once an owner has been
            // tapped.
            stack_shajrabuttons.IsVisible = true;

            stack_savecriteria.IsVisible = true;
        }

        private void SearchBar_shajra_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(SearchBar_shajra.Text))
            {
                // Parameterised LIKE search for names containing the typed text anywhere; the
                // result is bound directly and leaves ownerNamelist unchanged.
                Searchshjaralistview.ItemsSource = ownerNameDatabase.GetOwnerNameCustom("Select * from OwnerName where  name like ?", "%" + SearchBar_shajra.Text + "%");
            }
            else
            {
                // Clearing the search box reloads every owner sorted by name and also refreshes
                // ownerNamelist.
                ownerNamelist = ownerNameDatabase.GetOwnerName("Select * from OwnerName order by name ASC").ToList();
                Searchshjaralistview.ItemsSource = ownerNamelist;
            }
        }

        private void popupshajraCancel_Clicked(object sender, EventArgs e)
        {
            popupshajra.IsVisible = false;
        }
        /// <summary>
        /// Requests the Shajra PDF for the current district, tehsil, village, year and family while
        /// the loading overlay is shown, then calls saveselection. Without internet it only shows
        /// an alert.
        /// </summary>
        async void btn_downloadshajra_Clicked(object sender, EventArgs e)
        {
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                HitServices hitServices = new HitServices();

                Loading_activity.IsVisible = true;

                lbl_PleaseWait.Text = App.GetLabelByKey("plswait") + "\n" + App.GetLabelByKey("Fetchingpdf");

                // The call's result is not examined here, so saveselection runs after the await
                // whatever the request returned.
                await hitServices.GetShjaraPDFurl(districtcode, tehsilcode, villagecode, jamyear, Familyid);

                Loading_activity.IsVisible = false;

                saveselection();
               
            }
            else
            {
                await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("nointernet"), App.GetLabelByKey("close"));
            }
        }
        /// <summary>
        /// Returns true only when both the tehsil and village editors have text. On a gap it
        /// unfocuses the calling picker, shows an alert, then focuses the empty editor. Any
        /// exception is shown by its message and counts as invalid.
        /// </summary>
        private async Task<bool> checkvalidationTehsilVillage(Picker picker_to_unfocus)
        {
            try
            {
                if (String.IsNullOrEmpty(editor_tehsil.Text))
                {
                    picker_to_unfocus.Unfocus();
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("selecttehsil"), App.GetLabelByKey("close"));
                    editor_tehsil.Focus();
                    return false;
                }
                if (editor_tehsil.Text.Length == 0)
                {
                    picker_to_unfocus.Unfocus();
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("selecttehsil"), App.GetLabelByKey("close"));
                    editor_tehsil.Focus();
                    return false;
                }

                if (String.IsNullOrEmpty(editor_Village.Text))
                {
                    picker_to_unfocus.Unfocus();
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("selectvillage"), App.GetLabelByKey("close"));
                    editor_Village.Focus();
                    return false;
                   
                }
                if (editor_Village.Text.Length == 0)
                {
                    picker_to_unfocus.Unfocus();
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("selectvillage"), App.GetLabelByKey("close"));
                    editor_Village.Focus();
                    return false;
                    
                }
            }
            catch (Exception e)
            {
                picker_to_unfocus.Unfocus();
                await DisplayAlert(App.GetLabelByKey("appname"), e.Message, App.GetLabelByKey("close"));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns false after an alert when no report type is selected (SelectedIndex -1); an
        /// exception is shown by its message and also gives false.
        /// </summary>
        private async Task<bool> checkvalidationReportType(Picker picker_to_unfocus)
        {
            try
            {
                if (picker_reporttype.SelectedIndex == -1)
                {
                    picker_to_unfocus.Unfocus();
                    

                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("selectreporttype"), App.GetLabelByKey("close"));



                    return false;
                }
            }
            catch (Exception e)
            {
               
                picker_to_unfocus.Unfocus();
                await DisplayAlert(App.GetLabelByKey("appname"), e.Message, App.GetLabelByKey("close"));
                return false;
            }
            return true;
        }

        private void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            // Replaces the application's root page with a new NavigationPage on MainPage instead
            // of pushing a page, so this page is no longer in the navigation stack.
            Application.Current.MainPage = new NavigationPage(new MainPage())
            {
                BarBackgroundColor = Color.FromHex("#598cc3"),
                BarTextColor = Color.WhiteSmoke
            };
        }

        /// <summary>
        /// Back closes the first visible popup in this order: tehsil, village, KKK values, Shajra,
        /// name-based Shajra. It then returns true so the page stays. Only when no popup is open
        /// does it return false, which leaves the back press to the platform.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
           
                if (popuptehsil.IsVisible)
                {
                    popuptehsil.IsVisible = false;
                }
                else if (popupvillage.IsVisible)
                {
                    popupvillage.IsVisible = false;
                }
                
                else if (popupkkkvalues.IsVisible)
                {
                    popupkkkvalues.IsVisible = false;
                }
                else if (popupshajra.IsVisible)
                {
                    popupshajra.IsVisible = false;
                }
                else if (popupnamebaseshajra.IsVisible)
                {
                    popupnamebaseshajra.IsVisible = false;
                }
                else
                {
                    return false;
                }

            
            return true;

        }
    }
}
