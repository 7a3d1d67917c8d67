/*
 * Wraps a sqlite-net connection from the platform ISQLite service for reading, inserting and
 * deleting ViewJamabandi rows. The constructor creates the table if it is missing, so every later
 * call finds it. Each write returns the fixed string "success", and any failure comes back as an
 * exception instead.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace quateVio.Models{

    public class ViewJamabandiDatabase{
        
        SQLite.SQLiteConnection conn;
        public ViewJamabandiDatabase()
        {
            conn = DependencyService.Get<ISQLite>().GetConnection();
            conn.CreateTable<ViewJamabandi>();
        }
        public IEnumerable<ViewJamabandi> GetViewJamabandi(string Querryhere)
        {
            return conn.Query<ViewJamabandi>(Querryhere).ToList();
        }

        public string AddViewJamabandi(ViewJamabandi service)
        {
            conn.Insert(service);
            return "success";
        }
        public string DeleteViewJamabandi()
        {
            conn.Query<ViewJamabandi>("delete from ViewJamabandi");
            return "success";
        }
        public string DeleteCustomViewJamabandi(string where)
        {
            // The argument goes after "where " as raw SQL, so it must be a full condition, e.g.
            // "VillageCode='12'".
            conn.Query<ViewJamabandi>("delete from ViewJamabandi where "+where);
            return "success";
        }
    }
}
