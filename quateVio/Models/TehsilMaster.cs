/*
 * Row shape pairing a tehsil code and district code with English, local and general names.
 */
namespace quateVio.Models
{
    public  class TehsilMaster
    {
        public string districtcode { get; set; }
        public string tehsilcode { get; set; }
        public string tehsilNameEng { get; set; }
        public string tehsilNameLocal { get; set; }
        public string tehsilName { get; set; }
    }
}
