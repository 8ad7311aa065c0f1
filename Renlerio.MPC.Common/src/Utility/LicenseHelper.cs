/*
 * Decodes a license key against a company name. The key is stripped of dashes and reversed, and
 * the company name is turned into a digit string. Checksum digits are checked first; then feature
 * flags, user counts and remote information are read from fixed key positions, mostly as a key
 * number minus a company-digit number. Keys of 20 or more characters after stripping use the
 * Lanritor layout. Once the key is non-empty, license is non-null even when a later step returns
 * false.
 */
using System;
using System.Linq;
using Renlerio.Common.Configuration.DesignCenter;
using Renlerio.Common.Utility;
using Renlerio.Core.Utility;

namespace Renlerio.MPC.Common.Utility
{
    public static class LicenseHelper
    {
        public static bool TryDecode(string companyName, string licenseKey, out RenlerioLicense license)
        {
            license = null;
            if (string.IsNullOrEmpty(licenseKey))
                return false;

            license = new RenlerioLicense()
            {
                CompanyName = string.IsNullOrEmpty(companyName) ? "UNLICENSED" : companyName,
                Key = licenseKey
            };

            // With an empty company name this is null, so ModuleChecksum returns null and the
            // first checksum comparison fails.
            string specialKey = ExtractCompanyKey(companyName);
            licenseKey = licenseKey.Replace("-", "");
            // All positions below index this reversed, dash-free text; for example "12-34" becomes
            // "4321".
            licenseKey = new string(licenseKey.Reverse().ToArray());

            bool isLanritor = licenseKey.Length > 19;

            // For a license key to be valid, the special checksums must be valid.
            if (!checksumsValid(licenseKey, specialKey, isLanritor))
            {
                return false;
            }

            // Begin decoding the license.
            if (!tryGetFeatures(licenseKey, specialKey, license))
            {
                return false;
            }

            if (!tryGetUserCounts(licenseKey, specialKey, license))
            {
                return false;
            }

            if (!tryGetRemoteInformation(licenseKey, specialKey, license, isLanritor))
            {
                return false;
            }

            return true;
        }

        private static bool tryGetRemoteInformation(string serialNumber, string key, RenlerioLicense licenseType, bool isLanritor)
        {
            if (isLanritor)
            {
                // Key digits 13–16 minus company digits 3–5 give the remote count; zero marks a
                // Lanritor client, any other value a server.
                if (!int.TryParse(serialNumber.Substring(13, 4), out int tempNum1))
                    return false;

                if (!int.TryParse(key.Substring(3, 3), out int tempNum2))
                    return false;

                licenseType.UserCountRemote = tempNum1 - tempNum2;
                licenseType.IsLanritorClient = licenseType.UserCountRemote == 0;
                licenseType.IsLanritorServer = !licenseType.IsLanritorClient;
            }
            else
            {
                licenseType.UserCountRemote = 0;
                licenseType.IsLanritorClient = false;
                licenseType.IsLanritorServer = false;
            }

            return true;
        }

        private static bool tryGetUserCounts(string serialNumber, string key, RenlerioLicense licenseType)
        {
            // Key digits 3–6 minus company digits 2–4 give UserCount, e.g. "0125" minus "100" is
            // 25; UserCount2 uses key digits 7–10 and company digits 5–7.
            if (!int.TryParse(serialNumber.Substring(3, 4), out int tempNum1))
                return false;

            if (!int.TryParse(key.Substring(2, 3), out int tempNum2))
                return false;

            licenseType.UserCount = tempNum1 - tempNum2;

            if (!int.TryParse(serialNumber.Substring(7, 4), out int tempNum3))
                return false;

            if (!int.TryParse(key.Substring(5, 3), out int tempNum4))
                return false;

            licenseType.UserCount2 = tempNum3 - tempNum4;
            return true;
        }

        private static bool tryGetFeatures(string serialNumber, string key, RenlerioLicense licenseType)
        {
            if (!int.TryParse(key.Substring(0, 1), out int tempNum1))
                return false;

            if (!int.TryParse(serialNumber.Substring(0, 2), out int tempNum2))
                return false;

            // Key digits 0–1 minus company digit 0 are read as bit flags. For example 47 - 2 = 45
            // = 0x2D sets Pro, NetSuite and Salesforce and also 0x04, which leaves
            // IntegrateDynamics false because that flag is on only when the bit is clear.
            int featureCode = tempNum2 - tempNum1;
            licenseType.ProEditionEnabled = (featureCode & 0x01) == 0x01;
            licenseType.AllowLicenseNonMatch = (featureCode & 0x02) == 0x02;
            licenseType.IntegrateDynamics = (featureCode & 0x04) == 0x00;
            licenseType.IntegrateNetSuite = (featureCode & 0x08) == 0x08;
            licenseType.PlusFeatureIsSet = (featureCode & 0x10) == 0x10;
            licenseType.IntegrateSalesforce = (featureCode & 0x20) == 0x20;
            return true;
        }

        private static bool checksumsValid(string serialNumber, string key, bool isLanritor)
        {
            // Stops at the first mismatch: key index 2, then indices 11–12, then a three-digit sum
            // over the first 10 or 17 characters stored at 13–15 or 17–19.
            if (ModuleChecksum(serialNumber, key) != serialNumber.Substring(2, 1))
                return false;

            if (UCountChecksum(serialNumber, key) != serialNumber.Substring(11, 2))
                return false;

            if (!isLanritor && GeneralChecksum(serialNumber, key, 10) != serialNumber.Substring(13, 3))
                return false;

            if (isLanritor && GeneralChecksum(serialNumber, key, 17) != serialNumber.Substring(17, 3))
                return false;

            return true;
        }

        public static string ModuleChecksum(string serialNumber, string key)
        {
            if (string.IsNullOrWhiteSpace(serialNumber) || string.IsNullOrWhiteSpace(key) || serialNumber.Length < 2 || key.Length < 2)
                return null;
            if (!int.TryParse(key.Substring(1, 1), out int keyVal))
                return null;
            if (!int.TryParse(serialNumber.Substring(0, 1), out int serialVal))
                return null;
            if (!int.TryParse(serialNumber.Substring(1, 1), out int tempNum))
                return null;
            // Keeps only the last character, so 3 - 5 - 1 = -3 gives "3", and so would -13.
            string s = (keyVal - serialVal - tempNum).ToString();
            return s.Substring(s.Length - 1, 1);
        }

        public static string UCountChecksum(string serialNumber, string key)
        {
            if (string.IsNullOrWhiteSpace(serialNumber) || string.IsNullOrWhiteSpace(key) || serialNumber.Length < 11 || key.Length < 9)
                return null;

            // Sums key digits 3 through 10, the same digits read as user counts, then subtracts
            // company digit 8; a sum of 30 with digit 4 gives "26", and a result of 7 is padded to
            // "07".
            int total = 0;
            for (int j = 3; j < 11; j++)
            {
                // ReSharper disable once RedundantAssignment
                if (!int.TryParse(serialNumber.Substring(j, 1), out int tempNum))
                    return null;
                total += tempNum;
            }
            if (!int.TryParse(key.Substring(8, 1), out int tempNum2))
                return null;

            return (total - tempNum2).ToString().PadLeft(2, '0');
        }

        public static string GeneralChecksum(string serialNumber, string key, int checkLength = 10)
        {
            serialNumber = serialNumber ?? string.Empty;
            // Any non-digit in the company digits plus the leading key characters makes the result
            // null.
            string value = key + serialNumber.Left(checkLength);
            int total = 0;
            for (int j = 0; j < value.Length; j++)
            {
                if (!int.TryParse(value.Substring(j, 1), out int tempNum))
                    return null;
                total += tempNum;
            }
            string tempString = total.ToString();
            return tempString.Right(3).PadLeft(3, '0');
        }

        public static string ExtractCompanyKey(string company)
        {
            if (string.IsNullOrEmpty(company))
                return null;

            string key = "";
            company = company.ToUpper();
            // Each upper-cased character adds its ASCII code in decimal, so "AB" gives "6566". The
            // text is doubled to "6566656665666566" and reversed. The result always has ten or
            // more digits, so the indices read from it, up to 8, exist.
            var bytes = System.Text.Encoding.ASCII.GetBytes(company);

            foreach (var num in bytes)
                key += num;

            while (key.Length < 10)
            {
                key += key;
            }

            return new string(key.Reverse().ToArray());
        }
    }

    public sealed class RenlerioActiveIntegrations
    {
        public bool DynamicsCrm { get; set; }
        public bool DynamicsAx { get; set; }
        public bool DynamicsNav { get; set; }
        public bool DynamicsGp { get; set; }
    }

    public sealed class RenlerioLicense
    {
        /// <summary>
        /// ActiveIntegrations has no setter, so callers set its flags on this instance instead of
        /// replacing it.
        /// </summary>
        public RenlerioLicense() => ActiveIntegrations = new RenlerioActiveIntegrations();
        /// <summary>
        /// Validity rests only on UserCount being positive; a license whose decoding stopped before
        /// the user counts keeps 0 and is not valid.
        /// </summary>
        public bool IsValidLicense => UserCount > 0;
        public int UserCount { get; set; }
        public int UserCount2 { get; set; }
        public int UserCountRemote { get; set; }

        public bool ProEditionEnabled { get; set; }
        public bool AllowLicenseNonMatch { get; set; }
        public bool IntegrateDynamics { get; set; }
        public bool IntegrateNetSuite { get; set; }
        public bool IntegrateSalesforce { get; set; }

        public bool PlusFeatureIsSet { get; set; }
        public bool PlusEnabled => ProEditionEnabled || PlusFeatureIsSet;

        public bool IsLanritorServer { get; set; }
        public bool IsLanritorClient { get; set; }

        public string CompanyName { get; set; }
        public string Key { get; set; }

        public RenlerioActiveIntegrations ActiveIntegrations { get; }
    }
}
