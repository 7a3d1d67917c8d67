/*
 * Defines district rows (a code, an English name and a local-script name) and a wrapper over the
 * shared SQLite connection. The wrapper creates the table, runs caller SQL, inserts single rows,
 * clears the table and can seed a fixed district list.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace quateVio.Models
{
    public class DistrictMaster
    {
        public string districtcode { get; set; }
        public string districtNameEng { get; set; }
        public string districtNameLocal { get; set; }
    }

    public class DistrictMasterDatabase
    {
        SQLite.SQLiteConnection conn;
        public DistrictMasterDatabase()
        {
            conn = DependencyService.Get<ISQLite>().GetConnection();
            conn.CreateTable<DistrictMaster>();
        }
        public IEnumerable<DistrictMaster> GetDistrictMaster(string Querryhere)
        {
            return conn.Query<DistrictMaster>(Querryhere).ToList();
        }
        public string AddDistrictMaster(DistrictMaster service)
        {
            conn.Insert(service);
            return "success";
        }
        public string DeleteDistrictMaster()
        {
            conn.Query<DistrictMaster>("delete from DistrictMaster");
            return "success";
        }
        /// <summary>
        /// Adds all thirteen districts in one multi-row INSERT. The table has no unique column, so
        /// running this again without DeleteDistrictMaster first stores every district a second
        /// time. Codes are two-character text such as '01', so they compare as strings.
        /// </summary>
        public string InsertDistricts()
        {
            string insertquery =
                @"INSERT INTO DistrictMaster (districtcode, districtNameEng, districtNameLocal) VALUES ('01', 'CHAMBA', 'चम्बा'), ('02', 'KANGRA', 'कांगड़ा'), ('03', 'HAMIRPUR', 'हमीरपुर'), ('04', 'UNA', 'ऊना'), ('05', 'BILASPUR', 'बिलासपुर'), ('06', 'MANDI', 'मण्डी'), ('07', 'KULLU', 'कुल्लू'), ('08', 'LAHUL AND SPITI', 'लाहौल एवं स्पीति'), ('09', 'SHIMLA', 'शिमला'), ('10', 'SOLAN', 'सोलन'), ('11', 'SIRMAUR', 'सिरमौर'), ('12', 'KINNAUR', 'किन्नौर'), ('19', 'UPPER SHIMLA', 'ऊपरी शिमला')";

            // Query is used only to execute the insert, and its empty result is dropped.
            conn.Query<DistrictMaster>(insertquery);
            return "success";
        }
    }
}
