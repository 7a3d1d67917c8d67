/*
 * String-only record stored by sqlite-net in a ViewKhasra table. Its last six properties carry the
 * same names as on ViewJamabandi, so khasra rows can be selected or deleted by the same location
 * and year values.
 */
namespace quateVio.Models{
    public class ViewKhasra{
        public string khasra { get; set; }
        public string khasrahaal { get; set; }
        public string khatoni { get; set; }
        public string khewat { get; set; }
        public string namchah { get; set; }
        public string rakba { get; set; }
        public string totalkh { get; set; }
        public string totalrkh { get; set; }
        public string DistrictCode { get; set; }
        public string TehsilCode { get; set; }
        public string VillageCode { get; set; }
        public string Jyear { get; set; }
        public string KKKF { get; set; }
        public string JamabandiType { get; set; }
    }
}
