/*
 * Holds the license recorded in a published target database and reads it with the
 * dbo.CP_GetLicenseInfo stored procedure. Failures while reading are logged, not thrown, and a
 * default record is returned instead.
 */
using System;
using Renlerio.Common;
using Renlerio.Common.DataAccess;
using Renlerio.Common.Utility;
using Renlerio.Core.Mpc.DataAccess;

namespace Renlerio.MPC.Utilities.Publish.Support
{
    public sealed class PublishedLicenseInfo
    {
        public string LicensedTo { get; private set; }
        public int UserCount { get; private set; }
        public string LicenseKey { get; private set; }
        public ProductSku LicensedSku { get; private set; }

        /// <summary>
        /// LicensedSku keeps its default enum value with this constructor.
        /// </summary>
        internal PublishedLicenseInfo(string licensedTo, int userCount, string licenseKey)
        {
            LicensedTo = licensedTo;
            UserCount = userCount;
            LicenseKey = licenseKey;
        }

        internal PublishedLicenseInfo(string licensedTo, int userCount, string licenseKey, ProductSku licensedSku)
        {
            LicensedTo = licensedTo;
            UserCount = userCount;
            LicenseKey = licenseKey;
            LicensedSku = licensedSku;
        }

        public static PublishedLicenseInfo GetPublishedLicenseInfo(DatabaseCredentials credentials)
        {
            // Default when the procedure returns no row or fails: LicensedTo is NOT LICENSED, zero
            // users and a null key.
            var resultData = new PublishedLicenseInfo("NOT LICENSED", 0, null);

            try
            {
                using (var cmd = new DataCommand("dbo.CP_GetLicenseInfo", System.Data.CommandType.StoredProcedure))
                {
                    cmd.Credentials = credentials;
                    using (var dr = Data.GetDataReader(cmd))
                    {
                        // Only the first row is used. Column 0 is the user count and column 1 the
                        // SKU, both read as Int16; column 3 is the licensee and column 4 the key,
                        // with a null key reported as <KEY UNKNOWN>. Column 2 is not read.
                        if (dr.Read())
                        {
                            resultData = new PublishedLicenseInfo(
                                dr.GetString(3),
                                dr.GetInt16(0),
                                dr.IsDBNull(4) ? "<KEY UNKNOWN>" : dr.GetString(4),
                                (Renlerio.Common.ProductSku)dr.GetInt16(1));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, "Unable to retrieve published license information.");
            }

            return resultData;
        }
    }
}
