/*
 * Settings screen that refreshes locally stored district, tehsil and village master data from a
 * web service and switches the app's display language. The constructor first reloads
 * App.MyLanguage from the LanguageMaster table and then localizes every label through
 * App.GetLabelByKey. A village refresh takes two steps: the update-village button opens a popup
 * and fills the district picker, and the popup's update button sends the chosen districtcode.
 * Language changes write languagepref into the SavePreferences table, refresh App.Language,
 * App.MyLanguage and App.savedUserPreferList, then replace the root page with a new PreferencePage
 * so its constructor redraws every label in the new language.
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
    public partial class PreferencePage : ContentPage
    {
        DistrictMasterDatabase districtMasterdatabase = new DistrictMasterDatabase();
        TehsilMasterDatabase tehsilMasterDatabase = new TehsilMasterDatabase();
        VillageMasterDatabase villageMasterDatabase = new VillageMasterDatabase();
        LanguageMasterDatabase languageMasterDatabase = new LanguageMasterDatabase();
        SavePreferenceDatabase savePreferenceDatabase = new SavePreferenceDatabase();
        /// <summary>
        /// Filled when the village popup opens; its order must match the picker's items, because
        /// picker_district_SelectedIndexChanged indexes into it by position.
        /// </summary>
        List<DistrictMaster> districtMasterlist;
        /// <summary>
        /// District chosen in the village popup, read later by popupVillageUpdate_Clicked.
        /// </summary>
        string districtcode;
        List<SavePreferences> savePreferenceslist;
        /// <summary>
        /// Language chosen but not yet applied; the toggle button and the language popup's update
        /// button both write it to storage.
        /// </summary>
        int languagecode;
        public PreferencePage()
        {
            InitializeComponent();
            lbl_title.Text = App.GetLabelByKey("appname");
            lbl_subtitle.Text = App.GetLabelByKey("deptt");
            lbl_footer.Text = App.GetLabelByKey("footer");
            lbl_disclaimer.Text = App.GetLabelByKey("disclaimer");
            lbl_disclaimertext.Text = App.GetLabelByKey("disclaimervalue");
            // The date shown is the device's current date when the page is built.
            lbl_appversion.Text = "Version : " + VersionTracking.CurrentVersion + " (" + "Updated On" + " : " + System.DateTime.Now.ToString("dd/MM/yyyy") + ")";
            // For each key, the query returns ResourceValue when App.Language is 0 and
            // LocalResourceValue otherwise, aliased as ResourceValue; with App.Language = 1 the
            // test "(1 = 0)" is false, so local text is used. Labels set above this line read
            // App.MyLanguage as it was before this reload, and labels below read the reloaded
            // list.
            App.MyLanguage = languageMasterDatabase.GetLanguageMaster(string.Format("select MultipleResourceKey,ResourceKey, (case when ({0} = 0) then ResourceValue else LocalResourceValue end)ResourceValue from  LanguageMaster", App.Language)).ToList();

            lbl_heading.Text = App.GetLabelByKey("Preferences");
            btn_upddisteh.Text = App.GetLabelByKey("updatedisteh");
            btn_updvillage.Text = App.GetLabelByKey("updatevill");
            picker_district.Title = App.GetLabelByKey("updatevill");
            lbl_selelang.Text = App.GetLabelByKey("language");
            // The picker's item positions double as language codes, so the saved language selects
            // its own entry.
            picker_language.SelectedIndex = App.Language;
            btn_language.Text = App.GetLabelByKey("language");
            lbl_seldis.Text = App.GetLabelByKey("selectdistrict");
            popupDistrictCancel.Text = App.GetLabelByKey("cancel");
            popupDistrictUpdate.Text = App.GetLabelByKey("update");
            popuplanguageCancel.Text = App.GetLabelByKey("cancel");
            popuplanguageUpdate.Text = App.GetLabelByKey("update");
        }

        /// <summary>
        /// Refreshes districts and then tehsils while the loading overlay is shown, but only when
        /// the device reports internet access.
        /// </summary>
        private async void btn_upddisteh_Clicked(object sender, EventArgs e)
        {
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                Loading_activity.IsVisible = true;
                lbl_PleaseWait.Text = App.GetLabelByKey("plswait") + "\n" + App.GetLabelByKey("updatingdis");

                HitServices service = new HitServices();
                // Only the district call's status decides the success alert; the tehsil call's
                // result is never read, and a status other than 200 shows no message.
                int result = await service.UpdateDistrict();
                await service.UpdateTehsil();

                Loading_activity.IsVisible = false;

                if (result == 200)
                {
                    await Application.Current.MainPage.DisplayAlert(App.Apptitle, App.GetLabelByKey("successupdate"), App.GetLabelByKey("close"));

                }
            }
            else
            {
                await DisplayAlert(App.Apptitle, App.GetLabelByKey("nointernet"), App.GetLabelByKey("close"));
            }
        }



        /// <summary>
        /// Opens the district popup and binds the picker to districts sorted by English name,
        /// showing the English or local name depending on the current language.
        /// </summary>
        private void btn_updvillage_Clicked(object sender, EventArgs e)
        {
            popupDistrict.IsVisible = true;
            districtMasterlist = districtMasterdatabase.GetDistrictMaster("Select * from districtmaster order by districtNameEng ASC").ToList();
            picker_district.ItemsSource = districtMasterlist;
            if (App.Language == (int)Helpers.Constants.Languageselected.English)
            {
                picker_district.ItemDisplayBinding = new Binding("districtNameEng");
            }
            else
            {
                picker_district.ItemDisplayBinding = new Binding("districtNameLocal");
            }
            // If this changes the index, it raises picker_district_SelectedIndexChanged, so
            // districtcode starts as the first district's code before the user makes a choice.
            picker_district.SelectedIndex = 0;
        }

        private void picker_district_SelectedIndexChanged(object sender, EventArgs e)
        {
            // An index of -1 means nothing is selected, so the code is cleared rather than
            // indexing into the list.
            if (picker_district.SelectedIndex != -1)
            {
                districtcode = districtMasterlist.ElementAt(picker_district.SelectedIndex).districtcode;
            }
            else
            {
                districtcode = "";
            }
        }

        private void popupDistrictCancel_Clicked(object sender, EventArgs e)
        {
            popupDistrict.IsVisible = false;
        }

        /// <summary>
        /// Sends the district code chosen in the popup to the village update service, then hides
        /// both the loading overlay and the popup before any alert appears.
        /// </summary>
        private async void popupVillageUpdate_Clicked(object sender, EventArgs e)
        {
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                Loading_activity.IsVisible = true;
                lbl_PleaseWait.Text = App.GetLabelByKey("plswaitvillage");

                HitServices service = new HitServices();
                int result = await service.UpdateVillages(districtcode, "99");

                Loading_activity.IsVisible = false;
                popupDistrict.IsVisible = false;

                if (result == 200)
                {
                    await Application.Current.MainPage.DisplayAlert(App.Apptitle, App.GetLabelByKey("successupdate"), App.GetLabelByKey("close"));
                }
            }
            else
            {
                await DisplayAlert(App.Apptitle, App.GetLabelByKey("nointernet"), App.GetLabelByKey("close"));
            }
        }

        /// <summary>
        /// Replaces the whole navigation root with a new MainPage, so this page and any pages
        /// stacked under it are dropped rather than popped.
        /// </summary>
        private void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            Application.Current.MainPage = new NavigationPage(new MainPage())
            {
                BarBackgroundColor = Color.FromHex("#598cc3"),
                BarTextColor = Color.WhiteSmoke,
            };
        }

        /// <summary>
        /// Toggles between English and Hindi: if the current language is English it switches to
        /// Hindi, and any other language switches to English. The choice is stored and applied at
        /// once, with no need for the language popup.
        /// </summary>
        private void btn_language_Clicked(object sender, EventArgs e)
        {
            picker_language.Title = App.GetLabelByKey("language");
            if (App.Language == (int)Helpers.Constants.Languageselected.English)
            {
                languagecode = (int)Helpers.Constants.Languageselected.Hindi;

                savePreferenceslist = savePreferenceDatabase.GetSavePreference("select * from SavePreferences").ToList();

                SavePreferences s = new SavePreferences();
                s.languagepref = languagecode;

                // If a stored preference row exists, its language is updated in place; otherwise
                // the table is cleared and one new row is added.
                if (savePreferenceslist.Any())//Update
                {
                    savePreferenceDatabase.UpdateSavePreferences(languagecode);
                }
                else // save
                {
                    savePreferenceDatabase.DeleteSavePreferences();
                    savePreferenceDatabase.AddSavePreferences(s);
                }

                App.Language = languagecode;
                App.MyLanguage = languageMasterDatabase.GetLanguageMaster(string.Format("select MultipleResourceKey,ResourceKey, (case when ({0} = 0) then ResourceValue else LocalResourceValue end)ResourceValue from  LanguageMaster", App.Language)).ToList();
                // Reread after the write so the app-wide list reflects what is actually stored.
                App.savedUserPreferList = savePreferenceDatabase.GetSavePreference("select * from SavePreferences").ToList();

                // Building a new PreferencePage reruns its constructor, and that is what redraws
                // all labels in the new language; the bar colours repeat those used by the other
                // page swaps.
                Application.Current.MainPage = new NavigationPage(new PreferencePage())
                {
                    BarBackgroundColor = Color.FromHex("#598cc3"),
                    BarTextColor = Color.WhiteSmoke,
                };
            }
            else
            {
                languagecode = (int)Helpers.Constants.Languageselected.English;
                savePreferenceslist = savePreferenceDatabase.GetSavePreference("select * from SavePreferences").ToList();
                SavePreferences s = new SavePreferences();
                s.languagepref = languagecode;

                if (savePreferenceslist.Any())//Update
                {
                    savePreferenceDatabase.UpdateSavePreferences(languagecode);
                }
                else // save
                {
                    savePreferenceDatabase.DeleteSavePreferences();
                    savePreferenceDatabase.AddSavePreferences(s);
                }

                App.Language = languagecode;
                App.MyLanguage = languageMasterDatabase.GetLanguageMaster(string.Format("select MultipleResourceKey,ResourceKey, (case when ({0} = 0) then ResourceValue else LocalResourceValue end)ResourceValue from  LanguageMaster", App.Language)).ToList();
                App.savedUserPreferList = savePreferenceDatabase.GetSavePreference("select * from SavePreferences").ToList();


                Application.Current.MainPage = new NavigationPage(new PreferencePage())
                {
                    BarBackgroundColor = Color.FromHex("#598cc3"),
                    BarTextColor = Color.WhiteSmoke,
                };
            }
        }

        /// <summary>
        /// Only records the picked language; nothing is stored or applied until
        /// popuplanguageUpdate_Clicked runs. With no selection it falls back to English.
        /// </summary>
        private void picker_language_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (picker_language.SelectedIndex != -1)
            {
                languagecode = picker_language.SelectedIndex;
            }
            else
            {
                languagecode = (int)Helpers.Constants.Languageselected.English;
            }
        }

        private void popuplanguageCancel_Clicked(object sender, EventArgs e)
        {
            popuplanguage.IsVisible = false;
        }

        /// <summary>
        /// Stores and applies the language chosen in the popup picker, using the same update-or-add
        /// steps as the toggle button, then rebuilds this page in that language.
        /// </summary>
        private void popuplanguageUpdate_Clicked(object sender, EventArgs e)
        {
            savePreferenceslist = savePreferenceDatabase.GetSavePreference("select * from SavePreferences").ToList();
            SavePreferences s = new SavePreferences();
            s.languagepref = languagecode;

            if (savePreferenceslist.Any())//Update
            {
                savePreferenceDatabase.UpdateSavePreferences(languagecode);
            }
            else // save
            {
                savePreferenceDatabase.DeleteSavePreferences();
                savePreferenceDatabase.AddSavePreferences(s);
            }

            App.Language = languagecode;
            App.MyLanguage = languageMasterDatabase.GetLanguageMaster(string.Format("select MultipleResourceKey,ResourceKey, (case when ({0} = 0) then ResourceValue else LocalResourceValue end)ResourceValue from  LanguageMaster", App.Language)).ToList();
            App.savedUserPreferList = savePreferenceDatabase.GetSavePreference("select * from SavePreferences").ToList();


            // The popup is hidden before the page is swapped out, although the new page built
            // below has its own fresh controls.
            popuplanguage.IsVisible = false;

            Application.Current.MainPage = new NavigationPage(new PreferencePage())
            {
                BarBackgroundColor = Color.FromHex("#598cc3"),
                BarTextColor = Color.WhiteSmoke,
            };
        }
    }
}
