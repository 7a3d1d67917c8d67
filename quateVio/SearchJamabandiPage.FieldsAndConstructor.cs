/*
 * Builds the jamabandi search page. The constructor creates one database helper per table, sets
 * every label through App.GetLabelByKey, fills the report-type and search-by pickers, and loads
 * all districts into the district picker. Picking a district stores its code and loads that
 * district's tehsils in the saved language. It also resets the village, year, report type and
 * search-by choices. The tehsil editor does not take typing; focusing it opens a popup listing the
 * loaded tehsils. The code fields set here are shared with the page's other handlers, such as the
 * name-based view, which builds saved-search rows from them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using quateVio.Models;
using Xamarin.Forms;

namespace quateVio
{
    public partial class SearchJamabandiPage : ContentPage
    {
        /// <summary>
        /// One helper per local table. Each is created once in the constructor and reused by every
        /// handler of the page.
        /// </summary>
        DistrictMasterDatabase districtMasterDatabase;
        TehsilMasterDatabase tehsilMasterDatabase;
        VillageMasterDatabase villageMasterDatabase;
        JamabandiYearMasterDatabase jamabandiYearMasterDatabase;
        KhewatMasterDatabase khewatMasterDatabase;
        KhatoniMasterDatabase khatoniMasterDatabase;
        KhasraMasterDatabase khasraMasterDatabase;
        OwnerNameDatabase ownerNameDatabase;
        SaveJamabandiDatabase saveJamabandiDatabase;
        ViewJamabandiDatabase viewJamabandiDatabase;

        /// <summary>
        /// Cached query results. The district list also backs the district picker, so a picker
        /// index is an index into this list.
        /// </summary>
        List<DistrictMaster> districtMasterslist;
        List<TehsilMaster> tehsilMasterslist;
        List<VillageMaster> villageMasterslist;
        List<JamabandiYearMaster> jamabandiYearMasterslist;
        List<KhewatMaster> khewatMasterslist;
        List<KhatoniMaster> khatoniMasterslist;
        List<KhasraMaster> khasraMasterslist;
        List<OwnerName> ownerNamelist;
        List<SaveJamabandi> saveJamabandilist;
        List<ViewJamabandi> viewJamabandilist;

        /// <summary>
        /// Codes of the current selection, used in the WHERE clauses and service calls of the other
        /// handlers. districtcode becomes "" when the district selection is cleared.
        /// </summary>
        string districtcode, tehsilcode, villagecode, jamyear;
        string khewatcode, khatonicode, khasracode;
        /// <summary>
        /// These start as empty strings so they can be copied into saved rows before the user picks
        /// anything.
        /// </summary>
        string reporttypeselected = "", optiontypeselected = "";
        string searchedthroughpagename, searchedthroughreporttype = "", searchedthroughoptiontype = "";
        string clickedfrom = "";
        /// <summary>
        /// Used by the name-based flow: the owner name to look up, the derived record type, the
        /// derived KKKF value, and the family id that keys the Family row.
        /// </summary>
        string Familyid, namebaseownername, namebasejamabanditype, namebasekkkfvalues;

        public SearchJamabandiPage()
        {
            InitializeComponent();
            // Written into every SaveJamabandi row as searchedthroughpagename, marking which page
            // made the saved search.
            searchedthroughpagename = "View Jamabandi";
            districtMasterDatabase = new DistrictMasterDatabase();
            tehsilMasterDatabase = new TehsilMasterDatabase();
            villageMasterDatabase = new VillageMasterDatabase();
            jamabandiYearMasterDatabase = new JamabandiYearMasterDatabase();
            khewatMasterDatabase = new KhewatMasterDatabase();
            khatoniMasterDatabase = new KhatoniMasterDatabase();
            khasraMasterDatabase = new KhasraMasterDatabase();
            ownerNameDatabase = new OwnerNameDatabase();
            saveJamabandiDatabase = new SaveJamabandiDatabase();
            viewJamabandiDatabase = new ViewJamabandiDatabase();
            // These four start empty. The district, tehsil and village lists stay null until their
            // queries assign them.
            khewatMasterslist = new List<KhewatMaster>();
            khatoniMasterslist = new List<KhatoniMaster>();
            khasraMasterslist = new List<KhasraMaster>();
            jamabandiYearMasterslist = new List<JamabandiYearMaster>();

            lbl_title.Text = App.GetLabelByKey("appname");
            lbl_subtitle.Text = App.GetLabelByKey("deptt");
            lbl_footer.Text = App.GetLabelByKey("footer");
            lbl_heading.Text = App.GetLabelByKey("SearchJamabandikkk");
            lbl_mandatory.Text = "* " + App.GetLabelByKey("mandatory");
            lbl_District.Text = App.GetLabelByKey("District") + " *";
            picker_district.Title = App.GetLabelByKey("selectdistrict");
            lbl_Tehsil.Text = App.GetLabelByKey("Tehsil") + " *";
            editor_tehsil.Placeholder = App.GetLabelByKey("selecttehsil");
            lbl_village.Text = App.GetLabelByKey("village") + " *";
            editor_Village.Placeholder = App.GetLabelByKey("selectvillage");
            lbl_jyear.Text = App.GetLabelByKey("year") + " *";
            picker_jyear.Title = App.GetLabelByKey("selectjyear");
            lbl_reporttype.Text = App.GetLabelByKey("reporttype") + " *";
            picker_reporttype.Title = App.GetLabelByKey("selectreporttype");
            lbl_optiontype.Text = App.GetLabelByKey("searchBy");
            picker_optiontype.Title = App.GetLabelByKey("searchBy");
            lbl_kkkvalue.Text = App.GetLabelByKey("khewat");
            lbl_shajraname.Text = App.GetLabelByKey("ChooseName");
            lbl_namebasedshajraname.Text = App.GetLabelByKey("ChooseName");
            lbl_notanowner.Text = App.GetLabelByKey("notanowner");
            btn_namejamabandi.Text = App.GetLabelByKey("jamabandi");
            btn_nameshajra.Text = App.GetLabelByKey("shajranasb");
            btn_viewjamabandi.Text = App.GetLabelByKey("viewjamabandi");
            btn_viewjamabandinamebased.Text = App.GetLabelByKey("viewjamabandi");
            btn_downloadpdf.Text = App.GetLabelByKey("pdf");
            btn_downloadpdfnamebased.Text = App.GetLabelByKey("pdf");
            btn_downloadshajra.Text = App.GetLabelByKey("pdf");
            btn_downloadshajranamebased.Text = App.GetLabelByKey("pdf");
            btn_viewmap.Text = App.GetLabelByKey("viewmap");
            btn_savecriteria.Text = App.GetLabelByKey("savecriteria");
            lbl_popuptehsil.Text = App.GetLabelByKey("taptehsil");
            SearchBar_tehsil.Placeholder = App.GetLabelByKey("entertehsil");
            lbl_popupvillage.Text = App.GetLabelByKey("tapvillage");
            SearchBar_Village.Placeholder = App.GetLabelByKey("entervillage");
            lbl_popupshajra.Text = App.GetLabelByKey("ChooseName");
            SearchBar_shajra.Placeholder = App.GetLabelByKey("searchname");
            lbl_popupnamebaseshajra.Text = App.GetLabelByKey("ChooseName");
            SearchBar_namebaseshajra.Placeholder = App.GetLabelByKey("searchname");
            popuptehsilCancel.Text = popupvillageCancel.Text = popupkkkvaluesCancel.Text = App.GetLabelByKey("cancel");
            popupshajraCancel.Text = popupnamebaseshajraCancel.Text = App.GetLabelByKey("cancel");

            SearchTehsilList.ItemTemplate = TehsilItemTemplate();
            SearchVillageList.ItemTemplate = VillageItemTemplate();
            SearchkkkList.ItemTemplate = KKKValueItemTemplate();
            Searchshjaralistview.ItemTemplate = ShajraItemTemplate();
            Searchnamebaseshjaralistview.ItemTemplate = NameBasedShajraItemTemplate();

            loadreporttype();
            loadoptiontype();

            // The list is sorted by English name in both languages, so when local names are shown
            // the picker still follows English order. The display binding changes only the text,
            // so indices keep matching districtMasterslist.
            districtMasterslist = districtMasterDatabase.GetDistrictMaster("Select * from districtMaster  order by districtNameEng ASC").ToList();
            picker_district.ItemsSource = districtMasterslist;
            if (App.Getsavedlanguage() == (int)Helpers.Constants.Languageselected.English)
            {
                picker_district.ItemDisplayBinding = new Binding("districtNameEng");
            }
            else
            {
                picker_district.ItemDisplayBinding = new Binding("districtNameLocal");
            }
            // Preselects the first district. The editors are cleared afterwards so the page starts
            // with no tehsil or village.
            picker_district.SelectedIndex = 0;
            editor_tehsil.Text = "";
            editor_Village.Text = "";
        }

        private void loadreporttype()
        {
            picker_reporttype.ItemsSource = new List<string> { App.GetLabelByKey("jamabandi"), App.GetLabelByKey("shajranasb") };
            // -1 leaves nothing selected, so the user must choose again each time the list is
            // reloaded.
            picker_reporttype.SelectedIndex = -1;
        }

        private void loadoptiontype()
        {
            // Items are labels in the current language, in the order khewat, khatauni, khasra,
            // name.
            picker_optiontype.ItemsSource = new List<string> { App.GetLabelByKey("khewat"), App.GetLabelByKey("khatauni"), App.GetLabelByKey("khasra"), App.GetLabelByKey("name") };
            picker_optiontype.SelectedIndex = -1;
        }

        private void picker_district_SelectedIndexChanged(object sender, EventArgs e)
        {
            // -1 means the selection was cleared. Only the code is reset; the loaded tehsils stay
            // as they were.
            if (picker_district.SelectedIndex == -1)
            {
                districtcode = "";
            }
            else
            {
                // Valid because picker_district.ItemsSource is this same list, in the same order.
                districtcode = districtMasterslist.ElementAt(picker_district.SelectedIndex).districtcode;
                editor_tehsil.Text = "";
                if (App.Getsavedlanguage() == (int)Helpers.Constants.Languageselected.English)
                {
                    // The language-specific name column is aliased to tehsilName, so one model
                    // property serves both languages. districtcode is passed as a ? parameter.
                    tehsilMasterslist = tehsilMasterDatabase.GetTehsilMasterCustom("Select districtcode,tehsilcode,tehsilNameEng as tehsilName from TehsilMaster where districtcode = ? order by tehsilNameEng ASC", new string[] { districtcode }).ToList();
                }
                else
                {
                    tehsilMasterslist = tehsilMasterDatabase.GetTehsilMasterCustom("Select districtcode,tehsilcode,tehsilNameLocal as tehsilName from TehsilMaster where districtcode = ? order by tehsilNameLocal ASC", new string[] { districtcode }).ToList();
                }
                // Moving focus here opens the tehsil popup when editor_tehsil_Focused handles this
                // editor's Focused event.
                editor_tehsil.Focus();
                // Everything below the district depends on it, so the village, year, report type
                // and search-by choices are reset.
                editor_Village.Text = "";
                picker_jyear.SelectedItem = null;
                loadreporttype();
                loadoptiontype();
            }
        }

        private void editor_tehsil_Focused(object sender, FocusEventArgs e)
        {
            // The editor acts as a button: focusing it only opens the popup with the tehsils
            // loaded for the current district.
            popuptehsil.IsVisible = true;
            SearchTehsilList.ItemsSource = tehsilMasterslist;
            // Unfocusing lets the next tap focus the editor again and reopen the popup.
            editor_tehsil.Unfocus();
        }
    }
}
