/*
 * One certificate as LoadUsb returns it: the subject and issuer CN, the "MST:" value as Uid,
 * validity dates, both parsed name dictionaries and Base64 DER in RawData; LoadUsb never sets
 * RawDatas.
 */
using System;

namespace DemoWinApp.Model
{
    public class CertificateResModel
    {
        public string Name { get; set; }
        public string Uid { get; set; }
        public string Issuer { get; set; }
        public string Thumbprint { get; set; }
        public string Serial { get; set; }
        public DateTime NotAfter { get; set; }
        public DateTime NotBefore { get; set; }
        public object SubjectOrigin { get; set; }
        public object IssuerOrigin { get; set; }
        public string RawData { get; set; }
        public string RawDatas { get; set; }
    }
}
