/*
 * Wraps the shared SQLite connection for LanguageMaster rows. The constructor ensures the table
 * exists, then methods read by caller SQL, insert a row or delete every row.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace quateVio.Models
{
    public class LanguageMasterDatabase
    {
        SQLite.SQLiteConnection conn;
        public LanguageMasterDatabase()
        {
            conn = DependencyService.Get<ISQLite>().GetConnection();
            conn.CreateTable<LanguageMaster>();
        }
        public IEnumerable<LanguageMaster> GetLanguageMaster(string Querryhere)
        {
            return conn.Query<LanguageMaster>(Querryhere).ToList();
        }
        /// <summary>
        /// Returns "success" after the insert. A failed insert shows up as an exception, not
        /// through this string.
        /// </summary>
        public string AddLanguageMaster(LanguageMaster service)
        {
            conn.Insert(service);
            return "success";
        }
        public string DeleteLanguageMaster()
        {
            conn.Query<LanguageMaster>("delete from LanguageMaster");
            return "success";
        }
    }
}
