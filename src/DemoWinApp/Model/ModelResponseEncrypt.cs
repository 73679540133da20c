/*
 * Result of EncryptData: the public key as XML plus the ciphertext bytes.
 */
namespace DemoWinApp.Model
{
    public class ModelResponseEncrypt
    {
        public string PublicKey { get; set; }
        public byte[] encryptValue { get; set; }
    }
}
