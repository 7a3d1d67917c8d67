/*
 * Stores owner rows, each with family, name and khewats texts, in SQLite and queries them with SQL
 * passed in by callers. The constructor links the connection and creates the table. The
 * parameterised read uses params, so callers may list arguments one by one.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using System.Linq;
using SQLite;

namespace quateVio.Models
{
   public class OwnerName
    {
        public string family { get; set; }
        public string khewats { get; set; }
        public string name { get; set; }
        public string owner { get; set; }
    }


    public class OwnerNameDatabase
    {

        SQLiteConnection conn;

        public OwnerNameDatabase()
        {
            conn = DependencyService.Get<ISQLite>().GetConnection();
            conn.CreateTable<OwnerName>();
        }

        public IEnumerable<OwnerName> GetOwnerName(string Querryhere)
        {

            return (from t in conn.Query<OwnerName>(Querryhere)
                    select t).ToList();
        }





        /// <summary>
        /// Because of params, GetOwnerNameCustom(sql, "12", "5") binds "12" then "5" to the first
        /// two ? marks.
        /// </summary>
        public IEnumerable<OwnerName> GetOwnerNameCustom(string Querryhere, params string[] array)
        {

            return (from t in conn.Query<OwnerName>(Querryhere, array)
                    select t).ToList();
        }



        public string AddOwnerName(OwnerName service)
        {

            // No property carries a key attribute, so inserting equal values twice stores two
            // rows.
            conn.Insert(service);
            return "success";
        }

        public string DeleteOwnerName()
        {



            conn.Query<OwnerName>("delete from OwnerName");

            return "success";
        }
        public string DeleteCustomOwnerName(string where)
        {



            // A clause such as "where khewats='4'" follows the fixed prefix after one space; ""
            // clears all rows.
            conn.Query<OwnerName>("delete from OwnerName " + where);

            return "success";
        }
    }



}
