using System;
using System.Data;
using System.Data.OleDb;
using System.Security.Principal;
using System.Text;
using Renlerio.Common;
using Renlerio.Common.DataAccess;
using Renlerio.Core.Mpc.DataAccess;

namespace Renlerio.MPC.Utilities.Publish.Support
{
    /// <summary>
    /// Identifies the publish source for a publish set, including user id, database information, license data, etc.
    /// </summary>
    public sealed class PublishSourceIdentifier
    {
        /// <summary>
        /// Builds an identifier from already known values, without touching the database.
        /// </summary>
        internal PublishSourceIdentifier(string dbConnectionString, string userName, string machineName, string registeredOrgName,
            string registeredLicenseKey, short registeredUserCount, bool registeredUserCountMayNotMatch, ProductSku productSku)
        {
            DbConnectionString = dbConnectionString;
            UserName = userName;
            MachineName = machineName;
            RegisteredOrgName = registeredOrgName;
            RegisteredLicenseKey = registeredLicenseKey;
            RegisteredUserCount = registeredUserCount;
            RegisteredUserCountMayNotMatch = registeredUserCountMayNotMatch;
            ProductSku = productSku;
        }

        /// <summary>
        /// Reads the user, machine and licence settings from the database. Failures are wrapped in
        /// PublishException.
        /// </summary>
        internal PublishSourceIdentifier(string dbConnectionString)
        {
            DbConnectionString = dbConnectionString;
            // The licence key stays "UNLICENSED" unless a valid ERPVer setting is decoded.
            RegisteredLicenseKey = PublishConstants.UnregisteredProduct;

            try
            {
                UserName = WindowsIdentity.GetCurrent().Name;
                MachineName = Environment.MachineName;
            }
            catch (Exception ex)
            {
                throw new PublishException("Unable to retrieve current user and machine names.", ex);
            }

            try
            {
                using (var mpcQuery = MpcQuery.Create(dbConnectionString))
                {
                    // Five setting names are requested. Callback requires at least five rows.
                    mpcQuery.GetData(new OleDbCommand("SELECT [Name], Setting FROM CT_Settings WHERE [Name] IN ('RUC', 'SKU', 'MNM', 'OrganizationName', 'ERPVer')"), Callback);
                }
            }
            catch (Exception ex)
            {
                throw new PublishException("Unable to retrieve licensing information from Design Center database.", ex);
            }
        }

        /// <summary>
        /// Connection string to the database.
        /// </summary>
        public string DbConnectionString { get; private set; }

        /// <summary>
        /// Login username for the current user.
        /// </summary>
        public string UserName { get; private set; }

        /// <summary>
        /// Name of the machine that is initiating the operation.
        /// </summary>
        public string MachineName { get; private set; }

        /// <summary>
        /// Organization name associated with the MPC license registered for the target site.
        /// </summary>
        public string RegisteredOrgName { get; private set; }

        /// <summary>
        /// MPC license key registered for the target site.
        /// </summary>
        public string RegisteredLicenseKey { get; private set; }

        /// <summary>
        /// Maximum number of concurrent sessions licensed for the MPC target site.
        /// </summary>
        public short RegisteredUserCount { get; private set; }

        /// <summary>
        /// Indicates if the MPC target site maximum user count may have changed.
        /// </summary>
        public bool RegisteredUserCountMayNotMatch { get; private set; }

        /// <summary>
        /// Indicates the product key licensed for the MPC target site.
        /// </summary>
        public ProductSku ProductSku { get; private set; }

        /// <summary>
        /// A parse failure on RUC, SKU or MNM throws and aborts construction.
        /// </summary>
        private void Callback(IDataReader dr)
        {
            int i;
            // i counts every row read, whatever its name.
            for (i = 0; dr.Read(); i++)
            {
                var settingName = dr.GetString(0);
                var settingValue = dr.GetString(1);

                switch (settingName)
                {
                    case "RUC":
                        RegisteredUserCount = Int16.Parse(settingValue);
                        break;
                    case "SKU":
                        ProductSku = (ProductSku)Int16.Parse(settingValue);
                        break;
                    case "MNM":
                        RegisteredUserCountMayNotMatch = Boolean.Parse(settingValue);
                        break;
                    case "OrganizationName":
                        RegisteredOrgName = settingValue;
                        break;
                    case "ERPVer":
                        var licenseKey = new StringBuilder();
                        // Each character is shifted down by 20, with a dash before every fourth
                        // character after the first.
                        for (var j = 0; j < settingValue.Length; j++)
                        {
                            if (j > 0 && j%4 == 0) licenseKey.Append('-');
                            licenseKey.Append((char)(settingValue[j] - 20));
                        }
                        // Only a 19-character result is accepted, which is 16 source characters
                        // plus 3 dashes. Anything else keeps the unlicensed value.
                        if (19 == licenseKey.Length) RegisteredLicenseKey = licenseKey.ToString();
                        break;
                }
            }

            // Fewer than five rows means at least one setting is missing, so the read is treated
            // as a failure.
            if (i < 5) throw new ArgumentException("License information not found.");
        }
    }
}
