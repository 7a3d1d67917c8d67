/*
 * Keeps KValue/KName pairs in a local SQLite table and reads them back through SQL written by the
 * caller. The database class gets its connection from the Xamarin dependency service and creates
 * the table in its constructor, so an instance must exist before any call. Each write returns the
 * fixed text "success" unless SQLite throws.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using System.Linq;
using SQLite;

namespace quateVio.Models
{
   public class KhewatMaster
    {
        public string KValue { get; set; }
        public string KName { get; set; }
    }


    public class KhewatMasterDatabase
    {

        SQLiteConnection conn;

        public KhewatMasterDatabase()
        {
            conn = DependencyService.Get<ISQLite>().GetConnection();
            conn.CreateTable<KhewatMaster>();
        }

        public IEnumerable<KhewatMaster> GetKhewatMaster(string Querryhere)
        {

            return (from t in conn.Query<KhewatMaster>(Querryhere)
                    select t).ToList();
        }





        public IEnumerable<KhewatMaster> GetKhewatMasterCustom(string Querryhere, string[] array)
        {

            // Values in array bind in order to ? placeholders, as in ("select * from KhewatMaster
            // where KValue = ?", {"7"}).
            return (from t in conn.Query<KhewatMaster>(Querryhere, array)
                    select t).ToList();
        }



        public string AddKhewatMaster(KhewatMaster service)
        {

            conn.Insert(service);
            return "success";
        }

        public string DeleteKhewatMaster()
        {



            conn.Query<KhewatMaster>("delete from KhewatMaster");

            return "success";
        }
        public string DeleteCustomKhewatMaster(string where)
        {



            // The clause is appended after one space, so it must start with its keyword, as in
            // "where KValue='3'"; an empty string deletes every row.
            conn.Query<KhewatMaster>("delete from KhewatMaster " + where);

            return "success";
        }

        public string InsertintoKhewats(string insertintoKhewatMaster)
        {
            // The caller supplies the whole values list, so "('1','A'),('2','B')" inserts two rows
            // in one statement.
            var sql = "insert into KhewatMaster ('KValue','KName')  values " + insertintoKhewatMaster;
            conn.Query<KhewatMaster>(sql);
            return "success";
        }
    }
}
