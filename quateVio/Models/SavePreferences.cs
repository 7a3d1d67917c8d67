/*
 * Holds integer choices for language, district, tehsil and village.
 */
namespace quateVio.Models
{
   public class SavePreferences
    {
        public int languagepref { get; set; }
        public int Districtpref { get; set; }
        public int tehsilpref { get; set; }
        public int villagepref { get; set; }
    }
}
