/*
 * Keeps search results by tehsil in SQLite: rows with year, village, owner and khewat texts, plus
 * label texts for view and PDF actions. The database class opens the connection through the
 * dependency service and creates the table when built. Reads run SQL given by the caller and
 * return lists. Writes return "success" unless SQLite throws.
 */
using System.Collections.Generic;
using SQLite;
using Xamarin.Forms;
using System.Linq;

namespace quateVio.Models
{
    public class SearchByTehsil
    {
        public string JYear { get; set; }
        public string VillCode { get; set; }
        public string VillName { get; set; }
        public string family { get; set; }
        public string khewats { get; set; }
        public string name { get; set; }
        public string owner { get; set; }
        /// <summary>
        /// Stored beside khewats as a separate string column; the two are not kept in step by this
        /// code.
        /// </summary>
        public string newkhewat { get; set; }
        /// <summary>
        /// Being public properties, these labels are stored as columns with each row.
        /// </summary>
        public string lblview { get; set; }
        public string lblpdf { get; set; }
    }



    public class SearchByTehsilDatabase
    {

        SQLiteConnection conn;

        public SearchByTehsilDatabase()
        {
            conn = DependencyService.Get<ISQLite>().GetConnection();
            conn.CreateTable<SearchByTehsil>();
        }

        public IEnumerable<SearchByTehsil> GetSearchByTehsil(string Querryhere)
        {

            return (from t in conn.Query<SearchByTehsil>(Querryhere)
                    select t).ToList();
        }





        public IEnumerable<SearchByTehsil> GetSearchByTehsilCustom(string Querryhere, string[] array)
        {

            // Entries in array fill ? placeholders left to right, such as {"2021", "45"} for
            // "JYear = ? and VillCode = ?".
            return (from t in conn.Query<SearchByTehsil>(Querryhere, array)
                    select t).ToList();
        }



        public string AddSearchByTehsil(SearchByTehsil service)
        {

            // No key attribute exists, so duplicate results are stored as separate rows.
            conn.Insert(service);
            return "success";
        }

        public string DeleteSearchByTehsil()
        {



            conn.Query<SearchByTehsil>("delete from SearchByTehsil");

            return "success";
        }
        public string DeleteCustomSearchByTehsil(string where)
        {



            // where needs its leading keyword, such as "where VillCode='45'"; "" deletes every
            // row.
            conn.Query<SearchByTehsil>("delete from SearchByTehsil " + where);

            return "success";
        }
    }



}
