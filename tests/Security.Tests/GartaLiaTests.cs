/*
 * Runs GartaLia's entry point in-process with captured console output and checks the printed JSON:
 * the listed certificates and their fields, the demo list, and Cert.Parse.
 */
using GartaLia;
using Newtonsoft.Json.Linq;
using System.IO;
using System.Linq;
using Xunit;

namespace Security.Tests
{
    public class GartaLiaTests
    {
        // Runs GartaLia's Main and reads the JSON that it prints last.
        static JObject Run(params string[] args)
        {
            var output = new StringWriter();
            var console = System.Console.Out;
            // Console output is swapped for a StringWriter; the finally puts the real writer back
            // even when Main throws.
            System.Console.SetOut(output);
            try
            {
                typeof(Cert).Assembly.EntryPoint.Invoke(null, new object[] { args });
            }
            finally
            {
                System.Console.SetOut(console);
            }
            // Trim drops the closing newline so the last line is the JSON rather than an empty
            // string; any earlier lines are ignored.
            return JObject.Parse(output.ToString().Trim().Split('\n').Last());
        }

        [Fact]
        public void ListsOnlyValidCertificatesWithOidAndNotLocalhost()
        {
            JObject output = Run();

            Assert.Equal("success", (string)output["status"]);
            Assert.Equal("getList", (string)output["action"]);
            // The certificate without CN is listed with no name; the elliptic-curve one is skipped.
            Assert.Equal(new[] { "5EC0A11D", "5EC0A14D" }, output["certs"].Select(cert => (string)cert["serial"]).OrderBy(s => s));
            Assert.Null((string)output["certs"].Single(cert => (string)cert["serial"] == "5EC0A14D")["name"]);
            JToken item = output["certs"].Single(cert => (string)cert["serial"] == "5EC0A11D");
            Assert.Equal("CONG TY A", (string)item["name"]);
            Assert.Equal("CONG TY A", (string)item["issuer"]);
            Assert.Equal("HÀ NỘI", (string)item["subjectorigin"]["S"]);
            Assert.Equal("VN", (string)item["subjectorigin"]["C"]);
            Assert.StartsWith("OID.1.3.6.1.4.1.55555.1=MST:0101234567, CN=CONG TY A", (string)item["subjectorigin"]["raw"]);
            // No angle bracket means publickey is not the RSA XML form that DemoWinApp returns.
            Assert.DoesNotContain("<", (string)item["publickey"]);
            // raw holds a nested JSON document as a string, parsed again here.
            Assert.Equal("5EC0A11D", (string)JObject.Parse((string)item["raw"])["serial"]);
        }

        [Fact]
        public void DemoListsTheDemoItem()
        {
            JObject output = Run("demo");

            Assert.Equal("success", (string)output["status"]);
            // Assert.Single also fails if demo mode lists any other certificate.
            JToken item = Assert.Single(output["certs"]);
            Assert.Equal("EXAMPLE SOFTWARE LTD", (string)item["name"]);
            Assert.Equal("0102030405060708090A0B0C0D0E0F10", (string)item["serial"]);
        }

        [Fact]
        public void ParseRules()
        {
            Assert.Equal(new[] { "A", "C" }, Cert.Parse("CN=A, S=B, CN=C", "CN"));
            Assert.Equal(new[] { "VN" }, Cert.Parse("CN=A, C=VN", "C"));
            // A missing key gives null, not an empty array, while repeated keys give every value
            // in order.
            Assert.Null(Cert.Parse("CN=A, C=VN", "S"));
        }
    }
}
