/*
 * Wraps one certificate, looked up by serial when the object is built, and uses its RSA private
 * key to sign data or to encrypt bytes while returning the public key as XML. The key is taken as
 * RSACryptoServiceProvider or else as RSACng, so any other RSA type leaves rsaAlg null.
 */
using DemoWinApp.Extensions;
using DemoWinApp.Model;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Serialization;

namespace DemoWinApp.Rsa
{
    class RsaEncryptEx
    {
        public X509Certificate2 certificate;
        public RsaEncryptEx(string serial="")
        {
            certificate = CertificateExtensions.LoadCertificate(serial);
        }
        public X509Certificate2 Get()
        {
            return certificate;
        }

        public byte[] HashAndSign(byte[] data)
        {
            RSA rsaAlg = (RSA)(certificate.GetRSAPrivateKey() as RSACryptoServiceProvider)
                          ?? certificate.GetRSAPrivateKey() as RSACng;
            byte[] hashBytes = new SHA256Managed().ComputeHash(data);


            // SignData hashes its input itself, so the signature covers the SHA-256 of hashBytes,
            // which is the data hashed twice; a verifier must hash the data once before checking
            // it.
            byte[] signedHashValue = rsaAlg.SignData(hashBytes,
                HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            return signedHashValue;
        }


        public RSA ConvertFromCSP(RSACryptoServiceProvider rsaCsp)
        {
            #region Param

            // Opens a new provider on the same key container, using the signature key and no UI
            // prompts; the object passed in is not the one returned.
            CspParameters cspParams = new CspParameters(
            rsaCsp.CspKeyContainerInfo.ProviderType,
            rsaCsp.CspKeyContainerInfo.ProviderName,
            rsaCsp.CspKeyContainerInfo.KeyContainerName
            );
            cspParams.KeyNumber = (int)KeyNumber.Signature;
            cspParams.Flags = CspProviderFlags.NoPrompt;

            return new RSACryptoServiceProvider(cspParams);


            #endregion
        }

        public ModelResponseEncrypt EncryptData(byte[] toEncrypt)
        {
            RSA rsaAlg = (RSA)(certificate.GetRSAPrivateKey() as RSACryptoServiceProvider)
                          ?? certificate.GetRSAPrivateKey() as RSACng;
            /* Export the public key parameters of the certificate's key
            and encrypt the data with that key. */
            RSAParameters publicParams = rsaAlg.ExportParameters(false);



            using (StringWriter sww = new StringWriter())
            {
                XmlSerializer xs = new XmlSerializer(typeof(RSAParameters));
                // Only public parameters were exported, so the XML holds the modulus and exponent
                // and no private fields.
                xs.Serialize(sww, publicParams);
                string str = sww.ToString();
                // PKCS#1 v1.5 limits the input to the key size in bytes minus 11, which is 245
                // bytes for a 2048-bit key; longer input throws.
                return new ModelResponseEncrypt()
                {
                    PublicKey = str,
                    encryptValue = rsaAlg.Encrypt(toEncrypt, RSAEncryptionPadding.Pkcs1)
                };
            }

            

        }
    }
}
