/*
 * Connection wrapper for ViewKhewat rows built on the shared ISQLite connection. The constructor
 * ensures the table exists before any query. Reads return a materialized list, and deletes run
 * either a fixed full-table delete or a caller-supplied statement.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace quateVio.Models{

    public class ViewKhewatDatabase{
        
        SQLite.SQLiteConnection conn;
        public ViewKhewatDatabase()
        {
            conn = DependencyService.Get<ISQLite>().GetConnection();
            conn.CreateTable<ViewKhewat>();
        }
        public IEnumerable<ViewKhewat> GetViewKhewat(string Querryhere)
        {
            return conn.Query<ViewKhewat>(Querryhere).ToList();
        }

        public string AddViewKhewat(ViewKhewat service)
        {
            conn.Insert(service);
            return "success";
        }
        public string DeleteViewKhewat()
        {
            conn.Query<ViewKhewat>("delete from ViewKhewat");
            return "success";
        }
        /// <summary>
        /// The query text runs as a full statement, and its result rows are ignored.
        /// </summary>
        public string DeleteCustomViewKhewat(string query)
        {
            conn.Query<ViewKhewat>(query);
            return "success";
        }
    }
}
