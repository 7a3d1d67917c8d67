/*
 * Persists preference rows in the shared SQLite database and offers a single-statement rewrite of
 * the language setting.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace quateVio.Models
{
    public class SavePreferenceDatabase
    {
        SQLite.SQLiteConnection conn;
        public SavePreferenceDatabase()
        {
            conn = DependencyService.Get<ISQLite>().GetConnection();
            conn.CreateTable<SavePreferences>();
        }
        public IEnumerable<SavePreferences> GetSavePreference(string Querryhere)
        {
            return conn.Query<SavePreferences>(Querryhere).ToList();
        }
        /// <summary>
        /// The update has no WHERE clause, so every stored row receives the new languagepref. With
        /// no rows nothing changes, yet "success" is still returned. The value is bound through ?
        /// rather than concatenated.
        /// </summary>
        public string UpdateSavePreferences(int languagecode)
        {
            conn.Execute("update SavePreferences set languagepref = ?", languagecode);
            return "success";
        }
        public string AddSavePreferences(SavePreferences service)
        {
            conn.Insert(service);
            return "success";
        }
        public string DeleteSavePreferences()
        {
            conn.Query<SavePreferences>("delete from SavePreferences");
            return "success";
        }
    }
}
