/*
 * Handles the name-based search on the Jamabandi search page and keeps the local table of saved
 * searches up to date. Tapping an owner loads that owner's comma-separated khewats text from the
 * OwnerName table and turns it into labelled picker entries. The picker's selection handler then
 * converts the chosen entry into the khewat, khatauni and khasra code fields. Those page fields,
 * with districtcode, tehsilcode, villagecode and jamyear set elsewhere on the page, are shared
 * across these handlers, the save helpers and the download handler. The download handler either
 * asks before refetching an already saved record, or first saves one row per owned entry plus a
 * Family row, and then calls the web service for the view data and the PDF address.
 */
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using quateVio.WebApi;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json;
using quateVio.Models;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace quateVio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchJamabandiPage : ContentPage
    {
        /// <summary>
        /// Stores the current selection in the SaveJamabandi table as a replace-then-insert. Any
        /// row with the same district, tehsil, village, year, KKKF value and type is deleted first,
        /// so repeated saves of one search leave exactly one row with a fresh PortDate.
        /// </summary>
        private void saveselection()
        {
            
            string queryfordelete;
            // The delete filter has to match the key columns the new row will get below. Jamabandi
            // reports are keyed by the typed KKK text and the chosen option type. Every other
            // report type is keyed by Familyid with the fixed type "Family".
            if (reporttypeselected.Contains("Jamabandi"))
            {
                // Each value passes through SqlText before it is placed between single quotes in
                // the WHERE text. The same pattern is used by every query built in this file.
                queryfordelete = " DistrictCode = '" + SqlText(districtcode) + "' and TehsilCode = '" + SqlText(tehsilcode) + "' and VillageCode = '" + SqlText(villagecode) + "' and Jyear = '" + SqlText(jamyear) + "' and KKKF = '" + SqlText(editor_kkkvalues.Text) + "' and JamabandiType = '" + SqlText(optiontypeselected) + "'";
            }
            else
            {
                queryfordelete = " DistrictCode = '" + SqlText(districtcode) + "' and TehsilCode = '" + SqlText(tehsilcode) + "' and VillageCode = '" + SqlText(villagecode) + "' and Jyear = '" + SqlText(jamyear) + "' and KKKF = '" + SqlText(Familyid) + "' and JamabandiType ='Family'";
            }

            
            // This runs before the insert. Without it, a second save of the same search would add
            // a duplicate row instead of refreshing the old one.
            saveJamabandiDatabase.DeleteCustomSaveJamabandi("delete from SaveJamabandi where " + queryfordelete);
            SaveJamabandi saveJamabandi = new SaveJamabandi();
            // Reads the district name from the picker's own item list, so a district must be
            // selected. A SelectedIndex of -1 would make this indexer throw.
            string di = picker_district.Items[picker_district.SelectedIndex];
            saveJamabandi.DistrictCode = districtcode;
            saveJamabandi.DistrictName = di;
            saveJamabandi.TehsilCode = tehsilcode;
            saveJamabandi.TehsilName = editor_tehsil.Text;
            saveJamabandi.VillageCode = villagecode;
            saveJamabandi.VillageName = editor_Village.Text;
            saveJamabandi.Jyear = jamyear;
            saveJamabandi.searchedthroughpagename = searchedthroughpagename;
            saveJamabandi.searchedthroughreport = searchedthroughreporttype;
            saveJamabandi.searchedthroughoption = searchedthroughoptiontype;
            // Khewat, khatauni and khasra codes are copied only for Jamabandi reports. Shajra
            // Nasab rows store the family id and owner name instead.
            if (reporttypeselected.Contains("Jamabandi"))
            {
                
                saveJamabandi.KhewatCode = khewatcode;
                saveJamabandi.KhatauniCode = khatonicode;
                saveJamabandi.KhasraCode = khasracode;
                saveJamabandi.KKKF = editor_kkkvalues.Text;
                saveJamabandi.JamabandiType = optiontypeselected;
                
                // Map data is attached only when the option type is exactly "Khasra" and the
                // stored "mapexistsornot" preference is non-empty and contains "True". In every
                // other case Mapexists and the image stay unset.
                if(optiontypeselected.Equals("Khasra") && !string.IsNullOrEmpty(Preferences.Get("mapexistsornot", "")) && Preferences.Get("mapexistsornot", "").Contains("True")){
                    
                    saveJamabandi.Mapexists = "Y";
                    // The image comes from the app-wide App.mapimagetosave value, so it must
                    // already be filled before this save runs.
                    saveJamabandi.mapimage = App.mapimagetosave;

                    saveJamabandi.mapstage = Preferences.Get("mapstage", "");
                }
                

            }
            else if (reporttypeselected.Contains("Shajra Nasab"))
            {
                
                saveJamabandi.KKKF = Familyid;
                saveJamabandi.JamabandiType = "Family";
                saveJamabandi.Family = Familyid;
                saveJamabandi.OwnerName = editor_shajravalues.Text;
                
            }





            // PortDate is stored as text in day-month-year hour:minute:second form. The download
            // handler later shows it back to the user as the earlier download time.
            saveJamabandi.PortDate = DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss");
            saveJamabandiDatabase.AddSaveJamabandi(saveJamabandi);

        }
        /// <summary>
        /// Insert-only variant of saveselection, always keyed the Jamabandi way by the typed KKK
        /// text and option type. An existing matching row is left untouched, including its original
        /// PortDate.
        /// </summary>
        private void saveselectiononlyforpdf()
        {
            string queryfordelete = " DistrictCode = '" + SqlText(districtcode) + "' and TehsilCode = '" + SqlText(tehsilcode) + "' and VillageCode = '" + SqlText(villagecode) + "' and Jyear = '" + SqlText(jamyear) + "' and KKKF = '" + SqlText(editor_kkkvalues.Text) + "' and JamabandiType = '" + SqlText(optiontypeselected) + "'";
            

            // The result is kept in the shared saveJamabandilist field, which the other handlers
            // also overwrite with their own lookups.
            saveJamabandilist = saveJamabandiDatabase.GetSaveJamabandi("Select * from savejamabandi where " + queryfordelete).ToList();
            SaveJamabandi saveJamabandi = new SaveJamabandi();
            string di = picker_district.Items[picker_district.SelectedIndex];
            saveJamabandi.DistrictCode = districtcode;
            saveJamabandi.DistrictName = di;
            saveJamabandi.TehsilCode = tehsilcode;
            saveJamabandi.TehsilName = editor_tehsil.Text;
            saveJamabandi.VillageCode = villagecode;
            saveJamabandi.VillageName = editor_Village.Text;
            saveJamabandi.Jyear = jamyear;
            saveJamabandi.KhewatCode = khewatcode;
            saveJamabandi.KhatauniCode = khatonicode;
            saveJamabandi.KhasraCode = khasracode;
            saveJamabandi.KKKF = editor_kkkvalues.Text;
            saveJamabandi.JamabandiType = optiontypeselected;
            saveJamabandi.searchedthroughpagename = searchedthroughpagename;
            saveJamabandi.searchedthroughreport = searchedthroughreporttype;
            saveJamabandi.searchedthroughoption = searchedthroughoptiontype;
            saveJamabandi.PortDate = DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss");
            // Adds the row only when the lookup found nothing, so calling this repeatedly never
            // creates duplicates.
            if (!saveJamabandilist.Any()) {
                saveJamabandiDatabase.AddSaveJamabandi(saveJamabandi);
            }


            
        }

       
        private void editor_shajravalues_Focused(object sender, FocusEventArgs e)
        {
            // Focusing the editor opens the Shajra popup instead of letting the user type in it.
            popupshajra.IsVisible = true;
        }

        private void editor_namebaseshajravalues_Focused(object sender, FocusEventArgs e)
        {
            // Opens the owner-name popup, whose search bar and list are handled below.
            popupnamebaseshajra.IsVisible = true;
        }

        /// <summary>
        /// Filters the owner list as the user types. Non-empty text becomes a parameterised LIKE
        /// with % on both sides, so it matches anywhere in the name. For example, "ram" matches any
        /// name containing "ram".
        /// </summary>
        private void SearchBar_namebaseshajra_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(SearchBar_namebaseshajra.Text))
            {
                Searchnamebaseshjaralistview.ItemsSource = ownerNameDatabase.GetOwnerNameCustom("Select * from OwnerName where  name like ?", new string[] { "%" + SearchBar_namebaseshajra.Text + "%" });
            }
            else
            {
                // Clearing the search text reloads every owner sorted by name. That full list is
                // also kept in ownerNamelist.
                ownerNamelist = ownerNameDatabase.GetOwnerName("Select * from OwnerName order by name ASC").ToList();
                Searchnamebaseshjaralistview.ItemsSource = ownerNamelist;
            }
        }

        /// <summary>
        /// Handles the choice of an owner. It stores the owner's name and family id, switches the
        /// view to the Jamabandi tab, and fills the khewat picker from that owner's khewats text.
        /// </summary>
        private void Searchnamebaseshjaralistview_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            popupkkkvalues.IsVisible = false;
            // Marks the current search as name-based. saveselection and saveselectiononlyforpdf
            // later store this as JamabandiType.
            optiontypeselected = "Name";
            var name = e.Item as OwnerName;
            editor_namebaseshajravalues.Text = name.name;
            namebaseownername = editor_namebaseshajravalues.Text;
            // Familyid identifies this owner's family. It keys the Family row saved by the
            // download handler and narrows deletenamebasedjamabndikk to this family.
            Familyid = name.family;
            popupnamebaseshajra.IsVisible = false;
            stack_namebasedbuttons.IsVisible = true;
            // Swaps the two buttons' background and text colours so the Jamabandi button carries
            // the pair the Shajra button does not. This matches what btn_namejamabandi_Clicked
            // does.
            btn_namejamabandi.BackgroundColor = Color.FromHex("#73DDE7");
            btn_nameshajra.BackgroundColor = Color.FromHex("#ECEEEE");
            btn_namejamabandi.TextColor = Color.White;
            btn_nameshajra.TextColor = Color.Black;
           
            List<string> khewatitems = new List<string>();

            // Only the khewats column is selected, and the list is replaced by the rows for this
            // exact name. If several rows share the name, only the first is read below.
            ownerNamelist = ownerNameDatabase.GetOwnerNameCustom("Select khewats from ownername where name = ?", new string[] { namebaseownername }).ToList();

            if (ownerNamelist.Any()) {
                lbl_namebaseshajra.IsVisible = false;
                string ownerkhewats = ownerNamelist.ElementAt(0).khewats;
                // Any khewats text containing "X" or "Not Defined" is treated as "not an owner".
                // The picker is hidden and cleared, the notice label is shown, and the download
                // and Shajra button rows are hidden.
                if (ownerkhewats.Contains("X") || ownerkhewats.Contains("Not Defined"))
                {
                    picker_namebasejambandi.IsVisible = false;
                    picker_namebasejambandi.SelectedIndex = -1;
                    lbl_notanowner.IsVisible = true;
                    stack_namebasedshajrabuttons.IsVisible = false;
                    stack_dwnldbuttonsnamebased.IsVisible = false;
                }
                else {
                    picker_namebasejambandi.IsVisible = true;
                    picker_namebasejambandi.ItemsSource = ownerNamelist;
                    lbl_notanowner.IsVisible = false;
                    stack_dwnldbuttonsnamebased.IsVisible = true;
                    // Splits the khewats text on commas without trimming, so entries after the
                    // first keep their leading space. An entry with both "(" and ")" gets the
                    // localised khatauni label, and any other entry gets the khewat label. For
                    // example, "12, 7(15)" gives a khewat label plus "12" and a khatauni label
                    // plus " 7(15)".
                    string[] khewatsnumber = ownerkhewats.Split(',');
                    if (khewatsnumber.Length > 1){
                        for (int i = 0; i < khewatsnumber.Length; i++)
                        {
                            if (khewatsnumber[i].Contains("(") && khewatsnumber[i].Contains(")"))
                            {
                                khewatitems.Add(App.GetLabelByKey("khatauni") + khewatsnumber[i]);
                            }
                            else
                            {
                                khewatitems.Add(App.GetLabelByKey("khewat") + khewatsnumber[i]);
                            }

                        }
                    }
                    else {
                        // With no comma present, the single entry is labelled by the same rule as
                        // in the loop.
                        string singlekhewat = khewatsnumber[0];
                        if (singlekhewat.Contains("(") && singlekhewat.Contains(")")) {
                            khewatitems.Add(App.GetLabelByKey("khatauni") + singlekhewat);
                        }
                        else
                        {
                            khewatitems.Add(App.GetLabelByKey("khewat") + singlekhewat);
                        }
                    }
                    picker_namebasejambandi.ItemsSource = khewatitems;
                    // Binding "." shows each string entry as-is in the picker.
                    picker_namebasejambandi.ItemDisplayBinding = new Binding(".");
                    // Selecting the first entry raises SelectedIndexChanged when the index
                    // actually changes. That handler is what derives khewatcode and khatonicode
                    // for the entry, so the codes follow the default selection without any further
                    // user action.
                    picker_namebasejambandi.SelectedIndex = 0;
                }
            }
            
        }

        /// <summary>
        /// Switches to the Jamabandi tab. Download buttons and the save-criteria row are shown only
        /// when a picker entry is selected and its text contains neither "X" nor "Not Defined".
        /// </summary>
        private void btn_namejamabandi_Clicked(object sender, EventArgs e)
        {
            btn_namejamabandi.BackgroundColor = Color.FromHex("#73DDE7");
            btn_nameshajra.BackgroundColor = Color.FromHex("#ECEEEE");
            btn_namejamabandi.TextColor = Color.White;
            btn_nameshajra.TextColor = Color.Black;


            stack_namebasedshajrabuttons.IsVisible = false;
            lbl_namebaseshajra.IsVisible = false;
            // A SelectedIndex of -1 means the owner had no usable entries, so the not-an-owner
            // state is shown.
            if (picker_namebasejambandi.SelectedIndex != -1)
            {
                string selectename = picker_namebasejambandi.Items[picker_namebasejambandi.SelectedIndex];
                if (selectename.Contains("X") || selectename.Contains("Not Defined"))
                {
                    picker_namebasejambandi.IsVisible = false;
                    picker_namebasejambandi.SelectedIndex = -1;
                    lbl_notanowner.IsVisible = true;
                    stack_dwnldbuttonsnamebased.IsVisible = false;
                    stack_savecriteria.IsVisible = false;
                }
                else {
                    picker_namebasejambandi.IsVisible = true;
                    lbl_notanowner.IsVisible = false;
                    stack_dwnldbuttonsnamebased.IsVisible = true;
                    stack_savecriteria.IsVisible = true;
                }
              
            }
            else {
                stack_savecriteria.IsVisible = false;
                picker_namebasejambandi.IsVisible = false;
                lbl_notanowner.IsVisible = true;
                stack_dwnldbuttonsnamebased.IsVisible = false;
                
            }


        }

        /// <summary>
        /// Switches to the Shajra tab. The khewat picker is hidden, the owner name is shown in the
        /// label, and the Shajra download buttons and save-criteria row are made visible.
        /// </summary>
        private void btn_nameshajra_Clicked(object sender, EventArgs e)
        {
            btn_namejamabandi.BackgroundColor = Color.FromHex("#ECEEEE");
            btn_nameshajra.BackgroundColor = Color.FromHex("#73DDE7");
            btn_namejamabandi.TextColor = Color.Black;
            btn_nameshajra.TextColor = Color.White;
            picker_namebasejambandi.IsVisible = false;
            lbl_namebaseshajra.IsVisible = true;
            // namebaseownername is set when an owner is tapped, so the label shows that owner's
            // name.
            lbl_namebaseshajra.Text = namebaseownername;
            lbl_notanowner.IsVisible = false;
            stack_dwnldbuttonsnamebased.IsVisible = false;
            stack_namebasedshajrabuttons.IsVisible = true;
            stack_savecriteria.IsVisible = true;

            
        }

        /// <summary>
        /// Converts the selected picker text into the shared code fields. The localised label
        /// decides whether the entry is a khewat or a khatauni, and the code that does not apply is
        /// set to 9999.
        /// </summary>
        private void picker_namebasejambandi_SelectedIndexChanged(object sender, EventArgs e)
        {
            var picker = sender as Picker;
            String selectedValue_kkk;
            if (picker_namebasejambandi.SelectedIndex != -1 ) {
                selectedValue_kkk = picker.SelectedItem.ToString();
                if (selectedValue_kkk.Contains(App.GetLabelByKey("khewat")))
                {
                    khatonicode = "9999";
                    khasracode = "9999";
                    // Removing the khewat label and trimming leaves only the number part. For
                    // example, the khewat label plus " 12/5" becomes "12/5".
                    khewatcode = selectedValue_kkk.Replace(App.GetLabelByKey("khewat"), "").Trim();
                    if (khewatcode.Contains("X") || khewatcode.Contains("Not Defined"))
                    {
                        lbl_notanowner.IsVisible = true;
                        picker_namebasejambandi.IsVisible = false;
                        stack_dwnldbuttonsnamebased.IsVisible = false;
                        stack_savecriteria.IsVisible = false;
                    }
                    else
                    {
                        lbl_notanowner.IsVisible = false;
                        picker_namebasejambandi.IsVisible = true;
                        stack_dwnldbuttonsnamebased.IsVisible = true;
                        stack_savecriteria.IsVisible = true;
                        // A "/" form is combined as the first part times 100 plus the second.
                        // Tracing "12/5": banumber is "12", khewatcode becomes "5", and the result
                        // is 12*100+5 = 1205. Both parts must parse as integers, or int.Parse
                        // throws.
                        if (khewatcode.Contains("/")) {
                            string banumber = khewatcode.Split('/')[0].Trim();
                            khewatcode = khewatcode.Substring(khewatcode.IndexOf("/") + 1);
                            int khewatnumber = (int.Parse(banumber) * 100) + int.Parse(khewatcode.Trim());
                            namebasejamabanditype = "Khewat";
                            khewatcode = khewatnumber.ToString();
                        }
                        else {
                            // A khewat without "/" keeps its plain number, with no suffix added.
                            khewatcode = khewatcode.Trim();
                        }
                    }
                    
                }
                else
                {
                    // Any entry not carrying the khewat label is handled as a khatauni. The code
                    // is the text between the parentheses with "00" appended. For example, the
                    // khatauni label plus " 7(15)" splits into " 7", "15" and "", so khatonicode
                    // becomes "1500". The entry must contain "(", or index 1 is out of range.
                    namebasejamabanditype = "Khatauni";
                    khatonicode = selectedValue_kkk.Replace(App.GetLabelByKey("khatauni"), "");
                    khatonicode = khatonicode.Split('(', ')')[1].Trim() + "00";
                    khewatcode = "9999";
                    khasracode = "9999";
                }
            }
        }

        /// <summary>
        /// Downloads the report for the name-based selection. It first derives codes from the
        /// owner's stored khewats to check whether this search was already saved. A saved match
        /// leads to a confirmation prompt with the earlier date. Otherwise every entry and a Family
        /// row are saved before the same fetch runs.
        /// </summary>
        private async void btn_downloadpdfnamebased_Clicked(object sender, EventArgs e)
        {
            // The owner's khewats text is read again here rather than taken from the picker, so
            // the lookup below uses the stored entries.
            ownerNamelist = ownerNameDatabase.GetOwnerNameCustom("Select khewats from ownername where name = ?", new string[] { namebaseownername }).ToList();

            if (ownerNamelist.Any())
            {
                
                string ownerkhewats = ownerNamelist.ElementAt(0).khewats;

                string[] khewatsnumber = ownerkhewats.Split(',');
                if (khewatsnumber.Length > 1)
                {
                    // Each pass overwrites the same shared fields. After the loop they hold the
                    // codes of the last comma-separated entry, and the saved-row lookup at the end
                    // of this block uses those.
                    for (int i = 0; i < khewatsnumber.Length; i++)
                    {
                        if (khewatsnumber[i].Contains("("))
                        {
                            namebasejamabanditype = "Khatauni";
                            // A khatauni entry takes the number in parentheses plus "00".
                            // namebasekkkfvalues drops those two characters again, so "7(15)"
                            // gives khatonicode "1500" and KKKF "15".
                            khatonicode = khewatsnumber[i].Split('(', ')')[1].Trim() + "00";
                            khewatcode = "9999";
                            khasracode = "9999";
                            namebasekkkfvalues = khatonicode.Remove(khatonicode.Length - 2);
                        }
                        else if (khewatsnumber[i].Contains("/"))
                        {
                            string banumber = khewatsnumber[i].Split('/')[0].Trim();
                            khewatsnumber[i] = khewatsnumber[i].Substring(khewatsnumber[i].IndexOf("/") + 1);
                            // A "/" entry such as "12/5" becomes 1205. The KKKF value is that
                            // combined number, not the original text.
                            int khewatnumber = (int.Parse(banumber) * 100) + int.Parse(khewatsnumber[i].Trim());
                            namebasejamabanditype = "Khewat";
                            khewatcode = khewatnumber.ToString();
                            khatonicode = "9999";
                            khasracode = "9999";
                            namebasekkkfvalues = khewatcode;
                        }
                        else
                        {
                            namebasejamabanditype = "Khewat";
                            // A plain entry such as " 45" gives khewatcode "4500". The KKKF value
                            // is the entry with spaces removed, "45".
                            khewatcode = khewatsnumber[i].Trim() + "00";
                            khatonicode = "9999";
                            khasracode = "9999";
                            namebasekkkfvalues = khewatsnumber[i].Replace(" ", "");
                        }

                    }
                }
                else
                {
                    string singlekhewat = khewatsnumber[0];
                    if (singlekhewat.Contains("("))
                    {
                        namebasejamabanditype = "Khatauni";
                        khatonicode = khewatsnumber[0].Split('(', ')')[1].Trim() + "00";
                        khewatcode = "9999";
                        khasracode = "9999";
                        namebasekkkfvalues = khatonicode.Remove(khatonicode.Length - 2);
                    }
                    else if (singlekhewat.Contains("/"))
                    {
                        string banumber = singlekhewat.Split('/')[0].Trim();
                        singlekhewat = singlekhewat.Substring(singlekhewat.IndexOf("/") + 1);
                        int khewatnumber = (int.Parse(banumber) * 100) + int.Parse(singlekhewat.Trim());
                        namebasejamabanditype = "Khewat";
                        khewatcode = khewatnumber.ToString();
                        khatonicode = "9999";
                        khasracode = "9999";
                        namebasekkkfvalues = khewatcode;
                    }
                    else
                    {
                        namebasejamabanditype = "Khewat";
                        // Without a comma, the whole khewats text is the single entry. Trimming it
                        // and appending "00" gives the code, and removing the last two characters
                        // restores the plain number for KKKF.
                        khewatcode = ownerkhewats.Trim() + "00";
                        khatonicode = "9999";
                        khasracode = "9999";
                        namebasekkkfvalues = khewatcode.Remove(khewatcode.Length - 2);
                    }

                }
            }

            // The lookup uses the derived KKKF value and type. If the owner row was not found, the
            // fields still hold whatever the picker handler or an earlier call left in them.
            string queryfordelete = " DistrictCode = '" + SqlText(districtcode) + "' and TehsilCode = '" + SqlText(tehsilcode) + "' and VillageCode = '" + SqlText(villagecode) + "' and Jyear = '" + SqlText(jamyear) + "' and KKKF = '" + SqlText(namebasekkkfvalues) + "' and JamabandiType = '" + SqlText(namebasejamabanditype) + "'";
            saveJamabandilist = saveJamabandiDatabase.GetSaveJamabandi("Select * from savejamabandi where " + queryfordelete).ToList();
            
            if (saveJamabandilist.Any())
            {
                stack_savecriteria.IsVisible = true;
                // Shows the stored PortDate of the first matching row in the prompt. Declining
                // ends the handler without any network call.
                string downloaddate = saveJamabandilist.ElementAt(0).PortDate;
                var answer = await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("jamalredydown") + App.GetLabelByKey("on") + downloaddate + "." + App.GetLabelByKey("doyouwan"), App.GetLabelByKey("yes"), App.GetLabelByKey("no"));
                if (answer == true)
                {
                    if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                    {
                        clickedfrom = "P";                        
                        // The codes are derived again from the picker's current entry, so the
                        // fetch uses what the user selected rather than the last stored entry. For
                        // example, the khewat label plus "12/5" becomes "12/500" after "00" is
                        // appended. Dropping the last two characters gives KKKF "12/5", and then
                        // khewatcode becomes 12*100+5 = 1205.
                        string khatas = picker_namebasejambandi.SelectedItem.ToString().Trim();
                        if (khatas.Contains(App.GetLabelByKey("khewat")))
                        {
                            namebasejamabanditype = "Khewat";
                            khewatcode = khatas.Replace(App.GetLabelByKey("khewat"), "").Trim() + "00";
                            khatonicode = "9999";
                            khasracode = "9999";
                            namebasekkkfvalues = khewatcode.Remove(khewatcode.Length - 2);
                            if (namebasekkkfvalues.Contains("/"))
                            {
                                khewatcode = ((int.Parse(namebasekkkfvalues.Split('/')[0]) * 100) + int.Parse(namebasekkkfvalues.Split('/')[1])).ToString();
                            }
                        }
                        else
                        {
                            namebasejamabanditype = "Khatauni";
                            khatonicode = khatas.Replace(App.GetLabelByKey("khatauni"), "").Trim();
                            khatonicode = khatonicode.Split('(', ')')[1].Trim() + "00";
                            khewatcode = "9999";
                            khasracode = "9999";
                            namebasekkkfvalues = khatonicode.Remove(khatonicode.Length - 2);
                        }

                        HitServices hitservices = new HitServices();
                        // The loading overlay is shown only while the view request is awaited. It
                        // is hidden again before any alert appears.
                        Loading_activity.IsVisible = true;
                        lbl_PleaseWait.Text = App.GetLabelByKey("plswait") + "\n" + App.GetLabelByKey("Fetchingjam");
                        // Only a result of 200 counts as success. Any other value shows the
                        // noservice alert.
                        int result = await hitservices.GetViewJamabandi(districtcode, tehsilcode, villagecode, jamyear, namebasejamabanditype, khewatcode, khatonicode, khasracode, namebasekkkfvalues);
                        Loading_activity.IsVisible = false;
                        if (result == 200)
                        {
                            if (clickedfrom.Contains("V"))
                            {
                                await Navigation.PushAsync(new ViewJamabandiPage(districtcode, tehsilcode, villagecode, jamyear, namebasekkkfvalues, namebasejamabanditype));
                            }
                        }
                        else
                        {
                            await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("noservice"), App.GetLabelByKey("close"));
                        }

                        // The PDF address is requested after the view call whatever that call
                        // returned. It uses the same codes, without the KKKF value.
                        await hitservices.GetJamabandiPDFurl(districtcode, tehsilcode, villagecode, jamyear, namebasejamabanditype, khewatcode, khatonicode, khasracode);

                    }
                    else
                    {
                        await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("nointernet"), App.GetLabelByKey("close"));

                    }
                }
                
            }
            else
            {
                // This path handles a search with no saved row. Every entry the owner has is saved
                // before anything is fetched.
                ownerNamelist = ownerNameDatabase.GetOwnerNameCustom("Select khewats from ownername where name = ?", new string[] { namebaseownername }).ToList();

                if (ownerNamelist.Any())
                {
                    string ownerkhewats = ownerNamelist.ElementAt(0).khewats;
                    
                    string[] khewatsnumber = ownerkhewats.Split(',');
                    if (khewatsnumber.Length > 1)
                    {
                        for (int i = 0; i < khewatsnumber.Length; i++)
                        {
                            if (khewatsnumber[i].Contains("("))
                            {
                                namebasejamabanditype = "Khatauni";
                                khatonicode = khewatsnumber[i].Split('(', ')')[1].Trim() + "00";
                                khewatcode = "9999";
                                khasracode = "9999";
                                namebasekkkfvalues = khatonicode.Remove(khatonicode.Length - 2);
                            }
                            else if (khewatsnumber[i].Contains("/"))
                            {
                                string banumber = khewatsnumber[i].Split('/')[0].Trim();
                                khewatsnumber[i] = khewatsnumber[i].Substring(khewatsnumber[i].IndexOf("/") + 1);
                                int khewatnumber = (int.Parse(banumber) * 100) + int.Parse(khewatsnumber[i].Trim());
                                namebasejamabanditype = "Khewat";
                                khewatcode = khewatnumber.ToString();
                                khatonicode = "9999";
                                khasracode = "9999";
                                namebasekkkfvalues = khewatcode;
                            }
                            else
                            {
                                namebasejamabanditype = "Khewat";
                                khewatcode = khewatsnumber[i].Trim() + "00";
                                khatonicode = "9999";
                                khasracode = "9999";
                                namebasekkkfvalues = khewatsnumber[i].Replace(" ", "");
                            }

                            // Clears any earlier row for this entry within the owner's family,
                            // then saves it again with the current codes. The result is one row
                            // per entry, refreshed on each download.
                            deletenamebasedjamabndikk(namebasekkkfvalues, namebasejamabanditype);
                            saveselectionkhewatsnamebased(khewatcode, khatonicode, khasracode, namebasekkkfvalues, namebasejamabanditype);
                            
                        }
                    }
                    else
                    {
                        string singlekhewat = khewatsnumber[0];
                        if (singlekhewat.Contains("("))
                        {
                            namebasejamabanditype = "Khatauni";
                            khatonicode = khewatsnumber[0].Split('(', ')')[1].Trim() + "00";
                            khewatcode = "9999";
                            khasracode = "9999";
                            namebasekkkfvalues = khatonicode.Remove(khatonicode.Length - 2);
                        }
                        else if (singlekhewat.Contains("/"))
                        {
                            string banumber = singlekhewat.Split('/')[0].Trim();
                            singlekhewat = singlekhewat.Substring(singlekhewat.IndexOf("/") + 1);
                            int khewatnumber = (int.Parse(banumber) * 100) + int.Parse(singlekhewat.Trim());
                            namebasejamabanditype = "Khewat";
                            khewatcode = khewatnumber.ToString();
                            khatonicode = "9999";
                            khasracode = "9999";
                            namebasekkkfvalues = khewatcode;
                        }
                        else
                        {
                            namebasejamabanditype = "Khewat";
                            khewatcode = ownerkhewats.Trim() + "00";
                            khatonicode = "9999";
                            khasracode = "9999";
                            namebasekkkfvalues = khewatcode.Remove(khewatcode.Length - 2);
                        }

                        deletenamebasedjamabndikk(namebasekkkfvalues, namebasejamabanditype);
                        saveselectionkhewatsnamebased(khewatcode, khatonicode, khasracode, namebasekkkfvalues, namebasejamabanditype);
                        
                    }



                    // Reuses the query variable for the owner's Family row, keyed by Familyid and
                    // type "Family". The row is removed if present and then inserted fresh with
                    // the owner name and the current time.
                    queryfordelete = " DistrictCode = '" + SqlText(districtcode) + "' and TehsilCode = '" + SqlText(tehsilcode) + "' and VillageCode = '" + SqlText(villagecode) + "' and Jyear = '" + SqlText(jamyear) + "' and KKKF = '" + SqlText(Familyid) + "' and JamabandiType ='Family'";


                    saveJamabandilist = saveJamabandiDatabase.GetSaveJamabandi("Select * from savejamabandi where " + queryfordelete).ToList();
                    if (saveJamabandilist.Any()) {
                        saveJamabandiDatabase.DeleteCustomSaveJamabandi("delete from SaveJamabandi where " + queryfordelete);
                    }
                    
                    SaveJamabandi saveJamabandi = new SaveJamabandi();
                    string di = picker_district.Items[picker_district.SelectedIndex];
                    saveJamabandi.DistrictCode = districtcode;
                    saveJamabandi.DistrictName = di;
                    saveJamabandi.TehsilCode = tehsilcode;
                    saveJamabandi.TehsilName = editor_tehsil.Text;
                    saveJamabandi.VillageCode = villagecode;
                    saveJamabandi.VillageName = editor_Village.Text;
                    saveJamabandi.Jyear = jamyear;
                    saveJamabandi.KKKF = Familyid;
                    saveJamabandi.JamabandiType = "Family";
                    saveJamabandi.Family = Familyid;
                    
                    saveJamabandi.OwnerName = editor_namebaseshajravalues.Text;
                    saveJamabandi.PortDate = DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss");
                    saveJamabandi.searchedthroughpagename = searchedthroughpagename;
                    saveJamabandi.searchedthroughreport = searchedthroughreporttype;
                    saveJamabandi.searchedthroughoption = searchedthroughoptiontype;
                    saveJamabandiDatabase.AddSaveJamabandi(saveJamabandi);
                    





                    // From here the fetch is the same as in the confirmed-redownload branch above.
                    // Codes are derived from the picker's selected entry, the view data is
                    // requested, and then the PDF address is requested.
                    if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                    {
                        clickedfrom = "P";
                        string khatas = picker_namebasejambandi.SelectedItem.ToString().Trim();
                        
                        if (khatas.Contains(App.GetLabelByKey("khewat")))
                        {
                            namebasejamabanditype = "Khewat";
                            khewatcode = khatas.Replace(App.GetLabelByKey("khewat"), "").Trim() + "00";
                            khatonicode = "9999";
                            khasracode = "9999";
                            namebasekkkfvalues = khewatcode.Remove(khewatcode.Length - 2);
                            if (namebasekkkfvalues.Contains("/"))
                            {
                                khewatcode = ((int.Parse(namebasekkkfvalues.Split('/')[0]) * 100) + int.Parse(namebasekkkfvalues.Split('/')[1])).ToString();
                            }
                        }
                        else
                        {
                            namebasejamabanditype = "Khatauni";
                            khatonicode = khatas.Replace(App.GetLabelByKey("khatauni"), "").Trim();
                            khatonicode = khatonicode.Split('(', ')')[1].Trim() + "00";
                            khewatcode = "9999";
                            khasracode = "9999";
                            namebasekkkfvalues = khatonicode.Remove(khatonicode.Length - 2);
                        }

                        HitServices hitservices = new HitServices();
                        Loading_activity.IsVisible = true;
                        lbl_PleaseWait.Text = App.GetLabelByKey("plswait") + "\n" + App.GetLabelByKey("Fetchingjam");
                        int result = await hitservices.GetViewJamabandi(districtcode, tehsilcode, villagecode, jamyear, namebasejamabanditype, khewatcode, khatonicode, khasracode, namebasekkkfvalues);
                        Loading_activity.IsVisible = false;
                        if (result == 200)
                        {
                            if (clickedfrom.Contains("V"))
                            {
                                await Navigation.PushAsync(new ViewJamabandiPage(districtcode, tehsilcode, villagecode, jamyear, namebasekkkfvalues, namebasejamabanditype));
                            }
                        }
                        else
                        {
                            await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("noservice"), App.GetLabelByKey("close"));
                        }

                        await hitservices.GetJamabandiPDFurl(districtcode, tehsilcode, villagecode, jamyear, namebasejamabanditype, khewatcode, khatonicode, khasracode);

                    }
                    else
                    {
                        await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("nointernet"), App.GetLabelByKey("close"));

                    }
                }
            }





        }

        /// <summary>
        /// Deletes saved rows for one KKKF value and type at the current location and year,
        /// restricted to the current Familyid. The preceding select also leaves its result in
        /// saveJamabandilist, and the delete runs only when that select found rows.
        /// </summary>
        private void deletenamebasedjamabndikk(string kkk,string jamtype) {
            string queryfordelete = " DistrictCode = '" + SqlText(districtcode) + "' and TehsilCode = '" + SqlText(tehsilcode) + "' and VillageCode = '" + SqlText(villagecode) + "' and Jyear = '" + SqlText(jamyear) + "' and KKKF = '" + SqlText(kkk) + "' and JamabandiType = '" + SqlText(jamtype) + "' and Family ='" + SqlText(Familyid) + "'";

            saveJamabandilist = saveJamabandiDatabase.GetSaveJamabandi("Select * from savejamabandi where " + queryfordelete).ToList();
            if (saveJamabandilist.Any()) {
                saveJamabandiDatabase.DeleteCustomSaveJamabandi("delete from SaveJamabandi where " + queryfordelete);
            }   
        }
    }
}
