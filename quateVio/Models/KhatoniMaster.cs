/*
 * Same pattern as the khasra store: value/name pairs in their own table, with raw-SQL reads,
 * parameterised reads, single inserts and a full clear.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace quateVio.Models
{
    public class KhatoniMaster
    {
        public string KValue { get; set; }
        public string KName { get; set; }
    }

    public class KhatoniMasterDatabase
    {
        SQLite.SQLiteConnection conn;
        public KhatoniMasterDatabase()
        {
            conn = DependencyService.Get<ISQLite>().GetConnection();
            conn.CreateTable<KhatoniMaster>();
        }
        public IEnumerable<KhatoniMaster> GetKhatoniMaster(string Querryhere)
        {
            return conn.Query<KhatoniMaster>(Querryhere).ToList();
        }
        /// <summary>
        /// Parameters are bound to ? placeholders rather than spliced into the text. The first
        /// array element fills the first placeholder, the second fills the next, and so on.
        /// </summary>
        public IEnumerable<KhatoniMaster> GetKhatoniMasterCustom(string Querryhere, string[] array)
        {
            return conn.Query<KhatoniMaster>(Querryhere, array).ToList();
        }
        public string AddKhatoniMaster(KhatoniMaster service)
        {
            conn.Insert(service);
            return "success";
        }
        /// <summary>
        /// Removes every row, and the fixed "success" carries no count of what was deleted.
        /// </summary>
        public string DeleteKhatoniMaster()
        {
            conn.Query<KhatoniMaster>("delete from KhatoniMaster");
            return "success";
        }
    }
}
