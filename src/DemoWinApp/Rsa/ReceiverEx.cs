using DemoWinApp.Extensions;
using System.Text;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace DemoWinApp.Rsa
{
    /// <summary>
    /// The certificate is loaded once in the constructor through LoadCertificate by its serial.
    /// </summary>
    class ReceiverEx
    {
        X509Certificate2 certificate;
        public ReceiverEx(string serial="")
        {
            certificate = CertificateExtensions.LoadCertificate(serial);
        }

        // Verify the signature of a file.
        public bool VerifyHash(RSAParameters rsaPubParam, byte[] signedData, byte[] signature)
        {

            // The key is taken as RSACryptoServiceProvider first, then as RSACng. A key of any
            // other type leaves rsaAlg null.
            RSA rsaAlg = (RSA)(certificate.GetRSAPrivateKey() as RSACryptoServiceProvider)
                          ?? certificate.GetRSAPrivateKey() as RSACng;
            // ImportParameters replaces the certificate's key in this object, so verification
            // checks against rsaPubParam.
            rsaAlg.ImportParameters(rsaPubParam);

            // Calculate a hash of the signed data.
            byte[] rgbHash = new SHA256Managed().ComputeHash(signedData);
            // Verify the signature.
            return rsaAlg.VerifyHash(
                rgbHash,
                signature,
                HashAlgorithmName.SHA256,
                RSASignaturePadding.Pkcs1
            );

        }

        public string DecryptData(byte[] encrypted)
        {
            UTF8Encoding ByteConverter = new UTF8Encoding();

            // PKCS#1 v1.5 padding, as EncryptData uses; the result is decoded as UTF-8.
            byte[] decrypt = certificate.GetRSAPrivateKey().Decrypt(encrypted, RSAEncryptionPadding.Pkcs1);
            return (ByteConverter.GetString(decrypt));
        }
    }
}
