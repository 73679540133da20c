/*
 * Reads certificates from the current user's personal store and returns them either as JSON or as
 * a single certificate object. Filter is the step that LoadUsb and LoadCertificate share. Each of
 * them passes the store's certificates through Filter, so only certificates with a readable
 * private key and no friendly name go on. LoadUsb turns each remaining certificate into a
 * CertificateResModel and wraps the list in a BaseResponse serialized with Json.NET.
 * LoadCertificate picks one certificate by serial number. Each public method opens its own store
 * and closes it after filtering.
 */
using DemoWinApp.Utisl;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using DemoWinApp.Model;

namespace DemoWinApp.Extensions
{
    public static class CertificateExtensions
    {

        const string VERSION = "1.2.1";
        /// <summary>
        /// Keeps certificates from two key-usage searches that have a private key which opens
        /// without throwing, and no friendly name.
        /// </summary>
        public static List<X509Certificate2> Filter(X509Certificate2Collection collection)
        {
            var keyEncryptCert = collection.Find(X509FindType.FindByKeyUsage,
                                              X509KeyUsageFlags.KeyEncipherment | X509KeyUsageFlags.NonRepudiation | X509KeyUsageFlags.DigitalSignature, false);

            var keySignCert = collection.Find(X509FindType.FindByKeyUsage,
                                          X509KeyUsageFlags.KeyAgreement | X509KeyUsageFlags.NonRepudiation | X509KeyUsageFlags.DigitalSignature, false);

            // Only the first search is narrowed to certificates valid now; the second search's
            // results are appended afterwards without that time check, so an expired certificate
            // can come through it.
            var cert = keyEncryptCert.Find(X509FindType.FindByTimeValid, DateTime.Now, false);

            if (keySignCert.Count != 0)
                cert.AddRange(keySignCert);

            if (cert == null)
                cert = collection.Find(X509FindType.FindByTimeValid, DateTime.Now, true);

            var result = new List<X509Certificate2>();
            foreach (X509Certificate2 item in cert)
            {
                // try to access the private key - returns null if its an used up key for example.
                AsymmetricAlgorithm privateKey;
                try
                {
                    // Reading PrivateKey can throw for a key that cannot be opened; such a
                    // certificate is skipped instead of failing the whole list.
                    privateKey = item.PrivateKey;
                }
                catch (CryptographicException)
                {
                    continue;
                }
                if (privateKey == null)
                    continue;

                var extKeyUsages = new List<Oid>();
                foreach (X509Extension ext in item.Extensions)
                {
                    var usage = ext as X509EnhancedKeyUsageExtension;
                    if (usage != null)
                    {
                        foreach (Oid oid in usage.EnhancedKeyUsages)
                        {
                            extKeyUsages.Add(oid);
                        }
                    }
                }

                // must be one without a Friendly Name
                if (!String.IsNullOrEmpty(item.FriendlyName))
                    continue;

                result.Add(item);
            }

            return result;
        }

        public static string LoadUsb(string Version)
        {
            BaseResponse baseResponse = new BaseResponse();
            // Any version other than "1.1.0", null included, gets StatusCode 1 and a message
            // asking for the latest version, and the store is never opened.
            if (Version != "1.1.0")
            {
                baseResponse.StatusCode = 1;
                baseResponse.Msg = "Vui lòng cập nhật phiên bản mới nhất !";
                return JsonConvert.SerializeObject(baseResponse);
            }

            X509Store Store = new X509Store(StoreName.My, StoreLocation.CurrentUser);

            // IncludeArchived also lists archived certificates, while LoadCertificate opens the
            // store without it, so a serial listed here is not always found there.
            Store.Open(OpenFlags.MaxAllowed | OpenFlags.OpenExistingOnly | OpenFlags.IncludeArchived);

            var myCollection = Filter(Store.Certificates);

            List<CertificateResModel> Cert = new List<CertificateResModel>();
            foreach (var cert in myCollection)
            {
                Dictionary<string, string> subjectOrigin, issuerOrigin;
                // A subject or issuer without CN leaves Name or Issuer null.
                subjectOrigin = cert.Subject.StringToDictionary();
                issuerOrigin = cert.Issuer.StringToDictionary();

                subjectOrigin.TryGetValue("CN", out string name);
                issuerOrigin.TryGetValue("CN", out string issuer);

                // Uid is the text after the first "MST:" up to the next comma: a subject
                // "UID=MST:0101, CN=A" gives "0101"; with no "MST:" or no later comma it is "".
                // RawData is the certificate's DER bytes in Base64.
                CertificateResModel tokenModel = new CertificateResModel
                {
                    Name = name,
                    Uid = cert.Subject.BetweenNear("MST:", ","),
                    Issuer = issuer,
                    Thumbprint = cert.Thumbprint,
                    Serial = cert.SerialNumber,
                    NotAfter = cert.NotAfter,
                    NotBefore = cert.NotBefore,
                    SubjectOrigin = subjectOrigin,
                    IssuerOrigin = issuerOrigin,
                    RawData = Convert.ToBase64String(cert.RawData, 0, cert.RawData.Length)
                };
                Cert.Add(tokenModel);
            }

            Store.Close();

            // An empty result carries StatusCode 1 and a message saying there is no USB token
            // data, yet Data is still set to the empty list and Version is filled in either way.
            if (Cert.Count == 0)
            {
                baseResponse.StatusCode = 1;
                baseResponse.Msg = "Không có dữ liệu Usb Token";
            }
            baseResponse.Data = Cert;
            baseResponse.Version = VERSION;
            return JsonConvert.SerializeObject(baseResponse);
        }

        /// <summary>
        /// Finds a certificate in the current user's personal store by its serial number.
        /// </summary>
        /// <param name="serial">serial number of the certificate</param>
        /// <returns>the matching certificate, or an empty certificate if none matches</returns>
        public static X509Certificate2 LoadCertificate(string serial="")
        {
            X509Store Store = new X509Store(StoreName.My, StoreLocation.CurrentUser);

            Store.Open(OpenFlags.MaxAllowed | OpenFlags.OpenExistingOnly);

            var myCollection = Filter(Store.Certificates);
            Store.Close();

            foreach (var cert in myCollection)
            {
                // Plain string equality, so the serial must match SerialNumber's hex text exactly,
                // case included; the first match wins.
                if (cert.SerialNumber == serial)
                {
                    return cert;
                }
            }
            // No match returns an empty certificate, not null, so callers cannot detect a miss by
            // testing for null.
            return new X509Certificate2();
        }
    }
}
