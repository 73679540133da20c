/*
 * Builds CertItem records for the current user's personal certificates, or one fixed demo record.
 * getList keeps certificates valid now and skips any whose subject contains "localhost" or lacks
 * "OID". It passes each remaining certificate to parseCertObject, which reads names with Parse and
 * flattens the RSA public key. A failure on one certificate is reported through the caller's
 * ClientOutput and does not stop the loop.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace GartaLia
{
    class Cert
    {
        public object getList(bool envDemo, ClientOutput output)
        {
            List<CertItem> certItems = new List<CertItem>();
            X509Store store = new X509Store("MY", StoreLocation.CurrentUser);
            store.Open(OpenFlags.OpenExistingOnly);

            X509Certificate2Collection collection = store.Certificates;
            X509Certificate2Collection validCollection = collection.Find(X509FindType.FindByTimeValid, DateTime.Now, false);

            // The demo path returns before any certificate is read, so the store's contents do not
            // matter when envDemo is true.
            if (envDemo)
            {
                certItems.Add(getCertDemo());
                store.Close();
                return certItems;
            }

            foreach (X509Certificate2 cert in validCollection)
            {
                try
                {
                    if (cert.Subject.Contains("localhost") || !cert.Subject.Contains("OID"))
                    {
                        continue;
                    }
                    CertItem item = parseCertObject(cert);
                    certItems.Add(item);
                    // Reset clears the certificate after its values have been copied into item as
                    // strings.
                    cert.Reset();
                }
                catch (Exception ex) when (ex is CryptographicException || ex is NotSupportedException)
                {
                    // The failing certificate, or one whose key is not RSA, is skipped.
                    // output.message keeps only the latest such message.
                    string message = "Information could not be written out for this certificate.";
                    output.message = message;
                    Console.WriteLine(message);
                }
            }
            store.Close();
            return certItems;
        }

        public static CertItem getCertDemo()
        {
            string json = "{\"name\":\"EXAMPLE SOFTWARE LTD\",\"uid\":null,\"issuer\":\"VNPT Certification Authority\",\"thumbprint\":\"AB12CD34EF56AB12CD34EF56AB12CD34EF56AB12\",\"serial\":\"0102030405060708090A0B0C0D0E0F10\",\"notbefore\":\"2021-06-24T11:34:00+07:00\",\"notafter\":\"2024-06-26T15:02:00+07:00\",\"subjectorigin\":{\"CN\":\"EXAMPLE SOFTWARE LTD\",\"N\":\"EXAMPLE SOFTWARE LTD\",\"S\":\"HÀ NỘI\",\"C\":\"VN\",\"raw\":\"OID.0.9.2342.19200300.100.1.1=MST:0000000000, CN=EXAMPLE SOFTWARE LTD, L=Cầu Giấy, S=HÀ NỘI, C=VN\"},\"raw\":null,\"rawcert\":\"RGVtbw==\",\"publickey\":\"PUBLIC_KEY_PLACEHOLDER\"}";
            CertItem item = JsonConvert.DeserializeObject<CertItem>(json);
            string publicKey = item.publickey;
            // Strips the same wrapper as parseCertObject, so demo items and real items carry the
            // public key in one format.
            publicKey = publicKey.Replace("<RSAKeyValue><Modulus>", "");
            publicKey = publicKey.Replace("</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>", "");
            item.publickey = publicKey;
            return item;
        }

        public static CertItem parseCertObject(X509Certificate2 cert)
        {
            CertItem item = new CertItem();
            item.name = Parse(cert.Subject, "CN")?.FirstOrDefault();
            // true selects the issuer's name instead of the subject's.
            item.issuer = cert.GetNameInfo(X509NameType.SimpleName, true);
            item.thumbprint = cert.Thumbprint;
            item.serial = cert.SerialNumber;
            item.notbefore = cert.NotBefore;
            item.notafter = cert.NotAfter;

            // ToXmlString(false) gives only the modulus and exponent. Removing the wrapper leaves
            // the bare Base64 modulus, but only when the exponent is AQAB (65537); with any other
            // exponent the closing tags stay.
            string publicKey = cert.PublicKey.Key.ToXmlString(false);
            publicKey = publicKey.Replace("<RSAKeyValue><Modulus>", "");
            publicKey = publicKey.Replace("</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>", "");
            item.publickey = publicKey;

            // Each field takes the first value for its name and stays null when Parse finds none.
            CertObject subject = new CertObject();
            if (Parse(cert.Subject, "CN") != null)
            {
                subject.CN = Parse(cert.Subject, "CN").FirstOrDefault();
            }
            if (Parse(cert.Subject, "N") != null)
            {
                subject.N = Parse(cert.Subject, "N").FirstOrDefault();
            }
            if (Parse(cert.Subject, "S") != null)
            {
                subject.S = Parse(cert.Subject, "S").FirstOrDefault();
            }
            if (Parse(cert.Subject, "C") != null)
            {
                subject.C = Parse(cert.Subject, "C").FirstOrDefault();
            }
            subject.raw = cert.Subject;
            item.subjectorigin = subject;
            // rawcert is the Base64 of the certificate's ToString text summary, not of its encoded
            // bytes.
            item.rawcert = Convert.ToBase64String(Encoding.UTF8.GetBytes(cert.ToString()));
            // raw is serialized while it is still null, so the embedded JSON holds "raw":null, and
            // uid is never set here.
            item.raw = JsonConvert.SerializeObject(item);
            return item;
        }

        /// <summary>
        /// Returns every value that follows delimiter plus "=" up to the next comma, by recursing
        /// on the rest of the string, or null when there is none. For "OU=a, OU=b" with "OU", start
        /// is 3 and length is 1, which gives "a". The recursion on ", OU=b" finds no comma after
        /// the value, so length is negative and it takes the rest, "b", giving ["a","b"]. An empty
        /// value just before a comma ends the list there, and makes the whole result null when it
        /// is the first value.
        /// </summary>
        public static List<string> Parse(string data, string delimiter)
        {
            if (data == null) return null;
            if (!delimiter.EndsWith("=")) delimiter += "=";
            if (!data.Contains(delimiter)) return null;

            List<string> result = new List<string>();
            int start = data.IndexOf(delimiter) + delimiter.Length;
            int length = data.IndexOf(',', start) - start;
            if (length == 0) return null;

            if (length > 0)
            {
                result.Add(data.Substring(start, length));
                List<string> rest = Parse(data.Substring(start + length), delimiter);
                if (rest != null) result.AddRange(rest);
            }
            else
            {
                result.Add(data.Substring(start));
            }
            return result;
        }
    }
}
