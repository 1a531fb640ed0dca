// Replacement for the QLicense licensing library, written from its callers.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace QLicense
{
    /// <summary>
    /// Machine UIDs and validation of licences: base64 of an XML document holding the serialized
    /// licence object, enveloped-signed (RSA) with the vendor's certificate.
    /// </summary>
    public static class LicenseHandler
    {
        /// <summary>
        /// A stable id of this machine, user and application: SHA-256 of machine name, user and
        /// appName, shown as five groups of four hex digits (e.g. 1A2B-3C4D-5E6F-7A8B-9C0D).
        /// </summary>
        public static string GenerateUID(string appName)
        {
            string seed = Environment.MachineName + "|" + Environment.UserDomainName + "\\" + Environment.UserName + "|" + (appName ?? string.Empty);
            byte[] hash;
            using (SHA256 sha = SHA256.Create())
            {
                hash = sha.ComputeHash(Encoding.UTF8.GetBytes(seed.ToUpperInvariant()));
            }
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < 10; i++)
            {
                if (i > 0 && i % 2 == 0)
                {
                    sb.Append('-');
                }
                sb.Append(hash[i].ToString("X2"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Checks a licence text. Valid: licStatus = Valid and the licence object is returned.
        /// Otherwise: licStatus = Invalid, null is returned and validationMsg says why. Never throws.
        /// </summary>
        public static LicenseEntity ParseLicenseFromBASE64String(Type licenseObjType, string licenseString, byte[] certPubKeyData, out LicenseStatus licStatus, out string validationMsg)
        {
            licStatus = LicenseStatus.Invalid;
            try
            {
                LicenseEntity license = Parse(licenseObjType, licenseString, certPubKeyData, out validationMsg);
                if (license != null)
                {
                    licStatus = LicenseStatus.Valid;
                }
                return license;
            }
            catch (Exception ex)
            {
                validationMsg = "The license could not be validated: " + ex.Message;
                return null;
            }
        }

        private static LicenseEntity Parse(Type licenseObjType, string licenseString, byte[] certPubKeyData, out string msg)
        {
            if (licenseObjType == null || !typeof(LicenseEntity).IsAssignableFrom(licenseObjType))
            {
                msg = "The license type is not a license entity.";
                return null;
            }
            if (string.IsNullOrWhiteSpace(licenseString))
            {
                msg = "The license is empty.";
                return null;
            }

            byte[] xmlData;
            try
            {
                xmlData = Convert.FromBase64String(licenseString.Trim());
            }
            catch (FormatException)
            {
                msg = "The license is not valid base64 text.";
                return null;
            }

            RSA key;
            try
            {
                if (certPubKeyData == null || certPubKeyData.Length == 0)
                {
                    throw new CryptographicException("empty certificate");
                }
                key = new X509Certificate2(certPubKeyData).GetRSAPublicKey();
            }
            catch (Exception)
            {
                key = null;
            }
            if (key == null)
            {
                msg = "The license cannot be verified: the certificate is missing or invalid.";
                return null;
            }

            XmlDocument doc = new XmlDocument { PreserveWhitespace = true, XmlResolver = null };
            try
            {
                XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                using (XmlReader reader = XmlReader.Create(new MemoryStream(xmlData), settings))
                {
                    doc.Load(reader);
                }
            }
            catch (XmlException)
            {
                msg = "The license is not a valid license document.";
                return null;
            }

            // Exactly one signature, a child of the root, covering the whole document (URI "").
            XmlNodeList signatures = doc.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl);
            if (signatures.Count != 1 || signatures[0].ParentNode != doc.DocumentElement)
            {
                msg = "The license is not signed.";
                return null;
            }
            SignedXml signed = new SignedXml(doc);
            bool good;
            try
            {
                signed.LoadXml((XmlElement)signatures[0]);
                good = signed.SignedInfo.References.Count == 1
                    && ((Reference)signed.SignedInfo.References[0]).Uri == string.Empty
                    && signed.CheckSignature(key);
            }
            catch (CryptographicException)
            {
                good = false;
            }
            if (!good)
            {
                msg = "The license signature is not valid.";
                return null;
            }

            LicenseEntity license;
            try
            {
                XmlSerializer serializer = new XmlSerializer(licenseObjType);
                license = (LicenseEntity)serializer.Deserialize(new XmlNodeReader(doc));
            }
            catch (InvalidOperationException)
            {
                license = null;
            }
            if (license == null)
            {
                msg = "The license content cannot be read.";
                return null;
            }

            if (string.IsNullOrEmpty(license.UID) || license.UID != GenerateUID(license.AppName))
            {
                msg = "The license is not valid for this computer.";
                return null;
            }

            msg = "The license is valid.";
            return license;
        }
    }
}
