/*
 * Stores single-column year values in the shared SQLite database. The constructor ensures the
 * table exists, then callers read with their own SQL, add one row at a time or clear the table.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace quateVio.Models
{
    public class JamabandiYearMaster
    {
        public string jyear { get; set; }
    }

    public class JamabandiYearMasterDatabase
    {
        SQLite.SQLiteConnection conn;
        public JamabandiYearMasterDatabase()
        {
            conn = DependencyService.Get<ISQLite>().GetConnection();
            conn.CreateTable<JamabandiYearMaster>();
        }
        /// <summary>
        /// The query text is passed through unchanged, and the result is materialised into a list
        /// before it is returned.
        /// </summary>
        public IEnumerable<JamabandiYearMaster> GetJamabandiYearMaster(string Querryhere)
        {
            return conn.Query<JamabandiYearMaster>(Querryhere).ToList();
        }
        public string AddJamabandiYearMaster(JamabandiYearMaster service)
        {
            conn.Insert(service);
            return "success";
        }
        public string DeleteJamabandiYearMaster()
        {
            conn.Query<JamabandiYearMaster>("delete from JamabandiYearMaster");
            return "success";
        }
    }
}
