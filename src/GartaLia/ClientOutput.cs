/*
 * Result holder passed to Cert.getList, which writes a message into it when a certificate cannot
 * be read; certs starts as an empty list.
 */
using System.Collections.Generic;

namespace GartaLia
{
    public class ClientOutput
    {
        public string status { get; set; }
        public string message { get; set; }
        public string action { get; set; }
        public List<CertItem> certs { get; set; } = new List<CertItem>();
        public object data { get; set; } = new EcontractOutput();
    }
}
