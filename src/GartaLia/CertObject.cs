/*
 * Selected subject name parts, each the first value Parse finds, plus the whole subject string.
 */
namespace GartaLia
{
    public class CertObject
    {
        public string CN { get; set; }
        public string N { get; set; }
        public string S { get; set; }
        public string C { get; set; }
        public string raw { get; set; }
    }
}
