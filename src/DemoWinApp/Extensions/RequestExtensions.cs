/*
 * Turns one JSON request into a JSON answer. LoadUsb is handed straight to CertificateExtensions
 * with the request version; every other action reads data as a RequestSignModel, builds an
 * RsaEncryptEx or ReceiverEx for its Serial and wraps the result in a BaseResponse. Exceptions
 * pass through to the caller uncaught.
 */
using DemoWinApp.Model;
using DemoWinApp.Rsa;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Security.Cryptography;
using System.Text;

namespace DemoWinApp.Extensions
{
    public static class RequestExtensions
    {
        /// <summary>
        /// Answers a RequestModel by its action, each named after the method that it runs. A
        /// failing request, such as one for an unknown serial, throws.
        /// </summary>
        public static string Handle(string json)
        {
            RequestModel request = JsonConvert.DeserializeObject<RequestModel>(json);
            if (request.action == "LoadUsb")
                return CertificateExtensions.LoadUsb(request.version);

            BaseResponse baseResponse = new BaseResponse();
            // Every supported action below reads data; a request without it leaves data null.
            RequestSignModel data = ((JToken)request.data)?.ToObject<RequestSignModel>();
            switch (request.action)
            {
                case "HashAndSign":
                    RsaEncryptEx signer = new RsaEncryptEx(data.Serial);
                    // The public key goes out as RSA XML without private parts, the form
                    // VerifyHash reads back as PublicKey.
                    baseResponse.Data = new CertificateSignedModel
                    {
                        ValueCert = Convert.ToBase64String(signer.certificate.RawData),
                        PublicKey = signer.certificate.PublicKey.Key.ToXmlString(false),
                        Signature = Convert.ToBase64String(signer.HashAndSign(Encoding.UTF8.GetBytes(data.Value)))
                    };
                    break;
                case "EncryptData":
                    baseResponse.Data = new RsaEncryptEx(data.Serial).EncryptData(Encoding.UTF8.GetBytes(data.Value));
                    break;
                case "VerifyHash":
                    RSACryptoServiceProvider publicKey = new RSACryptoServiceProvider();
                    publicKey.FromXmlString(data.PublicKey);
                    // HashAndSign signs the SHA-256 of the SHA-256 of Value; VerifyHash takes the
                    // first hash and computes the second.
                    SHA256Managed sha256 = new SHA256Managed();
                    byte[] hash = sha256.ComputeHash(Encoding.UTF8.GetBytes(data.Value));
                    // ExportParameters(false) hands on only the modulus and exponent rebuilt from
                    // that XML.
                    baseResponse.Data = new ReceiverEx(data.Serial).VerifyHash(publicKey.ExportParameters(false),
                        hash, Convert.FromBase64String(data.Signature));
                    break;
                case "DecryptData":
                    // Value must be Base64 here, such as an EncryptData answer's encryptValue;
                    // other text throws FormatException.
                    baseResponse.Data = new ReceiverEx(data.Serial).DecryptData(Convert.FromBase64String(data.Value));
                    break;
                default:
                    // An unknown action answers StatusCode 1 with a message naming it rather than
                    // throwing.
                    baseResponse.StatusCode = 1;
                    baseResponse.Msg = "Yêu cầu không được hỗ trợ: " + request.action;
                    break;
            }
            return JsonConvert.SerializeObject(baseResponse);
        }
    }
}
