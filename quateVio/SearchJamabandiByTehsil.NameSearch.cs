/*
 * Searches land records by owner name within a tehsil, then views, downloads or saves a chosen
 * owner's khewat and khatauni entries. A search validates the tehsil and name, calls the web
 * service, and on a 200 result lists rows read back from the local searchByTehsil table. Tapping a
 * row copies its village, year, family and name into page fields and splits its comma-separated
 * khewats into a popup list. The pdf, view and save handlers parse an entry into a type and codes
 * and write selections to SaveJamabandi, so a name row must be tapped first and a district
 * selected.
 */
using quateVio.Models;
using quateVio.WebApi;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace quateVio
{
    public partial class SearchJamabandiByTehsil : ContentPage
    {
        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal, e.g. O'Neil
        /// becomes O''Neil; a null value stays null and concatenates as empty text.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// Loads the year list only while nothing is selected, so focusing again after a choice
        /// does not refetch. Years are read from the local table once the service call returns 200;
        /// any other result leaves the picker unchanged and shows no message.
        /// </summary>
        private async void picker_jyear_Focused(object sender, FocusEventArgs e)
        {
            if (picker_jyear.SelectedIndex == -1)
            {
                // check whether device is connected to network or not via wifi or mobile data
                var current = Connectivity.NetworkAccess;
                if (current == NetworkAccess.Internet)
                {

                    HitServices service = new HitServices();
                    var result = await service.GetJamYear(districtcode, tehsilcode, villagecode);
                    Loading_activity.IsVisible = false;
                    if (result == 200)
                    {
                        // distinct removes repeated years, and the descending order puts the
                        // latest year at index 0.
                        jamabandiYearMasterslist = jamabandiYearMasterDatabase.GetJamabandiYearMaster("select distinct jyear from jamabandiYearMaster order by jyear desc").ToList();
                        if (jamabandiYearMasterslist.Any())
                        {
                            picker_jyear.ItemsSource = jamabandiYearMasterslist;
                            picker_jyear.ItemDisplayBinding = new Binding("jyear");
                            // Setting the index raises SelectedIndexChanged, which stores that
                            // first, latest year in jamabandiyear.
                            picker_jyear.SelectedIndex = 0;
                        }
                        else
                        {
                            Loading_activity.IsVisible = false;
                            await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("jamnotavail"), App.GetLabelByKey("close"));

                        }
                    }

                }
                else
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("nointernet"), App.GetLabelByKey("close"));

                }
            }
        }
        /// <summary>
        /// The picker index maps directly into jamabandiYearMasterslist because that list is the
        /// ItemsSource; index -1, a cleared selection, resets the year to an empty string.
        /// </summary>
        private void picker_jyear_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (picker_jyear.SelectedIndex == -1)
            {
                jamabandiyear = "";
            }
            else
            {
                jamabandiyear = jamabandiYearMasterslist.ElementAt(picker_jyear.SelectedIndex).jyear;

            }
        }

        private void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            // Replacing MainPage with a fresh NavigationPage discards this page and its whole
            // navigation stack instead of popping back.
            Application.Current.MainPage = new NavigationPage(new MainPage())
            {
                BarBackgroundColor = Color.FromHex("#598cc3"),
                BarTextColor = Color.WhiteSmoke
            };
        }

        private void popuptehsilCancel_Clicked(object sender, EventArgs e)
        {
            popuptehsil.IsVisible = false;
        }

        private void popupvillageCancel_Clicked(object sender, EventArgs e)
        {
            popupvillage.IsVisible = false;
        }

        /// <summary>
        /// Runs the owner-name search once validation passes. rbvalue carries the match mode sent
        /// to the service: 1 for start, 2 for end, 3 for anywhere. If no radio button is checked,
        /// the previous rbvalue is reused.
        /// </summary>
        private async void btn_searchbyname_Clicked(object sender, EventArgs e)
        {
            if (await checkvalidationName())
            {
                if (rb_anywhere.IsChecked)
                {
                    rbvalue = 3;
                }
                else if (rb_start.IsChecked)
                {
                    rbvalue = 1;
                }
                else if (rb_end.IsChecked)
                {
                    rbvalue = 2;
                }
                // check whether device is connected to network or not via wifi or mobile data
                var current = Connectivity.NetworkAccess;
                if (current == NetworkAccess.Internet)
                {
                    Loading_activity.IsVisible = true;
                    // The overlay stays visible until the service call returns, whatever its
                    // result.
                    lbl_PleaseWait.Text = App.GetLabelByKey("plswait") + "\n" + App.GetLabelByKey("fetchowner");
                    HitServices service = new HitServices();
                    // The service result is only a status code; the rows themselves are read
                    // afterwards from the local searchByTehsil table.
                    var result = await service.GetOwnerByName(rbvalue,districtcode, tehsilcode, villagecode, jamabandiyear, entry_name.Text);
                    Loading_activity.IsVisible = false;
                    if (result == 200)
                    {
                        grid_labels.IsVisible = true;
                        lbl_Villagelist.Text = App.GetLabelByKey("village");
                        lbl_Yearlist.Text = App.GetLabelByKey("year");
                        lbl_Names.Text = App.GetLabelByKey("name");
                        lbl_Khewats.Text = App.GetLabelByKey("khewats");
                        // Reads every row of searchByTehsil and adds the localized view and pdf
                        // captions as constant columns so each list row can bind them; the
                        // captions are escaped because they sit inside quoted literals.
                        string sql_Query = "Select JYear,VillCode,VillName,family,khewats,name,owner,'"+EscapeSql(App.GetLabelByKey("view")) +"' as lblview,'"+EscapeSql(App.GetLabelByKey("pdf"))+"' as lblpdf from searchByTehsil ";
                        searchByTehsilslist = searchByTehsilDatabase.GetSearchByTehsil(sql_Query).ToList();
                        if (searchByTehsilslist.Any())
                        {
        
                            listview_namelist.ItemsSource = searchByTehsilslist;
                            listview_namelist.IsVisible = true;
                        }
                        else
                        {
                            listview_namelist.IsVisible = false;
                            // An empty table after a 200 result is reported as no records found,
                            // and the list is hidden.
                            await DisplayAlert(App.Apptitle, App.GetLabelByKey("norecfndvalues"), App.GetLabelByKey("close"));
                        }



                    }

                }

                else
                {
                    await DisplayAlert(App.Apptitle, App.GetLabelByKey("nointernet"), App.GetLabelByKey("close"));

                }
            }




        }
       
        /// <summary>
        /// Returns true only when the tehsil editor has text and the name has at least three
        /// characters. Each failure shows an alert and moves focus to that field, and any exception
        /// is shown as an alert and counts as invalid.
        /// </summary>
        private async Task<bool> checkvalidationName()
        {
            try
            {
                if (String.IsNullOrEmpty(editor_tehsil.Text))
                {
                    await DisplayAlert(App.Apptitle, App.GetLabelByKey("selecttehsil"), App.GetLabelByKey("close"));
                    editor_tehsil.Focus();
                    return false;
                }
                else
                {
                    if (editor_tehsil.Text.Length == 0)
                    {
                        await DisplayAlert(App.Apptitle, App.GetLabelByKey("selecttehsil"), App.GetLabelByKey("close"));
                        editor_tehsil.Focus();
                        return false;
                    }

                }
                if (String.IsNullOrEmpty(entry_name.Text))
                {
                    await DisplayAlert(App.Apptitle, App.GetLabelByKey("minnamehint"), App.GetLabelByKey("close"));

                    entry_name.Focus();
                    return false;
                }
                else
                {
                    if (entry_name.Text.Length == 0)
                    {
                        await DisplayAlert(App.Apptitle, App.GetLabelByKey("minnamehint"), App.GetLabelByKey("close"));

                        entry_name.Focus();
                        return false;

                    }
                    else
                    {
                        if (entry_name.Text.Length < 3)
                        {
                            await DisplayAlert(App.Apptitle, App.GetLabelByKey("minnamehint"), App.GetLabelByKey("close"));

                            entry_name.Focus();
                            return false;

                        }
                    }


                }
            }
            catch(Exception ex)
            {
                await DisplayAlert(App.Apptitle, ex.Message, App.GetLabelByKey("close"));
                               
                return false;

            }
                
                return true;
            

        }

        /// <summary>
        /// Copies the tapped owner's village, year, family id and name into page fields that the
        /// view, pdf and save handlers read later, then builds one popup row per comma-separated
        /// khewats entry. Entries containing both brackets are shown under the khatauni label and
        /// the rest under the khewat label, e.g. '12/3, (45)' gives a khewat row for 12/3 and a
        /// khatauni row for (45).
        /// </summary>
        private void listview_namelist_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            popupkhewatkhatauni.IsVisible = true;
             btn_savecriteria.IsVisible = true;

            // The list is bound to SearchByTehsil rows; an item of any other type would give null
            // here.
            var selectedItem = e.Item as SearchByTehsil;
            var selectedkhewats = selectedItem.khewats;
            villagecode = selectedItem.VillCode;
            VillageName = selectedItem.VillName;
            jamyear = selectedItem.JYear;
            familyid = selectedItem.family;
            ownername = selectedItem.name;
            List<SearchByTehsil> khewatkhatauni = new List<SearchByTehsil>();
            string[] khewatsnumber = selectedkhewats.Split(',');
            // With no comma the split yields a single element, handled by the else branch; only
            // the multi-entry khewat branch trims its entries.
            if (khewatsnumber.Length > 1 )
            {
                for (int i = 0; i < khewatsnumber.Length; i++)
                {
                    SearchByTehsil khkh = new SearchByTehsil();
                    if (khewatsnumber[i].Contains("(") && khewatsnumber[i].Contains(")"))
                    {
                        khkh.khewats = App.GetLabelByKey("khatauni")+"  "+khewatsnumber[i];
                        khkh.lblpdf = App.GetLabelByKey("pdf");
                        khkh.lblview = App.GetLabelByKey("view");
                    }
                    else
                    {
                        khkh.khewats = App.GetLabelByKey("khewat") + "  " + khewatsnumber[i].Trim();
                        khkh.lblpdf = App.GetLabelByKey("pdf");
                        khkh.lblview = App.GetLabelByKey("view");
                    }
                    khewatkhatauni.Add(khkh);
                }
            }
            else
            {
                SearchByTehsil khkh = new SearchByTehsil();
                string singlekhewat = khewatsnumber[0];
                if (singlekhewat.Contains("(") && singlekhewat.Contains(")"))
                {
                    khkh.khewats = App.GetLabelByKey("khatauni") + "  " + singlekhewat ;
                    khkh.lblpdf = App.GetLabelByKey("pdf");
                    khkh.lblview = App.GetLabelByKey("view");
                }
                else
                {
                    khkh.khewats = App.GetLabelByKey("khewat") + "  " + singlekhewat;
                    khkh.lblpdf = App.GetLabelByKey("pdf");
                    khkh.lblview = App.GetLabelByKey("view");
                }
                khewatkhatauni.Add(khkh);
            }
            listview_khewatkhatauni.ItemsSource= khewatkhatauni;
        }

        /// <summary>
        /// Turns a tapped entry back into codes by removing the localized labels from the item's
        /// text. A slash marks a khewat with a combined code, a bracket marks a khatauni, and
        /// anything else is a plain khewat, e.g. '7' gives code 700 and kkkf 7. The codes not used
        /// by the chosen type are set to 9999.
        /// </summary>
        private void listview_khewatkhatauni_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var khewatkhatauni = e.Item;

            selectedvalue = khewatkhatauni.ToString().Replace(App.GetLabelByKey("khewat"), "").Replace(App.GetLabelByKey("khatauni"), "").Trim();
         
            if (selectedvalue.Contains("/") == true)
            {
                var first = selectedvalue.Split('/')[0].Trim();
                // Everything after the first slash becomes the second number, and it is trimmed
                // before parsing.
                selectedvalue = selectedvalue.Substring(selectedvalue.IndexOf('/') + 1);
                // e.g. '12/3' gives 12*100+3 = 1203, used as both khewatcode and kkkf; int.Parse
                // throws if either part is not a number.
                var last = int.Parse(first) * 100 + int.Parse(selectedvalue.Trim());
                jamabanditype = "Khewat";
                khewatcode = last.ToString();
                khatonicode = "9999";
                khasracode = "9999";
                kkkf = last.ToString();
            }
            else if (selectedvalue.Contains("(") == true)
            {
                jamabanditype = "Khatauni";
                khewatcode = "9999";
                // Splitting '(45)' on both brackets yields '', '45' and '', so element 1 is the
                // number between them, giving code 4500 and kkkf 45.
                khatonicode = selectedvalue.Split('(', ')')[1].Trim() + "00";
                khasracode = "9999";
                kkkf = selectedvalue.Split('(', ')')[1].Trim();
            }
            else
            {
                jamabanditype = "Khewat";
                khewatcode = selectedvalue.Trim() + "00";
                khatonicode = "9999";
                khasracode = "9999";
                kkkf = selectedvalue;
            }

            

        }

        private void popupkhewatkhatauniCancel_Clicked(object sender, EventArgs e)
        {
            popupkhewatkhatauni.IsVisible = false;
        }

        /// <summary>
        /// Parses the button's CommandParameter with the same rules as the popup tap, records the
        /// selection through saveselection, then asks the service for the PDF; the call's result is
        /// not inspected here.
        /// </summary>
        private async void img_pdf_Clicked(object sender, EventArgs e)
        {
            var khewatkhatauni = ((ImageButton)sender).CommandParameter;

            selectedvalue = khewatkhatauni.ToString().Replace(App.GetLabelByKey("khewat"), "").Replace(App.GetLabelByKey("khatauni"), "").Trim();

            if (selectedvalue.Contains("/") == true)
            {
                var first = selectedvalue.Split('/')[0].Trim();
                selectedvalue = selectedvalue.Substring(selectedvalue.IndexOf('/') + 1);
                var last = int.Parse(first) * 100 + int.Parse(selectedvalue.Trim());
                jamabanditype = "Khewat";
                khewatcode = last.ToString();
                khatonicode = "9999";
                khasracode = "9999";
                kkkf = last.ToString();
            }
            else if (selectedvalue.Contains("(") == true)
            {
                jamabanditype = "Khatauni";
                khewatcode = "9999";
                khatonicode = selectedvalue.Split('(', ')')[1].Trim() + "00";
                khasracode = "9999";
                kkkf = selectedvalue.Split('(', ')')[1].Trim();
            }
            else
            {
                jamabanditype = "Khewat";
                khewatcode = selectedvalue.Trim() + "00";
                khatonicode = "9999";
                khasracode = "9999";
                kkkf = selectedvalue;
            }
            // The selection is stored before the network check, so it is kept even when the device
            // turns out to be offline.
            saveselection();

            // check whether device is connected to network or not via wifi or mobile data
            var current = Connectivity.NetworkAccess;
            if (current == NetworkAccess.Internet)
            {
                HitServices service = new HitServices();
                // Sends the codes just parsed together with the village and year copied when the
                // name row was tapped.
                await service.GetJamabandiPDFurl(districtcode, tehsilcode, villagecode, jamyear, jamabanditype, khewatcode, khatonicode, khasracode);

                Loading_activity.IsVisible = false;
            }
            else
            {
                await DisplayAlert(App.Apptitle, App.GetLabelByKey("nointernet"), App.GetLabelByKey("close"));

            }

        }

        /// <summary>
        /// Parses the entry like the pdf handler, then decides between reopening a stored copy and
        /// fetching again. A stored copy counts only if both savejamabandi and viewjamabandi have
        /// rows for the same six key fields; the user then chooses. In every other case the
        /// selection is saved and the jamabandi fetched, and the page opens only on a 200 result.
        /// </summary>
        private async void img_view_Clicked(object sender, EventArgs e)
        {
            var khewatkhatauni = ((ImageButton)sender).CommandParameter;

            selectedvalue = khewatkhatauni.ToString().Replace(App.GetLabelByKey("khewat"), "").Replace(App.GetLabelByKey("khatauni"), "").Trim();

            if (selectedvalue.Contains("/") == true)
            {
                var first = selectedvalue.Split('/')[0].Trim();
                selectedvalue = selectedvalue.Substring(selectedvalue.IndexOf('/') + 1);
                var last = int.Parse(first) * 100 + int.Parse(selectedvalue.Trim());
                jamabanditype = "Khewat";
                khewatcode = last.ToString();
                khatonicode = "9999";
                khasracode = "9999";
                kkkf = last.ToString();
            }
            else if (selectedvalue.Contains("(") == true)
            {
                jamabanditype = "Khatauni";
                khewatcode = "9999";
                khatonicode = selectedvalue.Split('(', ')')[1].Trim() + "00";
                khasracode = "9999";
                kkkf = selectedvalue.Split('(', ')')[1].Trim();
            }
            else
            {
                jamabanditype = "Khewat";
                khewatcode = selectedvalue.Trim() + "00";
                khatonicode = "9999";
                khasracode = "9999";
                kkkf = selectedvalue;
            }
            HitServices service = new HitServices();
            // Shared WHERE clause for both lookup tables, keyed on the six fields that identify
            // one downloaded record.
            string sql_Query1 = " DistrictCode = '" + EscapeSql(districtcode)
                 + "' and TehsilCode = '" + EscapeSql(tehsilcode)
                 + "' and VillageCode = '" + EscapeSql(villagecode)
                 + "' and Jyear = '" + EscapeSql(jamyear)
                 + "' and KKKF = '" + EscapeSql(kkkf)
                 + "' and JamabandiType = '" + EscapeSql(jamabanditype) + "'";

            ViewJamabandiDatabase viewJamabandiDatabase = new ViewJamabandiDatabase();

            string sql_Query3 = "Select * from savejamabandi where " + sql_Query1;
            // saveJamabandiDatabase is a page field, while the view table is read through the new
            // ViewJamabandiDatabase instance created above.
            List<SaveJamabandi> saveJamabandilist = saveJamabandiDatabase.GetSaveJamabandi(sql_Query3).ToList();

            if (saveJamabandilist.Any())
            {
                string sql_Query2 = "Select * from viewjamabandi where " + sql_Query1;
                List<ViewJamabandi> viewjamabandilist = viewJamabandiDatabase.GetViewJamabandi(sql_Query2).ToList();

                if (viewjamabandilist.Any())
                {
                    // The first saved row's PortDate tells the user when the copy was stored.
                    string portdate = saveJamabandilist.ElementAt(0).PortDate;
                    var answer = await DisplayAlert(App.Apptitle, "Jamabandi Already Downloaded under 'Saved Records' on " + portdate + " .Do you want to download again!", "Yes", "No");
                    // Choosing No opens the stored copy directly, so this path makes no network
                    // call.
                    if (!answer)
                    {
                        await Navigation.PushAsync(new ViewJamabandiPage(districtcode, tehsilcode, villagecode, jamyear, kkkf, jamabanditype));

                    }
                    else
                    {
                        // Choosing Yes rewrites the saved selection before the refetch, which also
                        // renews its PortDate.
                        saveselection();

                        // check whether device is connected to network or not via wifi or mobile data
                        var current = Connectivity.NetworkAccess;
                        if (current == NetworkAccess.Internet)
                        {

                            Loading_activity.IsVisible = true;
                            lbl_PleaseWait.Text = App.GetLabelByKey("plswait") + "\n" + App.GetLabelByKey("Fetchingjam");
                            var result = await service.GetViewJamabandi(districtcode, tehsilcode, villagecode, jamyear, jamabanditype, khewatcode, khatonicode, khasracode, kkkf);
                            Loading_activity.IsVisible = false;
                            if (result == 200)
                            {
                                await Navigation.PushAsync(new ViewJamabandiPage(districtcode, tehsilcode, villagecode, jamyear, kkkf, jamabanditype));

                            }
                            else
                            {
                                await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("noservice"), App.GetLabelByKey("close"));


                            }


                        }

                        else
                        {
                            await DisplayAlert(App.Apptitle, "No Internet Connection Found", "Close");

                        }

                    }
                }
                else
                {
                    // A saved selection without matching view rows is handled like a first
                    // download.
                    saveselection();

                    // check whether device is connected to network or not via wifi or mobile data
                    var current = Connectivity.NetworkAccess;
                    if (current == NetworkAccess.Internet)
                    {

                        Loading_activity.IsVisible = true;
                        lbl_PleaseWait.Text = App.GetLabelByKey("plswait") + "\n" + App.GetLabelByKey("Fetchingjam");
                        var result = await service.GetViewJamabandi(districtcode, tehsilcode, villagecode, jamyear, jamabanditype, khewatcode, khatonicode, khasracode, kkkf);
                        Loading_activity.IsVisible = false;
                        if (result == 200)
                        {
                            await Navigation.PushAsync(new ViewJamabandiPage(districtcode, tehsilcode, villagecode, jamyear, kkkf, jamabanditype));

                        }
                        else
                        {
                            await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("noservice"), App.GetLabelByKey("close"));

                        }

                    }

                    else
                    {
                        await DisplayAlert(App.Apptitle, App.GetLabelByKey("nointernet"), App.GetLabelByKey("close"));

                    }
                }


            }
            else
            {
                saveselection();

                // check whether device is connected to network or not via wifi or mobile data
                var current = Connectivity.NetworkAccess;
                if (current == NetworkAccess.Internet)
                {

                    Loading_activity.IsVisible = true;
                    lbl_PleaseWait.Text = App.GetLabelByKey("plswait") + "\n" + App.GetLabelByKey("Fetchingjam");
                    var result = await service.GetViewJamabandi(districtcode, tehsilcode, villagecode, jamyear, jamabanditype, khewatcode, khatonicode, khasracode, kkkf);
                    Loading_activity.IsVisible = false;
                    if (result == 200)
                    {
                        await Navigation.PushAsync(new ViewJamabandiPage(districtcode, tehsilcode, villagecode, jamyear, kkkf, jamabanditype));

                    }
                    else
                    {
                        await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("noservice"), App.GetLabelByKey("close"));

                    }

                }

                else
                {
                    await DisplayAlert(App.Apptitle, App.GetLabelByKey("nointernet"), App.GetLabelByKey("close"));

                }
            }
            


        }

        /// <summary>
        /// Stores the current selection as two SaveJamabandi rows: one for the khewat or khatauni
        /// itself and one Family row whose KKKF and Family hold the family id. Only the entry row
        /// is deleted beforehand. Reading picker_district.Items with SelectedIndex -1 would throw,
        /// so a district must be selected before this runs.
        /// </summary>
        private void saveselection()
        {
            string sql_Query1 = " DistrictCode = '" + EscapeSql(districtcode)
                 + "' and TehsilCode = '" + EscapeSql(tehsilcode)
                 + "' and VillageCode = '" + EscapeSql(villagecode)
                 + "' and Jyear = '" + EscapeSql(jamyear)
                 + "' and KKKF = '" + EscapeSql(kkkf)
                 + "' and JamabandiType = '" + EscapeSql(jamabanditype) + "'";
            // Removes any earlier row for this exact selection, so viewing the same entry again
            // leaves one entry row.
            string sql_Query_Delete = "delete from SaveJamabandi where " + sql_Query1;
            saveJamabandiDatabase.DeleteCustomSaveJamabandi(sql_Query_Delete);


            // These page fields are set here and are also read by btn_savecriteria_Clicked and
            // saveselectionkhewatsnamebased, which do not set them themselves.
            searchedthroughpagename = "Tehsil";
            searchedthroughreporttype = "Jamabandi";
            searchedthroughoptiontype = "Name";
            SaveJamabandi item = new SaveJamabandi();
            var districtName = picker_district.Items[picker_district.SelectedIndex];
            item.DistrictCode = districtcode;
            item.DistrictName = districtName;
            item.TehsilCode = tehsilcode;
            item.TehsilName = editor_tehsil.Text;
            item.VillageCode = villagecode;
            item.VillageName = VillageName;
            item.Jyear = jamyear;
            item.KhewatCode = khewatcode;
            item.KhatauniCode = khatonicode;
            item.KhasraCode = khasracode;
            item.KKKF = kkkf;
            item.JamabandiType = jamabanditype;
            item.searchedthroughpagename = searchedthroughpagename;
            item.searchedthroughreport = searchedthroughreporttype;
            item.searchedthroughoption = searchedthroughoptiontype;
            // PortDate is local time as day-month-year with a 24-hour clock, stored as text; the
            // view handler shows it back to the user.
            item.PortDate = DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss");
            saveJamabandiDatabase.AddSaveJamabandi(item);


            // The second row groups the selection under the owner's family, so its khewat,
            // khatauni and khasra codes are empty.
            SaveJamabandi item1 = new SaveJamabandi();
            districtName = picker_district.Items[picker_district.SelectedIndex];
            item1.DistrictCode = districtcode;
            item1.DistrictName = districtName;
            item1.TehsilCode = tehsilcode;
            item1.TehsilName = editor_tehsil.Text;
            item1.VillageCode = villagecode;
            item1.VillageName = VillageName;
            item1.Jyear = jamyear;
            item1.KhewatCode = "";
            item1.KhatauniCode = "";
            item1.KhasraCode = "";
            item1.KKKF = familyid;
            item1.JamabandiType = "Family";
            item1.Family = familyid;
            item1.OwnerName = ownername;
            item1.searchedthroughpagename = searchedthroughpagename;
            item1.searchedthroughreport = searchedthroughreporttype;
            item1.searchedthroughoption = searchedthroughoptiontype;
            item1.PortDate = DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss");
            saveJamabandiDatabase.AddSaveJamabandi(item1);
        }

        /// <summary>
        /// Saves every khewats entry of the tapped owner. Unlike the tap handlers, a '(' alone
        /// marks a khatauni and is tested before '/'. For each entry, earlier rows for that entry
        /// and for the family are removed before a new row is added, and one Family row is added at
        /// the end.
        /// </summary>
        private void btn_savecriteria_Clicked(object sender, EventArgs e)
        {
            string sql_Query1 = "Select khewats from searchByTehsil where family='"+EscapeSql(familyid)+ "' and name ='" + EscapeSql(ownername) + "'";
            // The entries are read again from searchByTehsil by family and name, taking the first
            // match; ElementAt(0) throws if none is found.
            var khewats = searchByTehsilDatabase.GetSearchByTehsil(sql_Query1).ToList().ElementAt(0).khewats;
            string[] khewatsnumber = khewats.Split(',');

            if (khewatsnumber.Length > 1)
            {
                for (int i = 0; i < khewatsnumber.Length; i++)
                {
                    if (khewatsnumber[i].Contains("("))
                    {
                        jamabanditype = "Khatauni";
                        // e.g. ' (45)' yields khatonicode 4500 and kkkf 45.
                        khatonicode = khewatsnumber[i].Split('(', ')')[1].Trim() + "00";
                        khewatcode = "9999";
                        khasracode = "9999";
                        kkkf = khewatsnumber[i].Split('(', ')')[1].Trim();
                    }
                    else if (khewatsnumber[i].Contains("/"))
                    {
                        var first = khewatsnumber[i].Split('/')[0].Trim();
                        khewatsnumber[i] = khewatsnumber[i].Substring(khewatsnumber[i].IndexOf('/') + 1);
                        var last = int.Parse(first) * 100 + int.Parse(khewatsnumber[i].Trim());
                        jamabanditype = "Khewat";
                        khewatcode = last.ToString();
                        khatonicode = "9999";
                        khasracode = "9999";
                        kkkf = last.ToString();
                    }
                    else
                    {
                        jamabanditype = "Khewat";
                        khewatcode = khewatsnumber[i].Trim() + "00";
                        khatonicode = "9999";
                        khasracode = "9999";
                        // For a plain khewat, kkkf is the entry with all spaces removed, e.g. ' 7'
                        // gives kkkf 7 and code 700.
                        kkkf = khewatsnumber[i].Replace(" ", "");
                    }

                    // Delete runs before save for each entry, so saving the same criteria again
                    // replaces these rows instead of adding copies.
                    deletenamebasedjamabndikk(kkkf,jamabanditype);
                    saveselectionkhewatsnamebased(khewatcode, khatonicode, khasracode, kkkf, jamabanditype);
                }
            }
            else
            {
                var singlekhewat = khewatsnumber[0];
                if (singlekhewat.Contains("("))
                {
                    jamabanditype = "Khatauni";
                    khatonicode = khewatsnumber[0].Split('(', ')')[1].Trim() + "00";
                    khewatcode = "9999";
                    khasracode = "9999";
                    // Dropping the last two characters strips the appended 00, so kkkf is the
                    // bracketed number again, e.g. 4500 back to 45.
                    kkkf=khatonicode.Remove(khatonicode.Length - 2);
                }
                else if (singlekhewat.Contains("/"))
                {
                    var first = singlekhewat.Split('/')[0].Trim();
                    singlekhewat = singlekhewat.Substring(singlekhewat.IndexOf('/') + 1);
                    var last = int.Parse(first) * 100 + int.Parse(singlekhewat.Trim());
                    jamabanditype = "Khewat";
                    khewatcode = last.ToString();
                    khatonicode = "9999";
                    khasracode = "9999";
                    // For a slash entry kkkf equals the combined code, e.g. '12/3' gives 1203 for
                    // both.
                    kkkf = khewatcode;
                }
                else
                {
                    jamabanditype = "Khewat";
                    // With a single entry the whole khewats string is used, e.g. '7' gives code
                    // 700 and kkkf 7 after the 00 is removed.
                    khewatcode = khewats.Trim() + "00";
                    khatonicode = "9999";
                    khasracode = "9999";
                    kkkf = khewatcode.Remove(khewatcode.Length - 2);
                }
                deletenamebasedjamabndikk(kkkf, jamabanditype);
                saveselectionkhewatsnamebased(khewatcode, khatonicode, khasracode, kkkf, jamabanditype);
            }

            // Each entry's delete has already removed the earlier Family row for this family id,
            // so this row replaces it.
            SaveJamabandi item1 = new SaveJamabandi();
            var districtName = picker_district.Items[picker_district.SelectedIndex];
            item1.DistrictCode = districtcode;
            item1.DistrictName = districtName;
            item1.TehsilCode = tehsilcode;
            item1.TehsilName = editor_tehsil.Text;
            item1.VillageCode = villagecode;
            item1.VillageName = VillageName;
            item1.Jyear = jamyear;
            item1.KhewatCode = "";
            item1.KhatauniCode = "";
            item1.KhasraCode = "";
            item1.KKKF = familyid;
            item1.JamabandiType = "Family";
            item1.Family = familyid;
            item1.OwnerName = ownername;
            item1.searchedthroughpagename = searchedthroughpagename;
            item1.searchedthroughreport = searchedthroughreporttype;
            item1.searchedthroughoption = searchedthroughoptiontype;
            item1.PortDate = DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss");
            saveJamabandiDatabase.AddSaveJamabandi(item1);

            btn_savecriteria.IsVisible = true;
            popupkhewatkhatauniCancel.HorizontalOptions = LayoutOptions.FillAndExpand;

            // The alert is not awaited, so the handler returns while it is still showing.
            DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("criteriasuccess"), App.GetLabelByKey("close"));

        }

        /// <summary>
        /// Clears earlier saved rows before a name-based save: the entry row matching the six key
        /// fields plus this family, and the Family row for the same family id.
        /// </summary>
        private void deletenamebasedjamabndikk(string kkk,string jamtype)
        {
            string sql_Query1 = " DistrictCode = '" + EscapeSql(districtcode)
                + "' and TehsilCode = '" + EscapeSql(tehsilcode)
                + "' and VillageCode = '" + EscapeSql(villagecode)
                + "' and Jyear = '" + EscapeSql(jamyear)
                + "' and KKKF = '" + EscapeSql(kkk)
                + "' and JamabandiType = '" + EscapeSql(jamtype) 
                + "' and Family ='" + EscapeSql(familyid) + "'";
            // The existence check only decides whether the delete statement is issued.
            string sql_Query_Current = "Select * from savejamabandi where " + sql_Query1;
            if (saveJamabandiDatabase.GetSaveJamabandi(sql_Query_Current).ToList().Any())
            {
                string sql_Query_Delete = "delete from SaveJamabandi where " + sql_Query1;
                saveJamabandiDatabase.DeleteCustomSaveJamabandi(sql_Query_Delete);
            }
            // This clause targets the Family row, whose KKKF holds the family id instead of an
            // entry code.
            string sql_Query2 = " DistrictCode = '" + EscapeSql(districtcode)
     + "' and TehsilCode = '" + EscapeSql(tehsilcode)
     + "' and VillageCode = '" + EscapeSql(villagecode)
     + "' and Jyear = '" + EscapeSql(jamyear)
     + "' and KKKF = '" + EscapeSql(familyid)
     + "' and JamabandiType ='Family'";
            string sql_Query_Current2 = "Select * from savejamabandi where " + sql_Query2;
            if (saveJamabandiDatabase.GetSaveJamabandi(sql_Query_Current2).ToList().Any())
            {
                string sql_Query_Delete = "delete from SaveJamabandi where " + sql_Query2;
                saveJamabandiDatabase.DeleteCustomSaveJamabandi(sql_Query_Delete);
            }
        }

        /// <summary>
        /// Replaces the saved row for one entry: deletes any row with the same key fields and
        /// family, then adds a new one. Unlike the entry row written by saveselection, this one
        /// carries the family id and owner name.
        /// </summary>
        private void saveselectionkhewatsnamebased(string khewats, string khatoni ,string khasra,string kkk,string jamtype)
        {
            string sql_Query1 = " DistrictCode = '" + EscapeSql(districtcode)
              + "' and TehsilCode = '" + EscapeSql(tehsilcode)
              + "' and VillageCode = '" + EscapeSql(villagecode)
              + "' and Jyear = '" + EscapeSql(jamyear)
              + "' and KKKF = '" + EscapeSql(kkk)
              + "' and JamabandiType = '" + EscapeSql(jamtype)
              + "' and Family ='" + EscapeSql(familyid) + "'";
            string sql_Query_Delete = "delete from SaveJamabandi where " + sql_Query1;
            saveJamabandiDatabase.DeleteCustomSaveJamabandi(sql_Query_Delete);
            


            SaveJamabandi item1 = new SaveJamabandi();
            var districtName = picker_district.Items[picker_district.SelectedIndex];
            item1.DistrictCode = districtcode;
            item1.DistrictName = districtName;
            item1.TehsilCode = tehsilcode;
            item1.TehsilName = editor_tehsil.Text;
            item1.VillageCode = villagecode;
            item1.VillageName = VillageName;
            item1.Jyear = jamyear;
            item1.KhewatCode = khewats;
            item1.KhatauniCode = khatoni;
            item1.KhasraCode = khasra;
            item1.KKKF = kkk;
            item1.JamabandiType = jamtype;
            item1.searchedthroughpagename = searchedthroughpagename;
            item1.searchedthroughreport = searchedthroughreporttype;
            item1.searchedthroughoption = searchedthroughoptiontype;
            item1.Family = familyid;
            item1.OwnerName = ownername;
            item1.PortDate = DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss");
            saveJamabandiDatabase.AddSaveJamabandi(item1);
        }
        /// <summary>
        /// Stripes rows by flipping isRowEven on every Appearing event, alternating white and a
        /// light tint. Cells that already have a color keep it, but the flag still flips, so a
        /// row's color follows the order in which cells appear.
        /// </summary>
        private void ViewCell_Appearing(object sender, EventArgs e)
        {
            var viewCell = (ViewCell)sender;
            if (viewCell.View != null)
            {
                if (viewCell.View.BackgroundColor == default)
                {
                    viewCell.View.BackgroundColor = isRowEven
                        ? Color.FromHex("#FFFFFF")
                        : Color.FromHex("#faf0fc");
                }
            }
            isRowEven = !isRowEven;
        }
    }
}
