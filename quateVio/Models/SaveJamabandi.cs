/*
 * Persists saved land-record searches as SQLite rows. Each row holds location codes, record year
 * and codes, how the search was made, an optional map image, and label and visibility texts.
 * sqlite-net maps every public property to a column, so the label fields are stored with each row
 * too. The database class creates the table on construction, then reads with SQL given by the
 * caller. Its delete and update methods run whole statements passed in as text.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using System.Linq;
using SQLite;

namespace quateVio.Models
{
    public class SaveJamabandi
    {


        /// <summary>
        /// Names and codes are kept side by side as strings, so a row can be shown without a lookup
        /// elsewhere.
        /// </summary>
        public string DistrictName { get; set; }
        public string DistrictCode { get; set; }
        public string TehsilName { get; set; }
        public string TehsilCode { get; set; }
        public string VillageName { get; set; }
        public string VillageCode { get; set; }
        public string Jyear { get; set; }
        public string KhewatCode { get; set; }
        public string KhatauniCode { get; set; }
        public string KhasraCode { get; set; }
        public string KKKF { get; set; }
        public string JamabandiType { get; set; }
        public string PortDate { get; set; }
        public string Mapexists { get; set; }
        public string searchedthroughpagename { get; set; }
        public string searchedthroughoption { get; set; }
        public string searchedthroughreport { get; set; }
        public string searchedthroughvaluetoshow { get; set; }
        public string searchedthroughoptionvaluetoshow { get; set; }
        public string searchedthroughreportvaluetoshow { get; set; }
        public string OwnerName { get; set; }
        public string Family { get; set; }

        public string heading { get; set; }
        public string mapstage { get; set; }

        /// <summary>
        /// sqlite-net stores a byte array as a BLOB; a null array leaves the column null.
        /// </summary>
        public byte[] mapimage { get; set; }


        public string labelname { get; set; }
        /// <summary>
        /// Nothing marks this as a key, so repeated inserts with the same value are all kept.
        /// </summary>
        public string uniquekey { get; set; }
        public string mapimgvisiblity { get; set; }


        /// <summary>
        /// These label and visibility texts are columns as well, so they hold whatever was set when
        /// the row was inserted.
        /// </summary>
        public string lblview { get; set; }
        public string lblpdf { get; set; }
        public string lbldelete { get; set; }

        public string lblmap { get; set; }
        public string lblDistrict { get; set; }
        public string lblTehsil { get; set; }
        public string lblVillage { get; set; }
        public string lblJyear { get; set; }
        public string lblreport { get; set; }
        public string lbloption { get; set; }
        public string lblsearchedthru { get; set; }
        public string optionvisibility { get; set; }

    }



    public class SaveJamabandiDatabase
    {

        SQLiteConnection conn;

        public SaveJamabandiDatabase()
        {
            // Construction fetches the connection and creates the table if absent; instances made
            // before use are ready for queries.
            conn = DependencyService.Get<ISQLite>().GetConnection();
            conn.CreateTable<SaveJamabandi>();
        }

        public IEnumerable<SaveJamabandi> GetSaveJamabandi(string Querryhere)
        {

            return (from t in conn.Query<SaveJamabandi>(Querryhere)
                    select t).ToList();
        }





        public IEnumerable<SaveJamabandi> GetSaveJamabandiCustom(string Querryhere, string[] array)
        {

            // Array entries bind in order to ? placeholders in Querryhere.
            return (from t in conn.Query<SaveJamabandi>(Querryhere, array)
                    select t).ToList();
        }



        public string AddSaveJamabandi(SaveJamabandi service)
        {

            // Insert writes every mapped property, the image bytes included.
            conn.Insert(service);
            return "success";
        }

        public string DeleteSaveJamabandi()
        {



            // Removes every saved row at once; the empty query result is ignored.
            conn.Query<SaveJamabandi>("delete from SaveJamabandi");

            return "success";
        }
        public string DeleteCustomSaveJamabandi(string query)
        {  


            // Unlike the other tables' delete helpers, this one takes the full statement text and
            // runs it as given.
            conn.Query<SaveJamabandi>(query);

            return "success";
        }

        public string updateCustomSaveJamabandi(string query)
        {
            // The statement is run as given, the same way as in DeleteCustomSaveJamabandi.
            conn.Query<SaveJamabandi>(query);

            return "success";
        }
    }



}
