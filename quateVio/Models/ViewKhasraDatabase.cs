/*
 * Same connection wrapper as ViewJamabandiDatabase, but for ViewKhasra rows. The constructor gets
 * the shared ISQLite connection and ensures the table exists. Reads take full SQL text, and writes
 * report "success" unless the connection throws.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace quateVio.Models{

    public class ViewKhasraDatabase{
        
        SQLite.SQLiteConnection conn;
        public ViewKhasraDatabase()
        {
            conn = DependencyService.Get<ISQLite>().GetConnection();
            conn.CreateTable<ViewKhasra>();
        }
        public IEnumerable<ViewKhasra> GetViewKhasra(string Querryhere)
        {
            return conn.Query<ViewKhasra>(Querryhere).ToList();
        }

        public string AddViewKhasra(ViewKhasra service)
        {
            conn.Insert(service);
            return "success";
        }
        public string DeleteViewKhasra()
        {
            conn.Query<ViewKhasra>("delete from ViewKhasra");
            return "success";
        }
        public string DeleteCustomViewKhasra(string query)
        {
            // Unlike DeleteCustomViewJamabandi, this takes a whole SQL statement rather than a
            // condition. The statement runs unchanged, and any rows it returns are discarded.
            conn.Query<ViewKhasra>(query);
            return "success";
        }
    }
}
