/*
 * Row shape for resource texts keyed by ResourceKey, with order and state held as strings.
 */
namespace quateVio.Models
{
    public class LanguageMaster
    {
        public string LocalResourceValue { get; set; }
        public string MultipleResourceKey { get; set; }
        public string ResourceKey { get; set; }
        public string ResourceValue { get; set; }
        public string Sequence { get; set; }
        public string StateID { get; set; }
    }
}
