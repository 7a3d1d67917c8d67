/*
 * String-only record stored by sqlite-net in a ViewKhewat table. It shares its trailing code, year
 * and type properties with the other View records, so khewat rows can be filtered the same way.
 */
namespace quateVio.Models{
    public class ViewKhewat{
        public string Mutabla { get; set; }
        public string NamMalik { get; set; }
        public string NamPati { get; set; }
        public string gTotal1 { get; set; }
        public string gTotal2 { get; set; }
        public string gTotalOrder { get; set; }
        public string kafiyat { get; set; }
        public string khewat { get; set; }
        public string DistrictCode { get; set; }
        public string TehsilCode { get; set; }
        public string VillageCode { get; set; }
        public string Jyear { get; set; }
        public string KKKF { get; set; }
        public string JamabandiType { get; set; }
    }
}
