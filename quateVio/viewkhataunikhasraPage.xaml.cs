/*
 * Shows one khatauni record and its khasra rows, filtered by a SQL condition supplied by the
 * caller. The constructor queries ViewKhatauni with that condition and the escaped khatoni value,
 * and fills the header labels from the first matching row. It then calls loadkhasra, which reuses
 * the shared where field. loadkhasra fetches the detail rows, a separator row and the total rows
 * in one UNION ALL query, blanks repeated khasrahaal values, and binds the result to the list
 * view. ViewCell_Appearing alternates row background colours as cells appear.
 */
using quateVio.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace quateVio

{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class viewkhataunikhasraPage : ContentPage
    {
        ViewKhatauniDatabase viewKhatauniDatabase = new ViewKhatauniDatabase();
        List<ViewKhatauni> viewKhataunilist;
        ViewKhasraDatabase viewkhasraDatabase = new ViewKhasraDatabase();
        List<ViewKhasra> viewKhasralist;
        List<ViewKhasra> newviewkhsralist;
        string khatoni;
        /// <summary>
        /// Raw SQL condition text shared by both queries. It must be assigned before loadkhasra
        /// runs, which the constructor does before its call.
        /// </summary>
        string where;
        string viewkhatoni;

        public viewkhataunikhasraPage(string khtval, string whrcondition, string areaunit)
        {
            InitializeComponent();
            khatoni = khtval;
            where = whrcondition;

            lbl_title.Text = App.GetLabelByKey("appname");
            lbl_subtitle.Text = App.GetLabelByKey("deptt");
            lbl_areaunit.Text = App.GetLabelByKey("areaunit");
            lbl_areaunitvalue.Text = areaunit;
            // Only khatoni goes through sqlvalue. The where text is inserted exactly as given.
            string str = "Select * from ViewKhatauni where " + where + " and khatoni='" + sqlvalue(khatoni) + "' ";
            viewKhataunilist = viewKhatauniDatabase.GetViewKhatauni(str).ToList();
            if (viewKhataunilist.Any())
            {
                lbl_KhatauniDetails.Text = App.GetLabelByKey("khataunidtls");
                lbl_Khatauni.FormattedText = new FormattedString { Spans = { new Span { Text = App.GetLabelByKey("khatauni") },
                 new Span { Text = App.GetLabelByKey("oldkhatoni"), TextDecorations = TextDecorations.Underline }}};
                lbl_Cultivator.Text = App.GetLabelByKey("Cultivator");
                lbl_Lagaan.Text = App.GetLabelByKey("lagaan");

                // When several rows match, only the first one fills the labels.
                string cltvatortxt = viewKhataunilist.ElementAt<ViewKhatauni>(0).cultivator;
                viewkhatoni= viewKhataunilist.ElementAt<ViewKhatauni>(0).khatoni;
                string lagaantxt = viewKhataunilist.ElementAt<ViewKhatauni>(0).lagaan;

                lbl_Khataunival.Text = viewkhatoni;
                lbl_Cultivatorval.Text = cltvatortxt;
                // A null or empty lagaan hides both its caption and its value instead of showing a
                // blank line.
                if (!string.IsNullOrEmpty(lagaantxt))
                {
                    lbl_Lagaan.IsVisible = true;
                    lbl_Lagaanval.IsVisible = true;
                    lbl_Lagaanval.Text = lagaantxt;
                }
                else {
                    lbl_Lagaan.IsVisible = false;
                    lbl_Lagaanval.IsVisible = false;
                }
            }
            // Runs even when no khatauni row matched, so the khasra list is still loaded.
            loadkhasra(khatoni);
        }
        static string sqlvalue(string value)
        {
            // Doubles single quotes, so O'K becomes O''K inside the literal. Null becomes an empty
            // string, which gives the condition khatoni=''.
            return value == null ? "" : value.Replace("'", "''");
        }
        void loadkhasra(string khatoni)
        {
            // The first part returns detail rows that have a khasrahaal or a rakba. The second
            // adds one dashed separator row. The third adds rows with totals. The later selects
            // take their column names from the first, so totalkh and totalrkh come back as
            // khasrahaal and rakba.
            string query = "select namchah,khasrahaal,rakba FROM ViewKhasra " +
                " where khatoni='" + sqlvalue(khatoni) + "' " +
                " and (length(khasrahaal) >0 or length(rakba) >0) " +
                " and " + where + " " +
                " UNION ALL select '--------',  '-----------------' , '-----------------------' " +
                " UNION ALL select namchah, totalkh , totalrkh   FROM ViewKhasra " +
                " where  (length(totalkh) > 0 or length(totalrkh) >0) and  khatoni='" + sqlvalue(khatoni) + "' and " + where;
            viewKhasralist = viewkhasraDatabase.GetViewKhasra(query).ToList();
            newviewkhsralist = new List<ViewKhasra>();
            for (int i = 0; i < viewKhasralist.Count(); i++)
            {
                ViewKhasra kh = new ViewKhasra();
                try
                {
                    // A khasrahaal value already present in the new list is blanked. For example,
                    // 12, 12, 13 displays as 12, "", 13.
                    if (newviewkhsralist.FindIndex(x => x.khasrahaal == viewKhasralist.ElementAt<ViewKhasra>(i).khasrahaal) == -1)
                    {
                        kh.khasrahaal = viewKhasralist.ElementAt<ViewKhasra>(i).khasrahaal;
                    }
                    else
                    {
                        kh.khasrahaal = "";
                    }

                }
                catch {
                    kh.khasrahaal = viewKhasralist.ElementAt<ViewKhasra>(i).khasrahaal;
                }
                kh.namchah = viewKhasralist.ElementAt<ViewKhasra>(i).namchah;
                kh.rakba = viewKhasralist.ElementAt<ViewKhasra>(i).rakba;
                newviewkhsralist.Add(kh);
            }
            listView_khasradetails.ItemsSource = newviewkhsralist;
            lbl_KhasraDetails.Text = App.GetLabelByKey("khasradtls");
            lbl_NamChah.Text = App.GetLabelByKey("NamChah");
            lbl_Khasra.Text = App.GetLabelByKey("khasrapdf");
            lbl_Rakba.Text = App.GetLabelByKey("RAKBA");
           

        }
        /// <summary>
        /// One flag shared by all cells, flipped on every Appearing event. Stripes therefore follow
        /// the order in which cells appear, not their position in the list.
        /// </summary>
        bool isRowEven = false;
        void ViewCell_Appearing(object sender, EventArgs e)
        {
            var viewCell = (ViewCell)sender;
            if (viewCell.View != null)
            {
                // Only uncoloured views are painted, so a reappearing cell keeps its first colour
                // while still flipping the flag.
                if (viewCell.View.BackgroundColor == default(Color))
                {
                    viewCell.View.BackgroundColor = isRowEven
                        ? Color.FromHex("#FFFFFF") : Color.FromHex("#FCF2F0");
                }
            }

            isRowEven = !isRowEven;
        }

    }
}
