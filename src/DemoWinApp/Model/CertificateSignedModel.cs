/*
 * Three string fields: a certificate value, a public key and a signature.
 */
namespace DemoWinApp.Model
{
    public class CertificateSignedModel
    {
        public string ValueCert { get; set; }
        public string PublicKey { get; set; }
        public string Signature { get; set; }

    }
}
