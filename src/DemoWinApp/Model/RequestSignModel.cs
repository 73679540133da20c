/*
 * Four string fields: a value, a certificate serial, a public key and a signature.
 */
namespace DemoWinApp.Model
{
    public class RequestSignModel
    {
        public string Value { get; set; }
        public string Serial { get; set; }
        public string PublicKey { get; set; }
        public string Signature { get; set; }
    }
}
