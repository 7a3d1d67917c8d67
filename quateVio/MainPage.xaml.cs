/*
 * Home page that shows localized texts, refreshes district and tehsil data at most once per
 * calendar day, and opens the app's other screens. The refresh checks the newest row in the
 * LastUpdated table. If that row is from an earlier day, or there is no row at all, it awaits the
 * district update and then the tehsil update. Each handler replaces the application's root page
 * with a NavigationPage around its target page, using the same bar colors.
 */
using System;
using quateVio.WebApi;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using quateVio.Models;
using System.Linq;
using System.Collections.Generic;
using Newtonsoft.Json;
using RestSharp;
using System.Threading.Tasks;

namespace quateVio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// Used only in the constructor, to read and clear the last-update record.
        /// </summary>
        LastUpdatedDatabase lastUpdatedDatabase = new LastUpdatedDatabase();
        public MainPage()
        {
            InitializeComponent();

            // Every visible text comes from App.GetLabelByKey, so the keys must match the app's
            // label store exactly as written.
            lbl_para.Text = App.GetLabelByKey("mainpagepara");
            lbl_viewdigitisedvillage.Text = App.GetLabelByKey("viewdigistedvillage");
            btn_search.Text = App.GetLabelByKey("SearchJamabandikkk");
            btn_searchbytehsil.Text = App.GetLabelByKey("SearchJamabandiTehsil");
            btn_savedrecords.Text = App.GetLabelByKey("savedrecords");
            btn_Preferences.Text = App.GetLabelByKey("Preferences");
            lbl_title.Text = App.GetLabelByKey("appname");
            lbl_subtitle.Text = App.GetLabelByKey("deptt");
            lbl_footer.Text = App.GetLabelByKey("footer");

            if (Device.RuntimePlatform == Device.iOS)
            {
                toolbarid.IconImageSource = null;
            }

            HitServices service = new HitServices();

            // The refresh is queued to the main thread, so the constructor returns without waiting
            // for it to finish.
            Device.BeginInvokeOnMainThread(async () =>
            {
                List<LastUpdated> lastupdated = new List<LastUpdated>();

                // Sorting descending with LIMIT 1 returns at most one row, the newest by
                // lastupdateddate.
                lastupdated = lastUpdatedDatabase.GetLastUpdated("Select * from LastUpdated order by lastupdateddate desc LIMIT 1").ToList();

                if (lastupdated.Any())
                {
                    var databasedatetime = DateTime.Parse(lastupdated.FirstOrDefault().lastupdateddate);
                    var systemdatetime = DateTime.Now.Date;

                    // Only the dates are compared. A record from late yesterday triggers a
                    // refresh, while one from earlier today does not.
                    if (databasedatetime.Date != systemdatetime)
                    {
                        // The old record is cleared before updating, and the tehsil update starts
                        // only after the district update completes.
                        lastUpdatedDatabase.DeleteLastUpdated();

                        await service.UpdateDistrict();                        

                        await service.UpdateTehsil();
                    }
                }
                else
                {
                    // An empty table is handled like an outdated one, so both updates run.
                    await service.UpdateDistrict();                    

                    await service.UpdateTehsil();
                }
            });
            Task.Delay(5000);

            // This call does not wait for the refresh queued above.
            App.update();
        }

        /// <summary>
        /// Setting MainPage replaces the root instead of pushing, so no back stack leads to this
        /// page.
        /// </summary>
        void btn_search_Clicked(object sender, EventArgs e)
        {
            Application.Current.MainPage = new NavigationPage(new SearchJamabandiPage())
            {
                BarBackgroundColor = Color.FromHex("#598cc3"),
                BarTextColor = Color.WhiteSmoke
            };
        }

        void btn_savedrecords_Clicked(object sender, EventArgs e)
        {
            Application.Current.MainPage = new NavigationPage(new ViewSavedRecordsPage())
            {
                BarBackgroundColor = Color.FromHex("#598cc3"),
                BarTextColor = Color.WhiteSmoke
            };
        }

        void btn_Preferences_Clicked(object sender, EventArgs e)
        {
            Application.Current.MainPage = new NavigationPage(new PreferencePage())
            {
                BarBackgroundColor = Color.FromHex("#598cc3"),
                BarTextColor = Color.WhiteSmoke
            };
        }

        /// <summary>
        /// Opens SearchJamabandiByTehsil, whatever the handler's name suggests.
        /// </summary>
        void btn_searchbyname_clicked(object sender, EventArgs e)
        {
            Application.Current.MainPage = new NavigationPage(new SearchJamabandiByTehsil())
            {
                BarBackgroundColor = Color.FromHex("#598cc3"),
                BarTextColor = Color.WhiteSmoke
            };
        }

        void viewdigitisedvillage_Tapped(object sender, EventArgs e)
        {
            Application.Current.MainPage = new NavigationPage(new ViewDigitisedVillagesPage())
            {
                BarBackgroundColor = Color.FromHex("#598cc3"),
                BarTextColor = Color.WhiteSmoke
            };
        }
    }
}
