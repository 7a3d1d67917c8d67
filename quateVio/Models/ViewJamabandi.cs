/*
 * Plain record of string properties that sqlite-net maps to a ViewJamabandi table by property
 * name. With no primary key attribute, each Insert adds a new row, and matching rows are not
 * merged or overwritten.
 */
namespace quateVio.Models{
    public class ViewJamabandi{
        public string Hissa { get; set; }
        public string PortDate { get; set; }
        public string areaUnit { get; set; }
        public string district { get; set; }
        public string hadbast { get; set; }
        public string jamYear { get; set; }
        public string kanoongo { get; set; }
        public string patwar { get; set; }
        public string tehsil { get; set; }
        public string village { get; set; }
        /// <summary>
        /// DistrictCode, TehsilCode, VillageCode, Jyear, KKKF and JamabandiType appear with the
        /// same names on ViewKhasra, ViewKhatauni and ViewKhewat, so one condition on them can
        /// filter all four tables.
        /// </summary>
        public string DistrictCode { get; set; }
        public string TehsilCode { get; set; }
        public string VillageCode { get; set; }
        public string Jyear { get; set; }
        public string KKKF { get; set; }
        public string JamabandiType { get; set; }
    }
}
