/*
 * Records table names with date texts per district and tehsil in SQLite, and runs caller-written
 * SQL against them. The constructor fetches the connection and creates the table if it is absent.
 * Reads return lists, and writes return "success" unless SQLite throws.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using System.Linq;
using SQLite;

namespace quateVio.Models
{
    public class LastUpdated
    {
        public string districtcode { get; set; }
        public string tehsilcode { get; set; }
        public string lastupdatedtablename { get; set; }
        public string lastupdateddate { get; set; }

        /// <summary>
        /// Both date fields are plain strings, so any ordering or comparison in SQL is textual.
        /// </summary>
        public string lastupdateddatetime { get; set; }

 

    }


    public class LastUpdatedDatabase
    {

        SQLiteConnection conn;

        public LastUpdatedDatabase()
        {
            conn = DependencyService.Get<ISQLite>().GetConnection();
            conn.CreateTable<LastUpdated>();
        }

        public IEnumerable<LastUpdated> GetLastUpdated(string Querryhere)
        {

            return (from t in conn.Query<LastUpdated>(Querryhere)
                    select t).ToList();
        }





        public IEnumerable<LastUpdated> GetLastUpdatedCustom(string Querryhere, string[] array)
        {

            // Entries of array fill the ? placeholders left to right.
            return (from t in conn.Query<LastUpdated>(Querryhere, array)
                    select t).ToList();
        }



        public string AddLastUpdated(LastUpdated service)
        {

            conn.Insert(service);
            return "success";
        }

        public string DeleteLastUpdated()
        {



            // Query<T> also runs statements that return no rows; the empty result is discarded.
            conn.Query<LastUpdated>("delete from LastUpdated");

            return "success";
        }
        public string DeleteCustomLastUpdated(string where)
        {



            // where must begin with its keyword; "" empties the table.
            conn.Query<LastUpdated>("delete from LastUpdated " + where);

            return "success";
        }
    }



}
