/*
 * Lets the user choose English or Hindi, saves that choice in the SavePreferences table, reloads
 * the app-wide label list in that language, and then replaces the root page. Both tap handlers
 * follow the same order: read the stored preferences, update them or insert a new row, set
 * App.Language, reload App.MyLanguage from LanguageMaster, refresh App.savedUserPreferList, and
 * open PreferencePage. The toolbar handler skips all of this and only returns to MainPage.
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
    public partial class ChangeLanguagePage : ContentPage
    {

        private LanguageMasterDatabase languageMasterDatabase;
        private SavePreferenceDatabase savePreferenceDatabase;
        private List<SavePreferences> savePreferenceslist;

        /// <summary>
        /// Overwritten by each tap handler before it is read, so it always holds the language just
        /// tapped.
        /// </summary>
        int languagecode;



        public ChangeLanguagePage()
        {
            InitializeComponent();
            // Labels come from the label list App already holds, so they show the language chosen
            // earlier, not the one tapped here.
            lbl_title.Text = App.GetLabelByKey("appname");
            lbl_subtitle.Text = App.GetLabelByKey("deptt");
            lbl_footer.Text = App.GetLabelByKey("footer");
             lbl_taplang.Text = App.GetLabelByKey("tapchnglang");

            languageMasterDatabase = new LanguageMasterDatabase();
            savePreferenceDatabase = new SavePreferenceDatabase();
        }

        void English_Tapped(object sender, System.EventArgs e)
        {
            languagecode = (int)Helpers.Constants.Languageselected.English;


            savePreferenceslist = savePreferenceDatabase.GetSavePreference("select * from SavePreferences").ToList();
            SavePreferences objSP = new SavePreferences();
            objSP.languagepref = languagecode;


            // Existing rows only get their language updated; with no rows, delete then add leaves
            // a single new row.
            if (savePreferenceslist.Any())
            {
                savePreferenceDatabase.UpdateSavePreferences(languagecode);

            }
            else
            {
                savePreferenceDatabase.DeleteSavePreferences();
                savePreferenceDatabase.AddSavePreferences(objSP);

            }


            App.Language = languagecode;

            // The code is formatted straight into the SQL; the CASE returns ResourceValue when the
            // code is 0 and LocalResourceValue otherwise, under the one alias ResourceValue.
            App.MyLanguage = languageMasterDatabase.GetLanguageMaster(String.Format("select MultipleResourceKey,ResourceKey, (case when ({0} = 0) then ResourceValue else LocalResourceValue end)ResourceValue from  LanguageMaster", App.Language)).ToList();
            // Re-read after the write so App's cached preferences match the table.
            App.savedUserPreferList = savePreferenceDatabase.GetSavePreference("select * from SavePreferences").ToList();

            // Setting MainPage drops this page and its navigation stack instead of pushing onto
            // it.
            Application.Current.MainPage = new NavigationPage(new PreferencePage()) { BarBackgroundColor = Color.FromHex("#598cc3"), BarTextColor = Color.WhiteSmoke };
        }



        void Hindi_Tapped(object sender, System.EventArgs e)
        {
            // Same steps as English_Tapped; only the language code differs.
            languagecode = (int)Helpers.Constants.Languageselected.Hindi;


            savePreferenceslist = savePreferenceDatabase.GetSavePreference("select * from SavePreferences").ToList();
            SavePreferences objSP = new SavePreferences();
            objSP.languagepref = languagecode;


            if (savePreferenceslist.Any())
            {
                savePreferenceDatabase.UpdateSavePreferences(languagecode);

            }
            else
            {
                savePreferenceDatabase.DeleteSavePreferences();
                savePreferenceDatabase.AddSavePreferences(objSP);

            }


            App.Language = languagecode;

            App.MyLanguage = languageMasterDatabase.GetLanguageMaster(String.Format("select MultipleResourceKey,ResourceKey, (case when ({0} = 0) then ResourceValue else LocalResourceValue end)ResourceValue from  LanguageMaster", App.Language)).ToList();
            App.savedUserPreferList = savePreferenceDatabase.GetSavePreference("select * from SavePreferences").ToList();

            Application.Current.MainPage = new NavigationPage(new PreferencePage()) { BarBackgroundColor = Color.FromHex("#598cc3"), BarTextColor = Color.WhiteSmoke };
        }


        void ToolbarItem_Clicked(object sender, System.EventArgs e)
        {

            // Leaves without saving, so App.Language and the stored preference stay as they were.
            Application.Current.MainPage = new NavigationPage(new MainPage()) { BarBackgroundColor = Color.FromHex("#598cc3"), BarTextColor = Color.WhiteSmoke };

        }
    }
}
