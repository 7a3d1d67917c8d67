/*
 * Shows two saved-record views as tabs of one page, passing each the same district, tehsil,
 * village, year and search context given to the constructor. The tab bar sits at the bottom on
 * Android, and the page opens on the tab chosen by App.CurrentTabpageIndex.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;
using static Xamarin.Forms.PlatformConfiguration.AndroidSpecific.TabbedPage;

namespace quateVio
{
 	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SavedRecordsTabbedPage : Xamarin.Forms.TabbedPage
	{


		string DistrictCode, TehsilCode, VillageCode, Jyear, DistrictName, TehsilName, VillageName, searchedthrupagename, searchedoptionby, searchedreportby;

		public SavedRecordsTabbedPage (string districtCode, string tehsilCode, string villageCode, string jyear, string districtName, string tehsilName, string villageName,string searchedthroughpagename,string searchthrureport,string searchthruoption)
		{
			InitializeComponent ();

			DistrictCode = districtCode;
			TehsilCode = tehsilCode;
			VillageCode = villageCode;
			Jyear = jyear;

			DistrictName = districtName;
			TehsilName = tehsilName;
			VillageName = villageName;

			// The report and option values arrive in that order and are forwarded in the same
			// order to both child pages.
			searchedreportby = searchthrureport;
			searchedoptionby = searchthruoption;
			searchedthrupagename = searchedthroughpagename;

			lbl_title.Text = App.GetLabelByKey("appname");
			lbl_subtitle.Text = App.GetLabelByKey("deptt");

			On<Android>().SetToolbarPlacement(ToolbarPlacement.Bottom);
			// Order of adding sets tab indexes: 0 is the Jamabandi view, 1 the Shajra view.
			Children.Add(new ViewSavedJamabandiPage(DistrictCode, TehsilCode,VillageCode,Jyear,DistrictName,TehsilName,VillageName, searchedthrupagename, searchedreportby, searchedoptionby));
			Children.Add(new ViewSavedShajraPage(DistrictCode, TehsilCode, VillageCode, Jyear, DistrictName, TehsilName, VillageName, searchedthrupagename, searchedreportby, searchedoptionby));
			// With exactly two children, App.CurrentTabpageIndex must be 0 or 1, or the indexer
			// throws.
			CurrentPage = Children[App.CurrentTabpageIndex];



		}
		void ToolbarItem_Clicked(object sender, EventArgs e)
		{
			// Replacing MainPage drops the whole navigation stack, this page included, instead of
			// popping back.
			Xamarin.Forms.Application.Current.MainPage = new NavigationPage(new MainPage())
			{
				BarBackgroundColor = Color.FromHex("#598cc3"),
				BarTextColor = Color.WhiteSmoke
			};
		}
	}
}
