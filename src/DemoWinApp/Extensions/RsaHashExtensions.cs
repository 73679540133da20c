using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;

namespace DemoWinApp.Extensions
{
    public static class RsaHashExtensions
    {
        /// <summary>
        /// Round trip with a fresh 2048-bit key: the public half is passed through XML, used to
        /// encrypt, and the full pair decrypts.
        /// </summary>
        public static void XmlPublicKeyRoundTrip(string text, string PublicKeyString)
        {

            var rsa = new RSACryptoServiceProvider(2048);

            //Export private/public key pair including public key parameters
            var keyPairParams = rsa.ExportParameters(true);

            //Export public key parameters
            var parameters = rsa.ExportParameters(false);

            //Export public key
            var sw = new StringWriter();
            // ExportParameters(false) leaves the private fields null, so only Modulus and Exponent
            // are written.
            var xs = new XmlSerializer(typeof(RSAParameters));
            xs.Serialize(sw, parameters);
            var str = sw.ToString();

            //Retrieve public key parameters
            var reader = new StringReader(str);
            var parameters1 = (RSAParameters)xs.Deserialize(reader);

            //Initialize and set parameters using public key parameters
            var publicRsa = new RSACryptoServiceProvider();
            publicRsa.ImportParameters(parameters1);


            //Encrypt using public key
            var str1 = Convert.ToBase64String(publicRsa.Encrypt(Encoding.Unicode.GetBytes("foobar"), false));

            var bs = Convert.FromBase64String(str1);

            //Initialize and set parameters using private/public key parameters
            var privateRsa = new RSACryptoServiceProvider();
            privateRsa.ImportParameters(keyPairParams);

            //Decrypt using private key
            string str2 = Encoding.Unicode.GetString(privateRsa.Decrypt(bs, false));

        }
    }
}
