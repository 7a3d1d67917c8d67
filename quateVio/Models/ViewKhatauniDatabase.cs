/*
 * Connection wrapper for ViewKhatauni rows. The constructor gets the ISQLite connection and
 * creates the table if needed. Get maps the caller's full query onto ViewKhatauni objects, and the
 * write methods return "success" when no exception is thrown.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace quateVio.Models{

    /// <summary>
    /// There is no access modifier here, so this class is internal to its assembly. The other View
    /// database wrappers are public.
    /// </summary>
    class ViewKhatauniDatabase
    {
        
        SQLite.SQLiteConnection conn;
        public ViewKhatauniDatabase()
        {
            conn = DependencyService.Get<ISQLite>().GetConnection();
            conn.CreateTable<ViewKhatauni>();
        }
        public IEnumerable<ViewKhatauni> GetViewKhatauni(string Querryhere)
        {
            return conn.Query<ViewKhatauni>(Querryhere).ToList();
        }

        public string AddViewKhatauni(ViewKhatauni service)
        {
            conn.Insert(service);
            return "success";
        }
        public string DeleteViewKhatauni()
        {
            conn.Query<ViewKhatauni>("delete from ViewKhatauni");
            return "success";
        }
        public string DeleteCustomViewKhatauni(string query)
        {
            // The caller supplies the complete statement, not only a where clause.
            conn.Query<ViewKhatauni>(query);
            return "success";
        }
    }
}
