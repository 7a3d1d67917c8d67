using System;
using System.Net.Http;
using System.Net.Mail;
using System.Timers;
using quateVio.Classes;
using quateVio.Models;
using quateVio.SQLdatabase;
using Newtonsoft.Json;
using RestSharp;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace quateVio
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SearchJamabandiByTehsil : ContentPage
	{
        public SearchJamabandiByTehsil()
		{
			InitializeComponent();
            if (Functions.CheckTextDir(Functions.GetLanguage()))
            {
                Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);
            }
            Custom_Navigation.Children.Add(new NavigationBarView(this.Navigation, NavigationType.Photo, Strings.SEARCH_LAND_RECORD));
            lbl_subtitle.Text = Strings.SEARCH_JAMABANDI_DETAILS;
            lbl_searchbytehsil.Text = Strings.SEARCH_BY_TEHSIL;
            lbl_searchbytehsil1.Text = Strings.SEARCH_BY_TEHSIL;
            lblDistrict.Text = Strings.SELECT_DIST;
            lblDistrict.FontSize = Functions.GetFontSize( lblDistrict.FontSize );
            picker_district.Title = Strings.SELECT_DIST;

            lblTehsil.Text = Strings.SELECT_TEHSIL;
            lblTehsil.FontSize = Functions.GetFontSize( lblTehsil.FontSize );
            editor_tehsil.Placeholder = Strings.SELECT_TEHSIL;
            editor_tehsil.AutoSize = EditorAutoSizeOption.TextChanges;
            editor_tehsil.BackgroundColor = Color.White;
            editor_tehsil.TextColor = Color.Black;
            lbl_villagee.Text = Strings.SELECT_VILLAGE;
            lbl_villagee.FontSize = Functions.GetFontSize( lbl_villagee.FontSize );
            editor_Village.Placeholder = Strings.SELECT_VILLAGE;
            editor_Village.AutoSize = EditorAutoSizeOption.TextChanges;
            editor_Village.BackgroundColor = Color.White;
            editor_Village.TextColor = Color.Black;

            lbl_jyear.Text = Strings.SELECT_YEAR;
            lbl_jyear.FontSize = Functions.GetFontSize( lbl_jyear.FontSize );
            picker_jyear.Title = Strings.SELECT_YEAR;

            lbl_name.Text = Strings.NAME;
            lbl_name.FontSize = Functions.GetFontSize( lbl_name.FontSize );
            entry_name.Placeholder = Strings.ENTER_NAME;
            entry_name.BackgroundColor = Color.White;
            entry_name.TextColor = Color.Black;

            lbl_searchfrom.Text = Strings.SEARCH_FROM;
            lbl_searchfrom.FontSize = Functions.GetFontSize( lbl_searchfrom.FontSize );

            rb_start.Content = Strings.START_WITH;
            rb_start.FontSize = Functions.GetFontSize( rb_start.FontSize );
            rb_end.Content = Strings.END_WITH;
            rb_end.FontSize = Functions.GetFontSize( rb_end.FontSize );
            rb_anywhere.Content = Strings.ANYWHERE_NAME;
            rb_anywhere.FontSize = Functions.GetFontSize( rb_anywhere.FontSize );

            btn_searchbyname.Text = Strings.SEARCH_RECORD_BY_NAME.ToUpper();
            btn_searchbyname.FontSize = Functions.GetFontSize( btn_searchbyname.FontSize );

            lbl_Villagelist.Text = Strings.VILLAGE;
            lbl_Yearlist.Text = Strings.JYEAR;
            lbl_Names.Text = Strings.NAME;
            lbl_Khewats.Text = Strings.KHEWAT;
            lbl_footer.Text = Strings.SAMVAT + " : " + Functions.GetSamvatYear();

            Functions.SetStatusBarColor( this, Color.FromHex("#833134"), DependencyService.Get<IStatusBarPlatformSpecific>().IsDarkStatusBar() );
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        #region ---NAME LIST ITEM TEMPLATE---

        private DataTemplate CreateNameListItemTemplate()
        {
            return new DataTemplate(() =>
            {
                ViewCell cell = new ViewCell();
                cell.Appearing += ViewCell_Appearing;

                Grid grid = new Grid();
                grid.Children.Add(CreateNameListLabel("VillName", 0));
                grid.Children.Add(CreateNameListLabel("JYear", 1));
                grid.Children.Add(CreateNameListLabel("name", 2));
                grid.Children.Add(CreateNameListLabel("khewats", 3));

                StackLayout stack = new StackLayout
                {
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    Margin = new Thickness(5)
                };
                stack.Children.Add(grid);

                cell.View = stack;
                return cell;
            });
        }

        private static Label CreateNameListLabel(string bindingPath, int column)
        {
            Label label = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = 16,
                TextColor = Color.Black
            };
            label.SetBinding(Label.TextProperty, bindingPath);
            Grid.SetColumn(label, column);
            return label;
        }

        #endregion

        #region ---EVENT:AUTO-COMPELETE VIEW ITEM APPEARING/SELECT---

        int qscount = 0;
        public void ViewCell_Appearing(object sender, EventArgs e)
        {
            qscount++;
        }

        #endregion
    }
}
