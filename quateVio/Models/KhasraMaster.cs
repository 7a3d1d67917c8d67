/*
 * Keeps value/name pairs in a table on the shared SQLite connection, read either by raw SQL or by
 * SQL with positional parameters.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace quateVio.Models
{
    public class KhasraMaster
    {
        public string KValue { get; set; }
        public string KName { get; set; }
    }

    public class KhasraMasterDatabase
    {
        SQLite.SQLiteConnection conn;
        public KhasraMasterDatabase()
        {
            conn = DependencyService.Get<ISQLite>().GetConnection();
            conn.CreateTable<KhasraMaster>();
        }
        public IEnumerable<KhasraMaster> GetKhasraMaster(string Querryhere)
        {
            return conn.Query<KhasraMaster>(Querryhere).ToList();
        }
        /// <summary>
        /// Array elements bind to ? placeholders in order. For example, "select * from KhasraMaster
        /// where KValue = ?" with {"12"} returns the rows whose KValue is "12".
        /// </summary>
        public IEnumerable<KhasraMaster> GetKhasraMasterCustom(string Querryhere, string[] array)
        {
            return conn.Query<KhasraMaster>(Querryhere, array).ToList();
        }
        public string AddKhasraMaster(KhasraMaster service)
        {
            conn.Insert(service);
            return "success";
        }
        /// <summary>
        /// Empties the table and reports "success" whether it held many rows or none.
        /// </summary>
        public string DeleteKhasraMaster()
        {
            conn.Query<KhasraMaster>("delete from KhasraMaster");
            return "success";
        }
    }
}
