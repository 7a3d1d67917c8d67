/*
 * String-only record stored by sqlite-net in a ViewKhatauni table. It is keyed in practice by the
 * same code, year and type fields as the other View records, and it adds khataunitext.
 */
namespace quateVio.Models{
    public class ViewKhatauni{
        public string cultivator { get; set; }
        public string khatoni { get; set; }
        public string khewat { get; set; }
        public string lagaan { get; set; }
        public string oldkhatoni { get; set; }
        public string DistrictCode { get; set; }
        public string TehsilCode { get; set; }
        public string VillageCode { get; set; }
        public string Jyear { get; set; }
        public string KKKF { get; set; }
        public string JamabandiType { get; set; }
        public string khataunitext { get; set; }
    }
}
