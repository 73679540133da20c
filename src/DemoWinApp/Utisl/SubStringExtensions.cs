/*
 * String helpers that cut text out by marker strings and split a distinguished name into
 * name/value pairs. CertificateExtensions uses BetweenNear and StringToDictionary to fill the
 * certificate models. Each cutter returns "" when a marker is missing.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Serialization;
using Newtonsoft.Json;
using DemoWinApp.Extensions;
using DemoWinApp.Model;

namespace DemoWinApp.Utisl
{
    public static class SubStringExtensions
    {
        /// <summary>
        /// Uses the first a and the last b, so any inner b stays in the result:
        /// "x[ab]y]".Between("[", "]") gives "ab]y"; overlapping or missing markers give "".
        /// </summary>
        public static string Between(this string value, string a, string b)
        {
            int posA = value.IndexOf(a);
            int posB = value.LastIndexOf(b);
            if (posA == -1 || posB == -1) return "";
            int adjustedPosA = posA + a.Length;
            return adjustedPosA >= posB ? "" : value.Substring(adjustedPosA, posB - adjustedPosA);
        }

        public static string Before(this string value, string a)
        {
            int posA = value.IndexOf(a);
            return posA == -1 ? "" : value.Substring(0, posA);
        }

        public static string After(this string value, string a)
        {
            // Takes the text after the last a; a marker at the very end gives "".
            int posA = value.LastIndexOf(a);
            if (posA == -1) return "";
            int adjustedPosA = posA + a.Length;
            return adjustedPosA >= value.Length ? "" : value.Substring(adjustedPosA);
        }

        /// <summary>
        /// Unlike Between, this stops at the first b after the first a: "MST:0101, CN=A" with
        /// "MST:" and "," gives "0101".
        /// </summary>
        public static string BetweenNear(this string value, string a, string b)
        {
            int posA = value.IndexOf(a);
            if (posA == -1)
            {
                return "";
            }

            int adjustedPosA = posA + a.Length;
            if (adjustedPosA >= value.Length)
            {
                return "";
            }

            string target = value.Substring(adjustedPosA);
            int posB = target.IndexOf(b);

            if (posB == -1)
            {
                return "";
            }
            return target.Substring(0, posB);
        }

        /// <summary>
        /// Name to value for each comma-separated part of a distinguished name, split at its first
        /// "=". For example, "CN=A, C=VN" gives {CN: "A", C: "VN"}.
        /// </summary>
        public static Dictionary<string, string> StringToDictionary(this string value)
        {
            var result = new Dictionary<string, string>();
            // Every comma splits, so a value that contains a comma is cut apart. Parts without "="
            // are dropped, and a later duplicate name overwrites an earlier one. "A=B=C" gives key
            // "A" with value "B=C".
            foreach (string part in value.Split(','))
            {
                int posEqual = part.IndexOf('=');
                if (posEqual == -1) continue;
                result[part.Substring(0, posEqual).Trim()] = part.Substring(posEqual + 1).Trim();
            }
            return result;
        }
    }


}
