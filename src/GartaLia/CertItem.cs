/*
 * Certificate record filled by parseCertObject or from the demo JSON; Json.NET writes the
 * lowercase property names as they are. subjectorigin defaults to an empty object, which
 * serializes as {}.
 */
using System;

namespace GartaLia
{
    public class CertItem
    {
        public string name { get; set; }
        public string uid { get; set; }
        public string issuer { get; set; }
        public string thumbprint { get; set; }
        public string serial { get; set; }
        public DateTime notbefore { get; set; }
        public DateTime notafter { get; set; }
        public string raw { get; set; }
        public string rawcert { get; set; }
        public string publickey { get; set; }
        public object subjectorigin { get; set; } = new object();
    }
}
