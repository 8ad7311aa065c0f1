/*
 * Builds comparable license records from the two sides of a publish. One side is the source
 * database's settings table; the other is the target's published license, read through the
 * publisher service or directly from the target database. Both readers return an unlicensed record
 * rather than null when data is absent, and wrap access failures in an exception. Compare pairs a
 * published record with the one to be published, and LicenseInfoComparison decides whether their
 * keys agree, treating two unlicensed records as a match.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Diagnostics;
using System.Text;
using Renlerio.Common;
using Renlerio.Common.DataAccess;
using Renlerio.Common.Utility;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.WinApps.Common.Utility;
using Renlerio.Core.Utility;
using Renlerio.Core.Mpc.DataAccess;

namespace Renlerio.MPC.Utilities.Publish.Support
{
    [DebuggerDisplay("{Key}")]
    public sealed class DispLicenseInfo
    {
        /// <summary>
        /// Null means unlicensed; Key then reports the text UNLICENSED, while IsLicensed tests this
        /// field itself.
        /// </summary>
        string _licenseKey;

        /// <summary>
        /// Used by the readers to start from an unlicensed record with no company, zero users and
        /// the default SKU.
        /// </summary>
        DispLicenseInfo()
        {
        }

        public DispLicenseInfo(string licenseKey, string companyName, int userCount, ProductSku productSku)
        {
            _licenseKey = licenseKey;
            CompanyName = companyName;
            UserCount = userCount;
            ProductSku = productSku;
        }

        public string CompanyName { get; private set; }
        public int UserCount { get; private set; }
        public bool IsLicensed { get { return _licenseKey != null; } }
        public ProductSku ProductSku { get; private set; }
        public string Key { get { return _licenseKey ?? "UNLICENSED"; } set { _licenseKey = value; } }
        public string Edition { get { return ProductSku.ToStringValue(); } }
        public string EditionForDisplay { get { return string.Format("{0} edition ({1} user license)", Edition, UserCount); } }

        public static DispLicenseInfo ReadFromPublishSourceDatabase(string sourceCnStr)
        {
            var licenseInfo = new DispLicenseInfo();
            try
            {
                using (var dbq = MpcQuery.Create(sourceCnStr))
                {
                    // The WHERE clause admits only the four setting names the switch handles.
                    dbq.GetData(new OleDbCommand("SELECT [Name], Setting FROM CT_Settings WHERE [Name] IN ('RUC', 'SKU', 'OrganizationName', 'ERPVer')"),
                        dr =>
                        {
                            int count;
                            for (count = 0; dr.Read(); ++count)
                            {
                                var name = dr.GetString(0);
                                var value = dr.GetString(1);
                                switch (name)
                                {
                                    case "RUC":
                                        // Both numeric settings are parsed as short; text that
                                        // does not parse throws and surfaces as the
                                        // PublishException below.
                                        licenseInfo.UserCount = short.Parse(value); break;
                                    case "SKU":
                                        licenseInfo.ProductSku = (ProductSku)short.Parse(value); break;
                                    case "OrganizationName":
                                        licenseInfo.CompanyName = value; break;
                                    case "ERPVer":
                                        {
                                            // Rebuilds the key by shifting each stored character
                                            // down by 20 code points and putting a hyphen before
                                            // every character whose index is a nonzero multiple of
                                            // four; 16 stored characters give 16 + 3 = 19, the
                                            // only length accepted. Any other length leaves Key
                                            // null, so the record reads as unlicensed even though
                                            // its other fields are filled.
                                            var builder = new StringBuilder();
                                            for (int i = 0; i < value.Length; ++i)
                                            {
                                                if (i > 0 && i % 4 == 0)
                                                {
                                                    builder.Append('-');
                                                }
                                                builder.Append((char)(value[i] - 20));
                                            }
                                            if (19 == builder.Length)
                                            {
                                                licenseInfo.Key = builder.ToString();
                                            }
                                        }
                                        break;
                                }
                            }
                            // Fewer than four rows means a setting is missing, so every field read
                            // so far is dropped; the lambda reassigns the captured local, which
                            // the method then returns.
                            if (count < 4)
                            {
                                licenseInfo = new DispLicenseInfo();
                            }
                        });
                }
            }
            catch (Exception ex)
            {
                throw new PublishException("Unable to retrieve licensing information from Design Center database.", ex);
            }
            return licenseInfo;
        }

        public static DispLicenseInfo ReadFromPublishTarget(TargetSite targetSite)
        {
            var licenseInfo = new DispLicenseInfo();

            PublishedLicenseInfo pubLicInfo;
            try
            {
                // Reads through the publisher service when the site uses it, otherwise straight
                // from the destination database's credentials.
                pubLicInfo = targetSite.UsesPublisherService
                                 ? PubServiceUtil.RetrievePublishedLicenseInfo(PubServiceUtil.CredsFromTargetSite(targetSite))
                                 : PublishedLicenseInfo.GetPublishedLicenseInfo(targetSite.GetTargetSiteDestination().CopyDatabaseCredentials());
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to retrieve published license information.", ex);
            }

            var pubLicKey = pubLicInfo != null ? pubLicInfo.LicenseKey : null;
            // Null and the placeholder texts UNLICENSED, NOT LICENSED and <KEY UNKNOWN> count as
            // no license, leaving the record unlicensed with zero users and no company.
            if (pubLicKey != null && pubLicKey != "UNLICENSED" && pubLicKey != "NOT LICENSED" && pubLicKey != "<KEY UNKNOWN>")
            {
                licenseInfo.UserCount = pubLicInfo.UserCount;
                licenseInfo.ProductSku = pubLicInfo.LicensedSku;
                licenseInfo.CompanyName = pubLicInfo.LicensedTo;
                licenseInfo.Key = pubLicKey;
            }

            return licenseInfo;
        }

        public static LicenseInfoComparison Compare(DispLicenseInfo publishedLicInfo, DispLicenseInfo toBePublishedLicInfo)
        {
            return new LicenseInfoComparison(publishedLicInfo, toBePublishedLicInfo);
        }
    }

    [DebuggerDisplay("{_published.Key} =?= {_toBePublished.Key}")]
    public sealed class LicenseInfoComparison
    {
        readonly DispLicenseInfo _published;
        readonly DispLicenseInfo _toBePublished;

        /// <summary>
        /// Source is the record about to be published; Target is the one already at the target.
        /// </summary>
        public DispLicenseInfo Source { get { return _toBePublished; } }
        public DispLicenseInfo Target { get { return _published; } }

        public LicenseInfoComparison(DispLicenseInfo published, DispLicenseInfo toBePublished)
        {
            if (published == null)
            {
                throw new ArgumentNullException("published");
            }
            if (toBePublished == null)
            {
                throw new ArgumentNullException("toBePublished");
            }

            _published = published;
            _toBePublished = toBePublished;
        }

        public bool IsMatch
        {
            // Keys are compared with ordinal, case-sensitive equality. Two unlicensed records
            // match; a licensed and an unlicensed record match only if the licensed key is the
            // text UNLICENSED, since Key reports that for a null key.
            get { return (!_published.IsLicensed && !_toBePublished.IsLicensed) || _published.Key == _toBePublished.Key; }
        }
    }
}
