/*
 * Loads land-record rows that match a condition supplied by the caller, and shows the first row's
 * details with localized captions from App.GetLabelByKey. The constructor builds and runs the
 * query, fills the labels, and binds every row to a grand-total list. That list is shown only when
 * more than one row comes back. ViewCell_Appearing stripes list rows using a flag kept across
 * calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using quateVio.Models;
namespace quateVio
{
    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class viewkhewatpage : ContentPage
    {
        ViewKhewatDatabase viewKhewatDatabase = new ViewKhewatDatabase();
        List<ViewKhewat> viewKhewatlist = new List<ViewKhewat>();
        /// <summary>
        /// Flipped on each cell appearance, so striping follows the order in which cells appear,
        /// not the item index.
        /// </summary>
        bool isRowEven;
        string where;
        public viewkhewatpage(string wherecondition,string areaunit)
        {
            InitializeComponent();
            where = wherecondition;
            lbl_title.Text = App.GetLabelByKey("appname");
            lbl_subtitle.Text = App.GetLabelByKey("deptt");
            // The condition is appended verbatim after "where", so it must be a complete clause;
            // gTotal1 and gTotal2 also come back trimmed under their own names.
            string sqlquery = "Select *,trim(gTotal1)gTotal1,trim(gTotal2)gTotal2 from ViewKhewat where " +where;
           viewKhewatlist=viewKhewatDatabase.GetViewKhewat(sqlquery).ToList();
            if (viewKhewatlist.Any())
            {
                // Header fields come from the first row only; other rows appear only in the
                // grand-total list.
                var khewatno= viewKhewatlist.ElementAt(0).khewat;
                var namepati= viewKhewatlist.ElementAt(0).NamPati;
                var mutabla= viewKhewatlist.ElementAt(0).Mutabla;
                var kafiyat= viewKhewatlist.ElementAt(0).kafiyat;
                var naammalik= viewKhewatlist.ElementAt(0).NamMalik;
                lbl_KhewatDetails.Text= App.GetLabelByKey("khewatdtls");
                lbl_khewat.FormattedText= new FormattedString { Spans = { new Span { Text = App.GetLabelByKey("khewat") }, new Span { Text = App.GetLabelByKey("oldkhewat"), TextDecorations = TextDecorations.Underline } } };
                lbl_NamPati.Text = App.GetLabelByKey("naampati");
                lbl_Mutabla.Text = App.GetLabelByKey("mutabla");
                lbl_Kafiyat.Text= App.GetLabelByKey("Kafiyat");
                lbl_Owner.Text = App.GetLabelByKey("naammalik");
                lbl_total.Text = App.GetLabelByKey("GrandTotal");
                lbl_areaunit.Text= App.GetLabelByKey("areaunit");
                lbl_khewatval.Text = khewatno;
                lbl_NamPatival.Text = namepati;
                lbl_Mutablaval.Text = mutabla;
                // Line breaks are stored as "$" and each becomes a newline; a null value leaves
                // the label null instead of throwing.
                lbl_Kafiyatval.Text = kafiyat?.Replace("$","\n");
                lbl_Ownerval.Text = naammalik;
                lbl_areaunitvalue.Text = areaunit;
                // With one row the grand-total section is hidden; with three rows it is shown and
                // lists all three.
                if (viewKhewatlist.Count>1)
                {
                 stack_grandtotal.IsVisible=true;
                }
                else
                {
                    stack_grandtotal.IsVisible=false;
                }
                
                listView_grandtotal.ItemsSource = viewKhewatlist;
            }
            else
            {
                // On an empty result the labels keep their XAML values and only this alert
                // appears.
                DisplayAlert(App.Apptitle,"No Khewat found", App.GetLabelByKey("close"));
            }

        }
        void ViewCell_Appearing(object sender, EventArgs e)
        {
            var viewCell = (ViewCell)sender;
            if (viewCell.View != null)
            {
                // Only cells still at the default color are painted, so a recycled cell keeps its
                // earlier color, though the flag still flips below.
                if (viewCell.View.BackgroundColor == Color.Default)
                {
                    if (isRowEven) { viewCell.View.BackgroundColor = Color.FromHex("#FFFFFF"); }
                    else
                    {
                        viewCell.View.BackgroundColor = Color.FromHex("#FCF2F0");
                    }
                }
            }
            isRowEven = !isRowEven;
        }
    }
}
