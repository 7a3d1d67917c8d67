/*
 * Internal record holding district, tehsil and village codes together with villagename and
 * villagenamelocal text.
 */
namespace quateVio.Models
{
    class VillageMaster
    {
        public string districtcode { get; set; }
        public string tehsilcode { get; set; }
        public string villagecode { get; set; }
        public string villagename { get; set; }
        public string villagenamelocal { get; set; }
    }
}
