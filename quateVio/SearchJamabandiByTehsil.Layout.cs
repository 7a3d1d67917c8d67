/*
 * Builds the whole search page in code: a header, a form of pickers, editors, a name entry and
 * radio buttons, and a results list. Four overlays start hidden in the same Grid above the form.
 */
using Xamarin.Forms;

namespace quateVio
{

    public partial class SearchJamabandiByTehsil : ContentPage
    {
        private StackLayout Custom_Navigation;
        private NoScaleLabel lbl_title, lbl_subtitle;
        private Label lbl_searchbytehsil, lbl_searchbytehsil1, lblDistrict, lblTehsil, lbl_villagee, lbl_jyear, lbl_name, lbl_searchfrom, lbl_Villagelist, lbl_Yearlist, lbl_Names, lbl_Khewats, lbl_footer, lbl_popuptehsil, lbl_popupvillage, lbl_PleaseWait;
        private Picker picker_district, picker_jyear;
        private Editor editor_tehsil, editor_Village;
        private Entry entry_name;
        private RadioButton rb_start, rb_end, rb_anywhere;
        private Button btn_searchbyname, popuptehsilCancel, popupvillageCancel, btn_savecriteria, popupkhewatkhatauniCancel;
        private Grid grid_labels;
        private ListView listview_namelist, SearchTehsilList, SearchVillageList, listview_khewatkhatauni;
        private SearchBar SearchBar_tehsil, SearchBar_Village;
        private ContentView popuptehsil, popupvillage, popupkhewatkhatauni, Loading_activity;

        /// <summary>
        /// Every control field is created here, so this must run before any handler uses them.
        /// Later children of general_grid_main draw on top, which places the loading overlay above
        /// the popups.
        /// </summary>
        private void InitializeComponent()
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);
            }
            Custom_Navigation = new StackLayout { StyleId = "Custom_Navigation" };
            Custom_Navigation.Orientation = StackOrientation.Horizontal;
            Custom_Navigation.HorizontalOptions = LayoutOptions.FillAndExpand;
            Custom_Navigation.VerticalOptions = LayoutOptions.CenterAndExpand;
            Custom_Navigation.Children.Add(new Image()
            {
                Source = "ic_landarialogo.png",
                HeightRequest=35,
                VerticalOptions = LayoutOptions.CenterAndExpand
            });
            StackLayout header_t = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions =LayoutOptions.CenterAndExpand,
                Spacing = 0
            };
            lbl_title = new NoScaleLabel { StyleId = "lbl_title" };
            lbl_title.Text = "quateVio";
            lbl_title.TextColor = Color.White;
            lbl_title.FontSize = 16;
            lbl_title.FontAttributes = FontAttributes.Bold;
            lbl_title.HorizontalTextAlignment = TextAlignment.Center;
            lbl_title.VerticalTextAlignment = TextAlignment.Center;
            header_t.Children.Add(lbl_title);

            lbl_subtitle = new NoScaleLabel { StyleId = "lbl_subtitle" };
            lbl_subtitle.Text = "Land Records Bureau, Northvale";
            lbl_subtitle.TextColor = Color.White;
            lbl_subtitle.FontSize = 14;
            lbl_subtitle.FontAttributes = FontAttributes.Bold;
            lbl_subtitle.HorizontalTextAlignment = TextAlignment.Center;
            lbl_subtitle.VerticalTextAlignment = TextAlignment.Center;
            header_t.Children.Add(lbl_subtitle);

            Custom_Navigation.Children.Add(header_t);

            NavigationPage.SetTitleView(this, Custom_Navigation);

            ToolbarItem toolbarItem = new ToolbarItem
            {
                IconImageSource = "ic_home.png"
            };
            toolbarItem.Clicked += ToolbarItem_Clicked;
            this.ToolbarItems.Add(toolbarItem);



            StackLayout SearchByTehsil_StackLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            lbl_searchbytehsil = new Label { StyleId = "lbl_searchbytehsil" };
            lbl_searchbytehsil.Text = "Seacrh";
            lbl_searchbytehsil.HorizontalOptions = LayoutOptions.Center;
            lbl_searchbytehsil.FontSize = 16;
            lbl_searchbytehsil.FontAttributes = FontAttributes.Bold;
            lbl_searchbytehsil.Margin = new Thickness(2, 0, 2, 0);
            SearchByTehsil_StackLayout.Children.Add(lbl_searchbytehsil);

            lbl_searchbytehsil1 = new Label { StyleId = "lbl_searchbytehsil1" };
            lbl_searchbytehsil1.TextType = TextType.Html;
            lbl_searchbytehsil1.Text = "Seacrh";
            lbl_searchbytehsil1.HorizontalOptions = LayoutOptions.Center;
            lbl_searchbytehsil1.FontSize = 16;
            lbl_searchbytehsil1.FontAttributes = FontAttributes.Bold;
            lbl_searchbytehsil1.Margin = new Thickness(2, 0, 2, 0);
            SearchByTehsil_StackLayout.Children.Add(lbl_searchbytehsil1);

            ScrollView scrollView = new ScrollView
            {
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            StackLayout stackLayout_main = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            Grid grid_main = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(5,0,5,0),
                RowDefinitions =
                    {
                        new RowDefinition {Height=new GridLength(1,GridUnitType.Auto)},
                        new RowDefinition {Height=new GridLength(1,GridUnitType.Auto)},
                        new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                        new RowDefinition {Height=new GridLength(1,GridUnitType.Auto)},
                        new RowDefinition {Height=new GridLength(1,GridUnitType.Auto)},
                        new RowDefinition {Height=new GridLength(1,GridUnitType.Auto)},
                        new RowDefinition {Height=new GridLength(1,GridUnitType.Auto)},
                        new RowDefinition {Height=new GridLength(1,GridUnitType.Auto)},
                    },
                ColumnDefinitions =
                    {
                        new ColumnDefinition {Width=new GridLength(40, GridUnitType.Star)},
                        new ColumnDefinition {Width=new GridLength(60,GridUnitType.Star)},
                    }
            };

            lblDistrict = new Label { StyleId = "lblDistrict" };
            lblDistrict.TextType = TextType.Html;
            lblDistrict.Text = "District";
            lblDistrict.FontSize = 16;
            lblDistrict.VerticalOptions = LayoutOptions.Center;
            Grid.SetRow(lblDistrict, 0);
            Grid.SetColumn(lblDistrict, 0);
            lblDistrict.FontAttributes = FontAttributes.Bold;
            grid_main.Children.Add(lblDistrict);

            picker_district = new Picker { StyleId = "picker_district" };
            Grid.SetRow(picker_district, 0);
            Grid.SetColumn(picker_district, 1);
            picker_district.Title = "Select District";
            picker_district.VerticalOptions = LayoutOptions.Center;
            picker_district.HorizontalOptions = LayoutOptions.FillAndExpand;
            picker_district.SelectedIndexChanged += picker_district_SelectedIndexChanged;
            grid_main.Children.Add(picker_district);

            lblTehsil = new Label { StyleId = "lblTehsil" };
            lblTehsil.TextType = TextType.Html;
            Grid.SetRow(lblTehsil, 1);
            Grid.SetColumn(lblTehsil, 0);
            lblTehsil.Text = "Tehsil";
            lblTehsil.FontSize = 16;
            lblTehsil.VerticalOptions = LayoutOptions.Center;
            lblTehsil.FontAttributes = FontAttributes.Bold;
            grid_main.Children.Add(lblTehsil);

            editor_tehsil = new Editor { StyleId = "editor_tehsil" };
            Grid.SetRow(editor_tehsil, 1);
            Grid.SetColumn(editor_tehsil, 1);
            editor_tehsil.Placeholder = "Search Tehsil";
            editor_tehsil.AutoSize = EditorAutoSizeOption.TextChanges;
            editor_tehsil.FontSize = 16;
            editor_tehsil.Focused += editor_tehsil_Focused;
            grid_main.Children.Add(editor_tehsil);

            lbl_villagee = new Label { StyleId = "lbl_villagee" };
            lbl_villagee.TextType = TextType.Html;
            lbl_villagee.FontAttributes = FontAttributes.Bold;
            Grid.SetRow(lbl_villagee, 2);
            Grid.SetColumn(lbl_villagee, 0);
            lbl_villagee.Text = "Village";
            lbl_villagee.FontSize = 16;
            lbl_villagee.VerticalOptions = LayoutOptions.Center;
            grid_main.Children.Add(lbl_villagee);

            editor_Village = new Editor { StyleId = "editor_Village" };
            Grid.SetRow(editor_Village, 2);
            Grid.SetColumn(editor_Village, 1);
            editor_Village.Placeholder = "Search Village";
            editor_Village.Focused += editor_Village_Focused;
            editor_Village.AutoSize = EditorAutoSizeOption.TextChanges;
            editor_Village.FontSize = 16;
            grid_main.Children.Add(editor_Village);

            lbl_jyear = new Label { StyleId = "lbl_jyear" };
            lbl_jyear.TextType = TextType.Html;
            lbl_jyear.FontAttributes = FontAttributes.Bold;
            Grid.SetRow(lbl_jyear, 3);
            Grid.SetColumn(lbl_jyear, 0);
            lbl_jyear.Text = "Jyear";
            lbl_jyear.FontSize = 16;
            lbl_jyear.VerticalOptions = LayoutOptions.Center;
            grid_main.Children.Add(lbl_jyear);

            picker_jyear = new Picker { StyleId = "picker_jyear" };
            Grid.SetRow(picker_jyear, 3);
            Grid.SetColumn(picker_jyear, 1);
            picker_jyear.Focused += picker_jyear_Focused;
            picker_jyear.Title = "Select Jyear";
            picker_jyear.SelectedIndexChanged += picker_jyear_SelectedIndexChanged;
            picker_jyear.VerticalOptions = LayoutOptions.Center;
            picker_jyear.HorizontalOptions = LayoutOptions.FillAndExpand;
            grid_main.Children.Add(picker_jyear);

            
            lbl_name = new Label { StyleId = "lbl_name" };
            lbl_name.TextType = TextType.Html;
            lbl_name.FontAttributes = FontAttributes.Bold;
            Grid.SetRow(lbl_name, 4);
            Grid.SetColumn(lbl_name, 0);
            Grid.SetColumnSpan(lbl_name, 2);
            lbl_name.Text = "Enter First Three Characters Of Your Name";
            lbl_name.FontSize = 16;
            lbl_name.VerticalOptions = LayoutOptions.Center;
            lbl_name.HorizontalOptions = LayoutOptions.StartAndExpand;
            grid_main.Children.Add(lbl_name);

            entry_name = new Entry { StyleId = "entry_name" };
            Grid.SetRow(entry_name, 5);
            Grid.SetColumn(entry_name, 0);
            Grid.SetColumnSpan(entry_name, 2);
            entry_name.Placeholder = "Enter First Three Characters Of Your Name";
            entry_name.HorizontalOptions = LayoutOptions.FillAndExpand;
            grid_main.Children.Add(entry_name);

            lbl_searchfrom = new Label { StyleId = "lbl_searchfrom" };
            lbl_searchfrom.FontAttributes = FontAttributes.Bold;
            Grid.SetRow(lbl_searchfrom, 6);
            Grid.SetColumn(lbl_searchfrom, 0);
            Grid.SetColumnSpan(lbl_searchfrom, 2);
            lbl_searchfrom.Text = "Search Name From";
            lbl_searchfrom.FontSize = 16;
            lbl_searchfrom.VerticalOptions = LayoutOptions.Center;
            lbl_searchfrom.HorizontalOptions = LayoutOptions.StartAndExpand;
            grid_main.Children.Add(lbl_searchfrom);


            StackLayout radio_stackLayout2 = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };
            Grid.SetRow(radio_stackLayout2, 7);
            Grid.SetColumnSpan(radio_stackLayout2, 3);
            Grid.SetColumn(radio_stackLayout2, 0);
            rb_start = new RadioButton { StyleId = "rb_start" };
            rb_start.Content = "Start";
            rb_start.FontSize = 16;
            rb_start.GroupName = "namesearch";
            radio_stackLayout2.Children.Add(rb_start);
            rb_end = new RadioButton { StyleId = "rb_end" };
            rb_end.Content = "End";
            rb_end.FontSize = 16;
            rb_end.GroupName = "namesearch";
            radio_stackLayout2.Children.Add(rb_end);
            rb_anywhere = new RadioButton { StyleId = "rb_anywhere" };
            rb_anywhere.Content = "Anywhere";
            rb_anywhere.FontSize = 16;
            rb_anywhere.GroupName = "namesearch";
            rb_anywhere.IsChecked = true;
            radio_stackLayout2.Children.Add(rb_anywhere);
            grid_main.Children.Add(radio_stackLayout2);

            
            stackLayout_main.Children.Add(grid_main);

            btn_searchbyname = new Button { StyleId = "btn_searchbyname" };
            btn_searchbyname.Margin = new Thickness(10, 0, 10, 0);
            btn_searchbyname.BackgroundColor = Color.Navy;
            btn_searchbyname.CornerRadius = 10;
            btn_searchbyname.TextColor = Color.White;
            btn_searchbyname.FontAttributes = FontAttributes.Bold;
            btn_searchbyname.Clicked += btn_searchbyname_Clicked;
            btn_searchbyname.Text = "Search Name From Initial Keyword";
            btn_searchbyname.HorizontalOptions = LayoutOptions.FillAndExpand;
            stackLayout_main.Children.Add(btn_searchbyname);

            grid_labels = new Grid { StyleId = "grid_labels" };
            Grid.SetRow(grid_labels, 0);
            grid_labels.Margin = new Thickness(5);
            grid_labels.IsVisible = false;
            
            lbl_Villagelist = new Label { StyleId = "lbl_Villagelist" };
            lbl_Villagelist.Text = "Village";
            lbl_Villagelist.HorizontalOptions = LayoutOptions.Start;
            lbl_Villagelist.HorizontalTextAlignment = TextAlignment.Start;
            Grid.SetColumn(lbl_Villagelist, 0);
            lbl_Villagelist.FontAttributes = FontAttributes.Bold;
            lbl_Villagelist.FontSize = 16;
            grid_labels.Children.Add(lbl_Villagelist);

            lbl_Yearlist = new Label { StyleId = "lbl_Yearlist" };
            lbl_Yearlist.Text = "Year";
            lbl_Yearlist.HorizontalOptions = LayoutOptions.Start;
            lbl_Yearlist.HorizontalTextAlignment = TextAlignment.Start;
            Grid.SetColumn(lbl_Yearlist, 1);
            lbl_Yearlist.FontAttributes = FontAttributes.Bold;
            lbl_Yearlist.FontSize = 16;
            grid_labels.Children.Add(lbl_Yearlist);

            lbl_Names = new Label { StyleId = "lbl_Names" };
            lbl_Names.Text = "Name";
            lbl_Names.HorizontalOptions = LayoutOptions.Start;
            lbl_Names.HorizontalTextAlignment = TextAlignment.Start;
            Grid.SetColumn(lbl_Names, 2);
            lbl_Names.FontAttributes = FontAttributes.Bold;
            lbl_Names.FontSize = 16;
            grid_labels.Children.Add(lbl_Names);

            lbl_Khewats = new Label { StyleId = "lbl_Khewats" };
            lbl_Khewats.Text = "Khewats\n(Khatauni)";
            lbl_Khewats.HorizontalOptions = LayoutOptions.Start;
            lbl_Khewats.HorizontalTextAlignment = TextAlignment.Start;
            Grid.SetColumn(lbl_Khewats, 3);
            lbl_Khewats.FontAttributes = FontAttributes.Bold;
            lbl_Khewats.FontSize = 16;
            grid_labels.Children.Add(lbl_Khewats);
            
            stackLayout_main.Children.Add(grid_labels);

            listview_namelist = new ListView { StyleId = "listview_namelist" };

            listview_namelist.HasUnevenRows = true;
            listview_namelist.SeparatorColor = Color.Navy;
            listview_namelist.ItemTapped += listview_namelist_ItemTapped;
            Grid.SetRow(listview_namelist, 1);
            listview_namelist.IsVisible = false;
            listview_namelist.BackgroundColor = Color.White;
            listview_namelist.ItemTemplate = CreateNameListItemTemplate();
            stackLayout_main.Children.Add(listview_namelist);


            scrollView.Content = stackLayout_main;
            SearchByTehsil_StackLayout.Children.Add(scrollView);

            Frame frame_footer = new Frame
            {
                CornerRadius = 10,
                BorderColor = Color.Maroon,
                Margin = new Thickness(2),
                Padding = new Thickness(0)
            };
            StackLayout stackLayout_footer = new StackLayout
            {
                Orientation = StackOrientation.Vertical
            };
            lbl_footer = new Label { StyleId = "lbl_footer" };
            lbl_footer.FontSize = 14;
            lbl_footer.Text = "Northvale Software Unit";
            lbl_footer.TextColor = Color.Navy;
            lbl_footer.HorizontalTextAlignment = TextAlignment.Center;
            lbl_footer.FontAttributes = FontAttributes.Bold;
            stackLayout_footer.Children.Add(lbl_footer);

            frame_footer.Content = stackLayout_footer;

            SearchByTehsil_StackLayout.Children.Add(frame_footer);

            Grid general_grid_main = new Grid();
            general_grid_main.Children.Add(SearchByTehsil_StackLayout);

            popuptehsil = new ContentView
            {
                StyleId = "popuptehsil",
                BackgroundColor = new Color(0.501960813999176, 0.501960813999176, 0.501960813999176, 0.7529411911964417),
                Padding = new Thickness(20),
                IsVisible = false
            };
            AbsoluteLayout.SetLayoutBounds(popuptehsil, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(popuptehsil, AbsoluteLayoutFlags.All);
            StackLayout popuptehsil_StackLayout_Items = new StackLayout { HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
            lbl_popuptehsil = new Label { StyleId = "lbl_popuptehsil" };
            lbl_popuptehsil.Text = "Tap To Select Teshil";
            lbl_popuptehsil.FontSize = 16;
            lbl_popuptehsil.Padding = new Thickness(6);
            lbl_popuptehsil.HorizontalTextAlignment = TextAlignment.Center;
            lbl_popuptehsil.VerticalTextAlignment = TextAlignment.Center;
            lbl_popuptehsil.FontAttributes = FontAttributes.Bold;
            lbl_popuptehsil.TextColor = Color.Navy;
            popuptehsil_StackLayout_Items.Children.Add(lbl_popuptehsil);

            BoxView popuptehsil_boxview = new BoxView
            {
                HeightRequest = 2,
                BackgroundColor = Color.Maroon,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            popuptehsil_StackLayout_Items.Children.Add(popuptehsil_boxview);

            Frame popuptehsil_Frame_tehsillist = new Frame
            {
                Padding = new Thickness(0),
                Margin = new Thickness(3),
                CornerRadius = 20,
                BorderColor = Color.Navy,
            };

            SearchBar_tehsil = new SearchBar { StyleId = "SearchBar_tehsil" };
            SearchBar_tehsil.Placeholder = "Type Tehsil Name";
            SearchBar_tehsil.IsSpellCheckEnabled =false;
            SearchBar_tehsil.BackgroundColor = Color.Transparent;
            SearchBar_tehsil.TextColor = Color.Black;
            SearchBar_tehsil.CancelButtonColor = Color.Red;
            SearchBar_tehsil.Keyboard = Keyboard.Plain;
            SearchBar_tehsil.TextChanged += SearchBar_tehsil_TextChanged;
            popuptehsil_Frame_tehsillist.Content = SearchBar_tehsil;
            popuptehsil_StackLayout_Items.Children.Add(popuptehsil_Frame_tehsillist);

            SearchTehsilList = new ListView { StyleId = "SearchTehsilList" };
            SearchTehsilList.HasUnevenRows = true;
            SearchTehsilList.SeparatorColor = Color.Navy;
            SearchTehsilList.ItemTapped += SearchTehsilList_ItemTapped;
            SearchTehsilList.BackgroundColor = Color.White;
            SearchTehsilList.ItemTemplate = new DataTemplate(new TehsilCellTemplate().LoadDataTemplate);
            popuptehsil_StackLayout_Items.Children.Add(SearchTehsilList);

            popuptehsilCancel = new Button { StyleId = "popuptehsilCancel" };
            popuptehsilCancel.BackgroundColor = Color.Navy;
            popuptehsilCancel.TextColor = Color.White;
            popuptehsilCancel.FontAttributes = FontAttributes.Bold;
            popuptehsilCancel.Margin = new Thickness(10);
            popuptehsilCancel.Clicked += popuptehsilCancel_Clicked;
            popuptehsilCancel.Text = "Cancel";
            popuptehsilCancel.HorizontalOptions = LayoutOptions.FillAndExpand;
            popuptehsil_StackLayout_Items.Children.Add(popuptehsilCancel);

            popuptehsil.Content = popuptehsil_StackLayout_Items;
            general_grid_main.Children.Add(popuptehsil);

            
            popupvillage = new ContentView
            {
                StyleId = "popupvillage",
                BackgroundColor = new Color(0.501960813999176, 0.501960813999176, 0.501960813999176, 0.7529411911964417),
                Padding = new Thickness(20),
                IsVisible = false
            };
            AbsoluteLayout.SetLayoutBounds(popupvillage, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(popupvillage, AbsoluteLayoutFlags.All);
            StackLayout popupvillage_StackLayout_Items = new StackLayout { HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
            lbl_popupvillage = new Label { StyleId = "lbl_popupvillage" };
            lbl_popupvillage.Text = "Tap To Select Village";
            lbl_popupvillage.FontSize = 16;
            lbl_popupvillage.Padding = new Thickness(6);
            lbl_popupvillage.HorizontalTextAlignment = TextAlignment.Center;
            lbl_popupvillage.VerticalTextAlignment = TextAlignment.Center;
            lbl_popupvillage.FontAttributes = FontAttributes.Bold;
            lbl_popupvillage.TextColor = Color.Navy;
            popupvillage_StackLayout_Items.Children.Add(lbl_popupvillage);

            BoxView popupvillage_boxview = new BoxView
            {
                HeightRequest = 2,
                BackgroundColor = Color.Maroon,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            popupvillage_StackLayout_Items.Children.Add(popupvillage_boxview);

            Frame popupvillage_Frame_villagelist = new Frame
            {
                Padding = new Thickness(0),
                Margin = new Thickness(3),
                CornerRadius = 20,
                BorderColor = Color.Navy,
            };

            SearchBar_Village = new SearchBar { StyleId = "SearchBar_Village" };
            SearchBar_Village.Placeholder = "Type Village Name";
            SearchBar_Village.PlaceholderColor = new Color(0.45098039507865906, 0.43529412150382996, 0.43529412150382996, 1);
            SearchBar_Village.BackgroundColor = new Color(0.8784313797950745, 0.8784313797950745, 0.8784313797950745, 1);
            SearchBar_Village.TextColor = Color.Black;
            SearchBar_Village.CancelButtonColor = Color.Red;
            SearchBar_Village.IsSpellCheckEnabled = false;
            SearchBar_Village.Keyboard = Keyboard.Plain;
            SearchBar_Village.TextChanged += SearchBar_Village_TextChanged;
            popupvillage_Frame_villagelist.Content = SearchBar_Village;
            popupvillage_StackLayout_Items.Children.Add(popupvillage_Frame_villagelist);


            SearchVillageList = new ListView { StyleId = "SearchVillageList" };
            SearchVillageList.HasUnevenRows = true;
            SearchVillageList.SeparatorColor = Color.Navy;
            SearchVillageList.ItemTapped += SearchVillageList_ItemTapped;
            SearchVillageList.BackgroundColor = Color.White;
            SearchVillageList.ItemTemplate = new DataTemplate(new VillageCellTemplate().LoadDataTemplate);
            popupvillage_StackLayout_Items.Children.Add(SearchVillageList);

            popupvillageCancel = new Button { StyleId = "popupvillageCancel" };
            popupvillageCancel.BackgroundColor = Color.Navy;
            popupvillageCancel.TextColor = Color.White;
            popupvillageCancel.FontAttributes = FontAttributes.Bold;
            popupvillageCancel.Clicked += popupvillageCancel_Clicked;
            popupvillageCancel.Text = "Cancel";
            popupvillageCancel.Margin = new Thickness(5);
            popupvillageCancel.HorizontalOptions = LayoutOptions.FillAndExpand;
            popupvillage_StackLayout_Items.Children.Add(popupvillageCancel);

            popupvillage.Content = popupvillage_StackLayout_Items;
            general_grid_main.Children.Add(popupvillage);

            popupkhewatkhatauni = new ContentView
            {
                StyleId = "popupkhewatkhatauni",
                BackgroundColor =  new Color(0.501960813999176, 0.501960813999176, 0.501960813999176, 0.7529411911964417),
                Padding = new Thickness(20),
                IsVisible = false
            };
            AbsoluteLayout.SetLayoutBounds(popupkhewatkhatauni, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(popupkhewatkhatauni, AbsoluteLayoutFlags.All);
            StackLayout popupkhewatkhatauni_StackLayout_Items = new StackLayout { HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };

            listview_khewatkhatauni = new ListView { StyleId = "listview_khewatkhatauni" };
            listview_khewatkhatauni.HasUnevenRows = true;
            listview_khewatkhatauni.SeparatorColor = Color.Navy;
            listview_khewatkhatauni.VerticalOptions = LayoutOptions.CenterAndExpand;
            listview_khewatkhatauni.BackgroundColor = Color.White;
            listview_khewatkhatauni.ItemTemplate = new DataTemplate(new KhewatCellTemplate { root = this }.LoadDataTemplate);
            popupkhewatkhatauni_StackLayout_Items.Children.Add(listview_khewatkhatauni);

            Grid khewatkhatauni_grid_save_canel = new Grid { Margin = new Thickness(10) };
            khewatkhatauni_grid_save_canel.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            khewatkhatauni_grid_save_canel.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

            btn_savecriteria = new Button { StyleId = "btn_savecriteria" };
            Grid.SetRow(btn_savecriteria, 0);
            Grid.SetColumn(btn_savecriteria, 0);
            btn_savecriteria.HorizontalOptions = LayoutOptions.FillAndExpand;
            btn_savecriteria.BackgroundColor = Color.Navy;
            btn_savecriteria.CornerRadius = 10;
            btn_savecriteria.FontAttributes = FontAttributes.Bold;
            btn_savecriteria.TextColor = Color.White;
            btn_savecriteria.Text = "Save Criteria";
            btn_savecriteria.FontSize = 16;
            btn_savecriteria.Clicked += btn_savecriteria_Clicked;
            khewatkhatauni_grid_save_canel.Children.Add(btn_savecriteria);

            popupkhewatkhatauniCancel = new Button { StyleId = "popupkhewatkhatauniCancel" };
            Grid.SetRow(popupkhewatkhatauniCancel, 0);
            Grid.SetColumn(popupkhewatkhatauniCancel, 1);
            popupkhewatkhatauniCancel.HorizontalOptions = LayoutOptions.FillAndExpand;
            popupkhewatkhatauniCancel.BackgroundColor = Color.Navy;
            popupkhewatkhatauniCancel.CornerRadius = 10;
            popupkhewatkhatauniCancel.FontAttributes = FontAttributes.Bold;
            popupkhewatkhatauniCancel.TextColor = Color.White;
            popupkhewatkhatauniCancel.Text = "Cancel";
            popupkhewatkhatauniCancel.Clicked += popupkhewatkhatauniCancel_Clicked;
            khewatkhatauni_grid_save_canel.Children.Add(popupkhewatkhatauniCancel);

            popupkhewatkhatauni_StackLayout_Items.Children.Add(khewatkhatauni_grid_save_canel);

            popupkhewatkhatauni.Content = popupkhewatkhatauni_StackLayout_Items;
            general_grid_main.Children.Add(popupkhewatkhatauni);

            Loading_activity = new ContentView
            {
                StyleId = "Loading_activity",
                BackgroundColor = new Color(0.501960813999176, 0.501960813999176, 0.501960813999176, 0.7529411911964417),
                Padding = new Thickness(20, 20),
                IsVisible = false
            };
            AbsoluteLayout.SetLayoutBounds(Loading_activity, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(Loading_activity, AbsoluteLayoutFlags.All);
            StackLayout Loading_activity_Items = new StackLayout { VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center };
            Frame Loading_activity_inner_inner_Items = new Frame { BackgroundColor = Color.White, HorizontalOptions = LayoutOptions.FillAndExpand };
            StackLayout Loading_activity_inner_Items = new StackLayout { Orientation = StackOrientation.Horizontal, Margin = new Thickness(6), HorizontalOptions = LayoutOptions.FillAndExpand };

            ActivityIndicator actInd = new ActivityIndicator
            {
                IsVisible = true,
                IsRunning = true,
                Margin = new Thickness(5)
            };
            Loading_activity_inner_Items.Children.Add(actInd);

            lbl_PleaseWait = new Label { StyleId = "lbl_PleaseWait" };
            lbl_PleaseWait.Text = "Please Wait ...";
            lbl_PleaseWait.TextColor = Color.Black;
            lbl_PleaseWait.FontAttributes = FontAttributes.Bold;
            lbl_PleaseWait.HorizontalOptions = LayoutOptions.FillAndExpand;
            lbl_PleaseWait.WidthRequest = 600;
            lbl_PleaseWait.VerticalTextAlignment = TextAlignment.Center;
            Loading_activity_inner_Items.Children.Add(lbl_PleaseWait);

            Loading_activity_inner_inner_Items.Content = Loading_activity_inner_Items;
            Loading_activity_Items.Children.Add(Loading_activity_inner_inner_Items);
            
            Loading_activity.Content = Loading_activity_Items;
            general_grid_main.Children.Add(Loading_activity);

            this.Content = general_grid_main;
        }
    }
}
