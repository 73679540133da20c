/*
 * Drives RequestExtensions.Handle the way MainForm does, with JSON requests, and checks
 * certificate listing, version and action handling, sign and verify, encrypt and decrypt, and the
 * distinguished-name string helpers. Most tests use the certificate with serial 5EC0A11D, so they
 * expect that certificate to be available with its private key.
 */
using DemoWinApp.Extensions;
using DemoWinApp.Rsa;
using DemoWinApp.Utisl;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Xunit;

namespace Security.Tests
{
    public class DemoWinAppTests
    {
        const string Serial = "5EC0A11D";

        /// <summary>
        /// A null version becomes JSON null and null data becomes a null data field, matching
        /// requests that carry only an action.
        /// </summary>
        static JObject Handle(string action, object data, string version = null)
        {
            var request = new JObject { ["action"] = action, ["version"] = version, ["data"] = data == null ? null : JObject.FromObject(data) };
            return JObject.Parse(RequestExtensions.Handle(request.ToString()));
        }

        [Fact]
        public void LoadUsbListsTheTokenCertificate()
        {
            JObject response = Handle("LoadUsb", null, "1.1.0");

            Assert.Equal(0, (int)response["StatusCode"]);
            // Only the certificates with a private key are listed, the one without CN too.
            Assert.Equal(new[] { "5EC0A11D", "5EC0A14D" }, response["Data"].Select(cert => (string)cert["Serial"]).OrderBy(s => s));
            JToken item = response["Data"].Single(cert => (string)cert["Serial"] == Serial);
            Assert.Equal("CONG TY A", (string)item["Name"]);
            // This Uid equals the MST: number that GartaLiaTests expects in this serial's subject.
            Assert.Equal("0101234567", (string)item["Uid"]);
            Assert.Equal("HÀ NỘI", (string)item["SubjectOrigin"]["S"]);
        }

        [Fact]
        public void AnotherVersionOrActionAnswersStatusCode1()
        {
            // Version 1.0.0 answers StatusCode 1 as an unknown action does, rather than throwing.
            Assert.Equal(1, (int)Handle("LoadUsb", null, "1.0.0")["StatusCode"]);
            Assert.Equal(1, (int)Handle("Unknown", null)["StatusCode"]);
        }

        [Fact]
        public void SignatureVerifiesForItsValueOnly()
        {
            JToken signed = Handle("HashAndSign", new { Value = "hợp đồng", Serial })["Data"];

            bool Verify(string value) => (bool)Handle("VerifyHash", new
            {
                Value = value,
                Serial,
                PublicKey = (string)signed["PublicKey"],
                Signature = (string)signed["Signature"]
            })["Data"];

            Assert.True(Verify("hợp đồng"));
            // Dropping the diacritics changes the UTF-8 bytes, so the same signature fails.
            Assert.False(Verify("hop dong"));

            // A SHA-256 signature over plain data verifies against that data.
            var rsa = new RSACryptoServiceProvider(2048);
            byte[] plain = Encoding.UTF8.GetBytes("hợp đồng");
            Assert.True(new ReceiverEx(Serial).VerifyHash(rsa.ExportParameters(false), plain,
                rsa.SignData(plain, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)));
        }

        [Fact]
        public void ConvertFromCspOpensTheSameContainer()
        {
            // A named container keeps its key between runs, so each run reuses the same key.
            var key = new RSACryptoServiceProvider(new CspParameters { KeyContainerName = "Security.Tests", KeyNumber = (int)KeyNumber.Signature });
            byte[] modulus = key.ExportParameters(false).Modulus;

            RSA opened = new RsaEncryptEx(Serial).ConvertFromCSP(key);

            Assert.Equal(modulus, opened.ExportParameters(false).Modulus);
        }

        [Fact]
        public void EncryptedDataDecryptsToTheText()
        {
            JToken encrypted = Handle("EncryptData", new { Value = "bí mật", Serial })["Data"];

            // encryptValue feeds DecryptData directly, so it is the Base64 text DecryptData
            // decodes.
            JObject decrypted = Handle("DecryptData", new { Value = (string)encrypted["encryptValue"], Serial });

            Assert.Equal("bí mật", (string)decrypted["Data"]);
        }

        [Fact]
        public void UnknownSerialThrows()
        {
            // ThrowsAny also accepts subclasses; this failure surfaces as an exception, not as a
            // StatusCode.
            Assert.ThrowsAny<CryptographicException>(() => Handle("HashAndSign", new { Value = "text", Serial = "00" }));
        }

        [Fact]
        public void DistinguishedNameRules()
        {
            Assert.Equal(new Dictionary<string, string> { ["OID.1.2"] = "MST:01", ["CN"] = "A=B", ["C"] = "VN" },
                "OID.1.2=MST:01, CN=A=B ,C=VN".StringToDictionary());
            Assert.Equal("01", "OID.1.2=MST:01, CN=A".BetweenNear("MST:", ","));
            // The end marker must follow the start: MST: at the very end, or missing, gives an
            // empty string.
            Assert.Equal("", "CN=A, OID.1.2=MST:01".BetweenNear("MST:", ","));
            Assert.Equal("", "CN=A".BetweenNear("MST:", ","));
        }
    }
}
