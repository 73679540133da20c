using DemoWinApp.Extensions;
using DemoWinApp.Utisl;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using Xunit;

namespace Security.Tests
{
    public class DemoWinAppTests
    {
        const string Serial = "5EC0A11D";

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
            JToken item = response["Data"].Single(cert => (string)cert["Serial"] == Serial);
            Assert.Equal("CONG TY A", (string)item["Name"]);
            Assert.Equal("0101234567", (string)item["Uid"]);
            Assert.Equal("HÀ NỘI", (string)item["SubjectOrigin"]["S"]);
        }

        [Fact]
        public void AnotherVersionOrActionAnswersStatusCode1()
        {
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
            Assert.False(Verify("hop dong"));
        }

        [Fact]
        public void EncryptedDataDecryptsToTheText()
        {
            JToken encrypted = Handle("EncryptData", new { Value = "secret text", Serial })["Data"];

            JObject decrypted = Handle("DecryptData", new { Value = (string)encrypted["encryptValue"], Serial });

            Assert.Equal("secret text", (string)decrypted["Data"]);
        }

        [Fact]
        public void UnknownSerialThrows()
        {
            Assert.ThrowsAny<CryptographicException>(() => Handle("HashAndSign", new { Value = "text", Serial = "00" }));
        }

        [Fact]
        public void DistinguishedNameRules()
        {
            Assert.Equal(new Dictionary<string, string> { ["OID.1.2"] = "MST:01", ["CN"] = "A=B", ["C"] = "VN" },
                "OID.1.2=MST:01, CN=A=B ,C=VN".StringToDiction());
            Assert.Equal("01", "OID.1.2=MST:01, CN=A".BetweenNear("MST:", ","));
            Assert.Equal("", "CN=A, OID.1.2=MST:01".BetweenNear("MST:", ","));
            Assert.Equal("", "CN=A".BetweenNear("MST:", ","));
        }
    }
}
