/*
 * Shows one saved jamabandi record from the local SQLite store, chosen by district, tehsil,
 * village, year, KKKF and jamabandi type. The constructor fills the header labels from the first
 * matching ViewJamabandi row and lists the record's distinct khewats and khataunis. Tapping either
 * list opens a detail page, which gets a text filter for the same six key columns together with
 * the record's area unit.
 */
using System.Collections.Generic;
using System.Linq;
using quateVio.Models;
using SQLite;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace quateVio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViewJamabandiPage : ContentPage
    {
        /// <summary>
        /// The connection comes from the platform's ISQLite service when the page is built, and
        /// every query in the constructor uses it.
        /// </summary>
        SQLiteConnection conn = DependencyService.Get<ISQLite>().GetConnection();
        List<ViewJamabandi> viewJamabandilist;
        /// <summary>
        /// Both are set in the constructor and read only by the tap handlers. The where field holds
        /// the six-column filter as literal SQL text, so it can be passed on as a string.
        /// </summary>
        string where, areaunit;

        public ViewJamabandiPage(string districtcode, string tehsilcode, string villagecode, string jamyear, string kkkf, string jamabanditype)
        {
            InitializeComponent();
            lbl_title.Text = App.GetLabelByKey("appname");
            lbl_subtitle.Text = App.GetLabelByKey("deptt");
            // The jamabandi type, lowercased, is also used as a label key, so "Khewat" looks up
            // "khewat"; the KKKF value follows it unchanged.
            lbl_JamabandiDetails.Text = App.GetLabelByKey("jamabandi") + " - " + App.GetLabelByKey(jamabanditype.ToLower()) + " " + kkkf;
            lbl_District.Text = App.GetLabelByKey("District");
            lbl_Tehsil.Text = App.GetLabelByKey("Tehsil");
            lbl_Village.Text = App.GetLabelByKey("village");
            lbl_Hadbast.Text = App.GetLabelByKey("hadbast");
            lbl_Patwar.Text = App.GetLabelByKey("patwar");
            lbl_Kanoongo.Text = App.GetLabelByKey("kanoongo");
            lbl_Jyear.Text = App.GetLabelByKey("year");
            lbl_Hissa.Text = App.GetLabelByKey("hissa");
            lbl_areaunit.Text = App.GetLabelByKey("areaunit");
            lbl_khewats.Text = App.GetLabelByKey("khewatlist");
            lbl_khataunis.Text = App.GetLabelByKey("khataunilist");

            where = " DistrictCode = '" + sqlvalue(districtcode) + "' and TehsilCode = '" + sqlvalue(tehsilcode) + "' and VillageCode = '" + sqlvalue(villagecode) + "' and Jyear = '" + sqlvalue(jamyear) + "' and KKKF = '" + sqlvalue(kkkf) + "' and JamabandiType = '" + sqlvalue(jamabanditype) + "'";
            // Parameterised form of the same condition, used for this page's own queries; its six
            // placeholders take the values of args in this order.
            string key = " DistrictCode = ? and TehsilCode = ? and VillageCode = ? and Jyear = ? and KKKF = ? and JamabandiType = ?";
            object[] args = { districtcode, tehsilcode, villagecode, jamyear, kkkf, jamabanditype };

            viewJamabandilist = conn.Query<ViewJamabandi>("Select * from ViewJamabandi where" + key, args);
            // With no matching row the value labels stay empty and areaunit stays null, and null
            // is what the detail pages then receive.
            if (viewJamabandilist.Any())
            {
                ViewJamabandi jamabandi = viewJamabandilist.ElementAt(0);
                lbl_Districtval.Text = jamabandi.district;
                lbl_Tehsilval.Text = jamabandi.tehsil;
                lbl_Villageval.Text = jamabandi.village;
                lbl_Hadbastval.Text = jamabandi.hadbast;
                lbl_Patwarval.Text = jamabandi.patwar;
                lbl_Kanoongoval.Text = jamabandi.kanoongo;
                lbl_Jyearval.Text = jamabandi.jamYear;
                lbl_Hissaval.Text = jamabandi.Hissa;
                lbl_areaunitvalue.Text = areaunit = jamabandi.areaUnit;
            }
            // Cast to int so the numbers sort numerically, for example 2, 9, 10 instead of 10, 2,
            // 9; distinct keeps one list entry per number.
            listView_khewat.ItemsSource = conn.Query<ViewKhewat>("Select distinct khewat from ViewKhewat where" + key + " order by cast(khewat as int)", args);
            listView_khatauni.ItemsSource = conn.Query<ViewKhatauni>("Select distinct khatoni from ViewKhatauni where" + key + " order by cast(khatoni as int)", args);
        }

        /// <summary>
        /// Doubles each single quote so that the value stays inside its quoted SQL literal, so a'b
        /// becomes a''b; null becomes an empty string.
        /// </summary>
        static string sqlvalue(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }

        async void listView_khewat_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var item = e.Item as ViewKhewat;
            // Narrows the record's filter to the tapped khewat and passes the whole condition on
            // as text.
            await Navigation.PushAsync(new viewkhewatpage(where + " and khewat='" + sqlvalue(item.khewat) + "'", areaunit));
        }

        async void listView_khatauni_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var item = e.Item as ViewKhatauni;
            // Unlike the khewat tap, the khatauni number goes as its own argument and the record
            // filter is passed without it.
            await Navigation.PushAsync(new viewkhataunikhasraPage(item.khatoni, where, areaunit));
        }
    }
}
