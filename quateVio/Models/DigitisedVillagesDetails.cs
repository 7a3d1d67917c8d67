/*
 * Defines a four-string record and a wrapper that stores such records through the shared SQLite
 * connection supplied by the ISQLite dependency service.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace quateVio.Models
{
    public class DigitisedVillagesDetails
    {
        public string jamshj { get; set; }
        public string MapLatest { get; set; }
        public string MapSettlement { get; set; }
        public string MapConsolidation { get; set; }
    }

    public class DigitisedVillagesDetailsDatabase
    {
        SQLite.SQLiteConnection conn;
        /// <summary>
        /// CreateTable runs on every construction, so the table exists before the first query.
        /// </summary>
        public DigitisedVillagesDetailsDatabase()
        {
            conn = DependencyService.Get<ISQLite>().GetConnection();
            conn.CreateTable<DigitisedVillagesDetails>();
        }
        /// <summary>
        /// Runs the caller's SQL verbatim, maps columns to properties by name, and copies every row
        /// into a list.
        /// </summary>
        public IEnumerable<DigitisedVillagesDetails> GetDigitisedVillagesDetails(string Querryhere)
        {
            return conn.Query<DigitisedVillagesDetails>(Querryhere).ToList();
        }
        public string AddDigitisedVillagesDetails(DigitisedVillagesDetails service)
        {
            conn.Insert(service);
            return "success";
        }
        public string DeleteDigitisedVillagesDetails()
        {
            // Query executes the delete statement and its empty result is discarded; "success" is
            // returned even when the table was already empty.
            conn.Query<DigitisedVillagesDetails>("delete from DigitisedVillagesDetails");
            return "success";
        }
    }
}
