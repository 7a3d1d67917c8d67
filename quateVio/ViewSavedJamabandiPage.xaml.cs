/*
 * Lists the land records (jamabandi) saved on the device for one district, tehsil, village and
 * year and lets the user open, re-download, export as PDF, view the map of, delete or search each
 * one. The constructor builds a single SQL query against the savejamabandi table, keeps it in the
 * query field and binds its rows to the list view; deleting and clearing the search re-run that
 * same query. The view, PDF, map and delete buttons each receive a comma-joined key from the row's
 * uniquekey column and split it back into six parts. Opening a record first looks for cached rows
 * in viewjamabandi and only calls HitServices when none exist or the user asks to download again.
 * A map re-download rewrites the saved row through saveselectionmap before showing
 * ViewMapImagePage.
 */
using quateVio.Models;
using quateVio.WebApi;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace quateVio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViewSavedJamabandiPage : ContentPage
    {
        /// <summary>
        /// The location codes, names and year come from the constructor. The three searched* values
        /// record which page, report and option the records were originally saved from, and the
        /// query uses them as filters.
        /// </summary>
        string DistrictCode, TehsilCode, VillageCode, Jyear, DistrictName, TehsilName, VillageName, searchedthrupagename, searchedoptionby, searchedreportby;
        readonly SaveJamabandiDatabase saveJamabandiDatabase;
        /// <summary>
        /// Rows currently shown in the list. The search handler filters this list in memory, and a
        /// cleared search or a delete reloads it from the database.
        /// </summary>
        List<SaveJamabandi> saveJamabandilist;
        readonly ViewJamabandiDatabase viewJamabandiDatabase;
        List<ViewJamabandi> viewJamabandilist;
        /// <summary>
        /// The list query built once in the constructor and reused, so a delete or a cleared search
        /// reloads exactly the same set of rows.
        /// </summary>
        string query;
        /// <summary>
        /// Flips on every cell appearance to alternate row colours. Because cells can appear again
        /// while scrolling, the pattern depends on the order in which cells appear, not on their
        /// row index.
        /// </summary>
        bool isRowEven;

        public ViewSavedJamabandiPage(string districtCode, string tehsilCode, string villageCode, string jyear, string districtName, string tehsilName, string villageName,
            string searchedthroughpagename, string searchthrureport, string searchthruoption)
        {
            InitializeComponent();



            // The fields must be set before the query below is built, because the query reads
            // DistrictCode, TehsilCode, VillageCode and Jyear from them.
            this.DistrictCode = districtCode;
            this.TehsilCode = tehsilCode;
            this.VillageCode = villageCode;
            this.Jyear = jyear;
            this.DistrictName = districtName;
            this.TehsilName = tehsilName;
            this.VillageName = villageName;
            this.searchedreportby = searchthrureport;
            this.searchedoptionby = searchthruoption;
            this.searchedthrupagename = searchedthroughpagename;

            lbl_DistrictName.Text = DistrictName;
            lbl_TehsilName.Text = TehsilName;
            lbl_VillageName.Text = VillageName;
            lbl_Jyear.Text = Jyear;

            // All visible captions come from App.GetLabelByKey, so the page follows whatever
            // language the app is set to.
            this.Title = App.GetLabelByKey("jamabandi");
            this.searchBar_jamabandi.Placeholder = App.GetLabelByKey("searckkkk");
            this.lblDistrict.Text = App.GetLabelByKey("District");
            this.lblTehsil.Text = App.GetLabelByKey("Tehsil");
            this.lblVillage.Text = App.GetLabelByKey("village");
            this.lblJyear.Text = App.GetLabelByKey("year");

            viewJamabandiDatabase = new ViewJamabandiDatabase();

            //Load savedjamabandi list
            saveJamabandiDatabase = new SaveJamabandiDatabase();

            // Each App.Language placeholder selects the label text: a non-zero value gives the
            // Devanagari word and zero gives the English one. The result is joined to the number,
            // e.g. type Khewat, KKKF 12, language 0 gives "Khewat 12". uniquekey joins district,
            // tehsil, village, year, KKKF and type with commas; the tap handlers split this back
            // into six parts. The localized button captions are selected as constant columns so
            // every row carries its own label text for binding. Family rows are excluded. Sorting
            // by cast(KKKF as INTEGER) puts "9" before "10", where a text sort would not.
            query = string.Format("Select   DISTINCT (kkkf),JamabandiType, ((case JamabandiType WHEN 'Khewat' then case when {0} <> 0 then  'खेवट'  else 'Khewat' end when 'Khatauni' then case when {1} <> 0 then  'खतौनी'  else 'Khatauni' end when 'Khasra' then case when {2} <> 0 then  'खसरा'  else 'Khasra' end end) || ' ' || KKKF) labelname,", App.Language, App.Language, App.Language)
                + "(districtcode|| ','|| tehsilcode|| ','||villagecode|| ','||jyear|| ','||KKKF|| ','||JamabandiType) uniquekey, (case when Mapexists='Y' then 'true' else 'false' end)mapimgvisiblity, '"+ SqlValue(App.GetLabelByKey("view")) + "' as lblview,'"+SqlValue(App.GetLabelByKey("pdf"))+"' as lblpdf,'"+ SqlValue(App.GetLabelByKey("delete")) + "' as lbldelete,'"+ SqlValue(App.GetLabelByKey("map")) + "' as lblmap from savejamabandi where DistrictCode='" + SqlValue(DistrictCode) + "' and TehsilCode='" + SqlValue(TehsilCode) + "' and VillageCode='" + SqlValue(VillageCode) +
            "' and Jyear= '" + SqlValue(Jyear) + "'  and searchedthroughpagename ='" + SqlValue(searchedthroughpagename) + "' and searchedthroughreport ='" + SqlValue(searchedreportby) + "' and searchedthroughoption='" + SqlValue(searchedoptionby) + "'  and JamabandiType<>'Family' order by cast(KKKF as INTEGER) ASC";

            // An empty result hides the list view instead of showing an empty list.
            saveJamabandilist = saveJamabandiDatabase.GetSaveJamabandi(query).ToList<SaveJamabandi>();
            if (saveJamabandilist.Any())
            {
                listView_jamabandidetails.IsVisible = true;
                listView_jamabandidetails.ItemsSource = saveJamabandilist;
            }
            else
            {
                listView_jamabandidetails.IsVisible = false;
            }

        }

        /// <summary>
        /// Escapes a value for use inside a single-quoted SQL literal by doubling each apostrophe,
        /// so O'Neil becomes O''Neil. A null stays null, and string concatenation turns it into
        /// nothing, so a null filter ends up comparing against ''.
        /// </summary>
        static string SqlValue(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// Opens the tapped record. Rows already cached in viewjamabandi for the same six keys are
        /// shown without any network call. Otherwise the record is fetched online and the page is
        /// opened only when the service returns 200. Unlike the view button, this path does not
        /// update PortDate.
        /// </summary>
        async void listView_jamabandidetails_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var jamabandi = e.Item as SaveJamabandi;
            string khattiekhata = jamabandi.KKKF;
            string jamtype = jamabandi.JamabandiType;
            // These six conditions match a single saved record. The same condition string is built
            // again in the view, delete and map-saving code.
            string conditions = " DistrictCode = '" + SqlValue(DistrictCode) + "' and TehsilCode = '" + SqlValue(TehsilCode) + "' and VillageCode = '" + SqlValue(VillageCode) + "' and Jyear = '" + SqlValue(Jyear) + "' and KKKF = '" + SqlValue(khattiekhata) + "' and JamabandiType = '" + SqlValue(jamtype) + "'";
            string selectviewjamabandiquery = "Select * from viewjamabandi where " + conditions;

            viewJamabandilist = viewJamabandiDatabase.GetViewJamabandi(selectviewjamabandiquery).ToList<ViewJamabandi>();
            if (viewJamabandilist.Any())
            {
                await Navigation.PushAsync(new ViewJamabandiPage(DistrictCode, TehsilCode, VillageCode, Jyear, khattiekhata, jamtype));
            }
            else
            {
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {

                    // The service takes three codes and expects 9999 in the two that are not used.
                    // Khewat and Khatauni numbers get "00" appended, e.g. KKKF "12" becomes
                    // "1200", while a Khasra number is sent unchanged. Contains is used, so any
                    // type name that includes one of these words matches. A type matching none of
                    // the three leaves all three codes empty.
                    string khewatcode = "", khatonicode = "", khasracode = "";
                    if (jamtype.Contains("Khewat"))
                    {
                        khewatcode = khattiekhata + "00";
                        khatonicode = "9999";
                        khasracode = "9999";
                    }
                    else if (jamtype.Contains("Khatauni"))
                    {
                        khewatcode = "9999";
                        khatonicode = khattiekhata + "00";
                        khasracode = "9999";
                    }
                    else if (jamtype.Contains("Khasra"))
                    {
                        khewatcode = "9999";
                        khatonicode = "9999";
                        khasracode = khattiekhata;
                    }


                    HitServices service = new HitServices();
                    // The overlay is hidden again after the awaited call returns; the call is not
                    // wrapped in a try block.
                    Loading_activity.IsVisible = true;
                    lbl_PleaseWait.Text = App.GetLabelByKey("plswait") + "\n" + App.GetLabelByKey("Fetchingjam");
                    int result = await service.GetViewJamabandi(DistrictCode, TehsilCode, VillageCode, Jyear, jamtype, khewatcode, khatonicode, khasracode,khattiekhata);
                    Loading_activity.IsVisible = false;
                    if (result == 200)
                    {
                        await Navigation.PushAsync(new ViewJamabandiPage(DistrictCode, TehsilCode, VillageCode, Jyear, khattiekhata, jamtype));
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

        //Alternate colour in list
        private void ViewCell_Appearing(object sender, EventArgs e)
        {
            var item = (ViewCell)sender;
            if (item.View != null)
            {

                if (item.View.BackgroundColor == default(Color))
                {
                    if (isRowEven)
                        item.View.BackgroundColor = Color.FromHex("#FFFFFF");
                    else
                        item.View.BackgroundColor = Color.FromHex("#faf0fc");
                }
            }
            isRowEven = !isRowEven;
        }

        /// <summary>
        /// Handles the view button. The local variables taken from the command parameter shadow the
        /// page's fields of the same names, so only the tapped row's values are used. This expects
        /// exactly six comma-separated parts, so a value that itself contains a comma would shift
        /// the indices.
        /// </summary>
        async void viewimage_Tapped(object sender, EventArgs e)
        {
            string[] arr = ((ImageButton)sender).CommandParameter.ToString().Split(new char[] { ',' });
            string DistrictCode = arr[0];
            string TehsilCode = arr[1];
            string VillageCode = arr[2];
            string Jyear = arr[3];
            string kkkf = arr[4];
            string jamtype = arr[5];

            HitServices service = new HitServices();
            string khewatcode = "", khatonicode = "", khasracode = "";
            if (jamtype.Contains("Khewat"))
            {
                khewatcode = kkkf + "00";
                khatonicode = "9999";
                khasracode = "9999";

            }
            else if (jamtype.Contains("Khatauni"))
            {
                khewatcode = "9999";
                khatonicode = kkkf + "00";
                khasracode = "9999";
            }
            else if (jamtype.Contains("Khasra"))
            {
                khewatcode = "9999";
                khatonicode = "9999";
                khasracode = kkkf;
            }

            string conditions = " DistrictCode = '" + SqlValue(DistrictCode) + "' and TehsilCode = '" + SqlValue(TehsilCode) + "' and VillageCode = '" + SqlValue(VillageCode) + "' and Jyear = '" + SqlValue(Jyear) + "' and KKKF = '" + SqlValue(kkkf) + "' and JamabandiType = '" + SqlValue(jamtype) + "'";
            string selectviewjamabandiquery = "Select * from viewjamabandi where " + conditions;
            viewJamabandilist = viewJamabandiDatabase.GetViewJamabandi(selectviewjamabandiquery).ToList<ViewJamabandi>();
            // When a cached copy exists, the user is shown the date it was saved and can choose
            // between viewing the saved copy (the accept button, true) and downloading it again
            // (false).
            if (viewJamabandilist.Any())
            {
                string selectsavejamabandiquery = "Select * from savejamabandi where " + conditions;
                var saveJamabandilist = saveJamabandiDatabase.GetSaveJamabandi(selectsavejamabandiquery).ToList<SaveJamabandi>();

                // This assumes a savejamabandi row matches the same conditions; ElementAt(0)
                // throws on an empty list.
                string downloaddate = saveJamabandilist.ElementAt(0).PortDate;
                if (await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("jamalredydown") + " " + downloaddate + " ." + "\n" + App.GetLabelByKey("doyou"), App.GetLabelByKey("viewsaved"), App.GetLabelByKey("downloadagain")))
                {
                    await Navigation.PushAsync(new ViewJamabandiPage(DistrictCode, TehsilCode, VillageCode, Jyear, kkkf, jamtype));
                }
                else
                {
                    if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                    {
                        Loading_activity.IsVisible = true;
                        lbl_PleaseWait.Text = App.GetLabelByKey("plswait") + "\n" + App.GetLabelByKey("Fetchingjam");
                        // After a successful re-download, PortDate is rewritten as dd-MM-yyyy
                        // HH:mm:ss, so the next prompt shows the new download time.
                        int result = await service.GetViewJamabandi(DistrictCode, TehsilCode, VillageCode, Jyear, jamtype, khewatcode, khatonicode, khasracode,kkkf);
                        Loading_activity.IsVisible = false;
                        if (result == 200)
                        {
                            //update savedjamabandi
                            string updatequery = "update savejamabandi set PortDate='" + DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss") + "' where DistrictCode='" + SqlValue(DistrictCode) + "' and TehsilCode='" + SqlValue(TehsilCode) + "' and VillageCode='" + SqlValue(VillageCode) + "' and Jyear= '" + SqlValue(Jyear) + "'  and JamabandiType ='" + SqlValue(jamtype) + "' and KKKF='" + SqlValue(kkkf) + "'";
                            saveJamabandiDatabase.updateCustomSaveJamabandi(updatequery);
                            await Navigation.PushAsync(new ViewJamabandiPage(DistrictCode, TehsilCode, VillageCode, Jyear, kkkf, jamtype));
                           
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
                // When there is no cached copy, this branch always downloads and stamps PortDate
                // the same way as the download-again branch above.
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    Loading_activity.IsVisible = true;
                    lbl_PleaseWait.Text = App.GetLabelByKey("plswait") + "\n" + App.GetLabelByKey("Fetchingjam");
                    int result = await service.GetViewJamabandi(DistrictCode, TehsilCode, VillageCode, Jyear, jamtype, khewatcode, khatonicode, khasracode, kkkf);
                    Loading_activity.IsVisible = false;
                    if (result == 200)
                    {
                        //update savedjamabandi
                        string updatequery = "update savejamabandi set PortDate='" + DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss") + "' where DistrictCode='" + SqlValue(DistrictCode) + "' and TehsilCode='" + SqlValue(TehsilCode) + "' and VillageCode='" + SqlValue(VillageCode) + "' and Jyear= '" + SqlValue(Jyear) + "'  and JamabandiType ='" + SqlValue(jamtype) + "' and KKKF='" + SqlValue(kkkf) + "'";
                        saveJamabandiDatabase.updateCustomSaveJamabandi(updatequery);
                        await Navigation.PushAsync(new ViewJamabandiPage(DistrictCode, TehsilCode, VillageCode, Jyear, kkkf, jamtype));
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
        /// <summary>
        /// Requests the PDF for the tapped row using the same code mapping as the view handlers.
        /// The call's return value is ignored, so no failure message is shown here; the overlay is
        /// simply hidden once the call returns.
        /// </summary>
        async void pdfimage_Tapped(object sender, EventArgs e)
        {
            string[] arr = ((ImageButton)sender).CommandParameter.ToString().Split(new char[] { ',' });
            string DistrictCode = arr[0];
            string TehsilCode = arr[1];
            string VillageCode = arr[2];
            string Jyear = arr[3];
            string kkkf = arr[4];
            string jamtype = arr[5];

            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                Loading_activity.IsVisible = true;
                lbl_PleaseWait.Text = App.GetLabelByKey("plswait") + "\n" + App.GetLabelByKey("Fetchingpdf");
                string khewatcode = "", khatonicode = "", khasracode = "";
                if (jamtype.Contains("Khewat"))
                {
                    khewatcode = kkkf + "00";
                    khatonicode = "9999";
                    khasracode = "9999";

                }
                else if (jamtype.Contains("Khatauni"))
                {
                    khewatcode = "9999";
                    khatonicode = kkkf + "00";
                    khasracode = "9999";
                }
                else if (jamtype.Contains("Khasra"))
                {
                    khewatcode = "9999";
                    khatonicode = "9999";
                    khasracode = kkkf;
                }

                HitServices service = new HitServices();
                await service.GetJamabandiPDFurl(DistrictCode, TehsilCode, VillageCode, Jyear, jamtype, khewatcode, khatonicode, khasracode);
                Loading_activity.IsVisible = false;

            }
            else
            {
                await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("nointernet"), App.GetLabelByKey("close"));

            }
        }

        /// <summary>
        /// Offers to show the saved map or download it again. If the sheet is dismissed and returns
        /// null, the ?? operator turns it into an empty string, which, like the cancel text,
        /// matches neither branch, so nothing happens. The branches test with Contains rather than
        /// equality.
        /// </summary>
        async void mapimage_Tapped(object sender, EventArgs e)
        {
            string[] arr = ((ImageButton)sender).CommandParameter.ToString().Split(new char[] { ',' });
            string DistrictCode = arr[0];
            string TehsilCode = arr[1];
            string VillageCode = arr[2];
            string Jyear = arr[3];
            string kkkf = arr[4];
            string jamtype = arr[5];
            
                string action = await DisplayActionSheet(App.GetLabelByKey("appname"), App.GetLabelByKey("cancel"), null, new string[] { App.GetLabelByKey("viewsaved"), App.GetLabelByKey("downloadagain") }) ?? "";
                if (action.Contains(App.GetLabelByKey("viewsaved")))
                {
                    await Navigation.PushAsync(new ViewMapImagePage(DistrictCode, TehsilCode, VillageCode, Jyear, kkkf));
                }
                else if(action.Contains(App.GetLabelByKey("downloadagain")))
                {
                    if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                    {
                        Loading_activity.IsVisible = true;
                        lbl_PleaseWait.Text = App.GetLabelByKey("plswait") + "\n" + App.GetLabelByKey("downloadmap");
                        HitServices service = new HitServices();
                        // Only a 200 result leads to the saved row being rewritten with map data
                        // and the map page being opened.
                        int result = await service.Getcheckmapexists(DistrictCode, TehsilCode, VillageCode, Jyear, kkkf);
                        Loading_activity.IsVisible = false;
                        if (result == 200)
                        {
                            saveselectionmap(DistrictCode, TehsilCode, VillageCode, Jyear, kkkf, jamtype);
                            await Navigation.PushAsync(new ViewMapImagePage(DistrictCode, TehsilCode, VillageCode, Jyear, kkkf));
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


        /// <summary>
        /// Deletes every savejamabandi row that matches the six keys, then reloads the list with
        /// the stored query. It then replaces the application's root with a new navigation stack
        /// that starts at ViewSavedRecordsPage, so this page and everything pushed before it are
        /// discarded.
        /// </summary>
        void deleteimage_Tapped(object sender, EventArgs e)
        {
            string[] arr = ((ImageButton)sender).CommandParameter.ToString().Split(new char[] { ',' });
            string DistrictCode = arr[0];
            string TehsilCode = arr[1];
            string VillageCode = arr[2];
            string Jyear = arr[3];
            string kkkf = arr[4];
            string jamtype = arr[5];

            string conditions = " DistrictCode = '" + SqlValue(DistrictCode) + "' and TehsilCode = '" + SqlValue(TehsilCode) + "' and VillageCode = '" + SqlValue(VillageCode) + "' and Jyear = '" + SqlValue(Jyear) + "' and KKKF = '" + SqlValue(kkkf) + "' and JamabandiType = '" + SqlValue(jamtype) + "'";

            string deletesavedjamabandiquery = "delete from savejamabandi where " + conditions;
            saveJamabandiDatabase.DeleteCustomSaveJamabandi(deletesavedjamabandiquery);
            //  retrieve  saved jamabandi
            saveJamabandilist = saveJamabandiDatabase.GetSaveJamabandi(query).ToList<SaveJamabandi>();
            if (saveJamabandilist.Any())
            {
                listView_jamabandidetails.IsVisible = true;
                listView_jamabandidetails.ItemsSource = saveJamabandilist;
            }
            else
            {
                listView_jamabandidetails.IsVisible = false;
            }
            Application.Current.MainPage = new NavigationPage(new ViewSavedRecordsPage()){
                BarBackgroundColor = Color.FromHex("#598cc3"),
                BarTextColor = Color.WhiteSmoke
            };

        }
        /// <summary>
        /// A non-empty search filters the in-memory list, without case, on type, KKKF or label,
        /// e.g. "khas" keeps all Khasra rows. Clearing the box reloads from the database rather
        /// than restoring the old list.
        /// </summary>
        void searchBar_jamabandi_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(this.searchBar_jamabandi.Text))
            {
                string texttosearch = this.searchBar_jamabandi.Text.ToLower().Trim();

                listView_jamabandidetails.ItemsSource = saveJamabandilist.Where(t => (t.JamabandiType.ToLower().Contains(texttosearch) ||
                 t.KKKF.ToLower().Contains(texttosearch) || t.labelname.ToLower().Contains(texttosearch))
                    ).ToList();
            }
            else
            {
                //  retrieve  saved jamabandi
                saveJamabandilist = saveJamabandiDatabase.GetSaveJamabandi(query).ToList<SaveJamabandi>();
                listView_jamabandidetails.ItemsSource = saveJamabandilist;
            }
        }

        /// <summary>
        /// Replaces the saved record with one marked as having a map. It copies the identifying
        /// fields from the first matching row, deletes all matching rows, and inserts a single new
        /// row. That new row always stores 9999 as the Khewat and Khatauni codes and KKKF as
        /// KhasraCode, whatever the record's type. It also takes the map image from
        /// App.mapimagetosave and the stage from the "mapstage" preference, at the moment the
        /// method is called.
        /// </summary>
        void saveselectionmap(string DistrictCode, string TehsilCode, string VillageCode, string Jyear, string kkkf, string jamtype)
        {

            string conditions = " DistrictCode = '" + SqlValue(DistrictCode) + "' and TehsilCode = '" + SqlValue(TehsilCode) + "' and VillageCode = '" + SqlValue(VillageCode) + "' and Jyear = '" + SqlValue(Jyear) + "' and KKKF = '" + SqlValue(kkkf) + "' and JamabandiType = '" + SqlValue(jamtype) + "'";
            string selectsavejamabandiquery = "select * from savejamabandi where " + conditions;
            var saveJamabandilist = saveJamabandiDatabase.GetSaveJamabandi(selectsavejamabandiquery).ToList<SaveJamabandi>();

            // The values are read before the delete below, because they come from the row that the
            // delete removes; ElementAt(0) throws if no row matches.
            string districtcode = saveJamabandilist.ElementAt(0).DistrictCode;
            string districtname = saveJamabandilist.ElementAt(0).DistrictName;
            string tehsilcode = saveJamabandilist.ElementAt(0).TehsilCode;
            string tehsilname = saveJamabandilist.ElementAt(0).TehsilName;
            string villagecode = saveJamabandilist.ElementAt(0).VillageCode;
            string villagename = saveJamabandilist.ElementAt(0).VillageName;
            string year = saveJamabandilist.ElementAt(0).Jyear;
            string keyfield = saveJamabandilist.ElementAt(0).KKKF;
            string jamabandiType = saveJamabandilist.ElementAt(0).JamabandiType;
            string searchedthroughpagename = saveJamabandilist.ElementAt(0).searchedthroughpagename;
            string searchedthroughreport = saveJamabandilist.ElementAt(0).searchedthroughreport;
            string searchedthroughoption = saveJamabandilist.ElementAt(0).searchedthroughoption;

            string deletequery = "delete from savejamabandi where " + conditions;
            saveJamabandiDatabase.DeleteCustomSaveJamabandi(deletequery);

            SaveJamabandi jamabandi = new SaveJamabandi();
            jamabandi.DistrictCode = districtcode;
            jamabandi.DistrictName = districtname;
            jamabandi.TehsilCode = tehsilcode;
            jamabandi.TehsilName = tehsilname;
            jamabandi.VillageCode = villagecode;
            jamabandi.VillageName = villagename;
            jamabandi.Jyear = year;
            jamabandi.KhewatCode = "9999";
            jamabandi.KhatauniCode = "9999";
            jamabandi.KhasraCode = keyfield;
            jamabandi.KKKF = keyfield;
            jamabandi.JamabandiType = jamabandiType;
            jamabandi.Mapexists = "Y";
            jamabandi.mapimage = App.mapimagetosave;
            jamabandi.mapstage = Preferences.Get("mapstage", "");
            // PortDate uses the same dd-MM-yyyy HH:mm:ss format as the update queries, so the date
            // shown by the view prompt stays consistent.
            jamabandi.PortDate = DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss");
            jamabandi.searchedthroughpagename = searchedthroughpagename;
            jamabandi.searchedthroughreport = searchedthroughreport;
            jamabandi.searchedthroughoption = searchedthroughoption;
            saveJamabandiDatabase.AddSaveJamabandi(jamabandi);



        }
    }
}
