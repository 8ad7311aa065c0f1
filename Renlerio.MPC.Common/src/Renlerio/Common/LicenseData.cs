using System;

namespace Renlerio.Common
{
	/// <summary>
	/// The licence of the running configurator, read from a LicenseInfo (counts of 0 mean unlimited,
	/// -1 means not licensed).
	/// </summary>
	public sealed class LicenseData
	{
		private readonly LicenseInfo _info;

		public LicenseData(LicenseInfo info)
		{
			_info = info ?? throw new ArgumentNullException(nameof(info));
		}

		private static readonly LicenseData _unlicensed = new LicenseData(LicenseInfo.Unlicensed) { RegisteredOrganizationName = LicenseInfo.UnregisteredProduct };
		public static LicenseData Unlicensed => _unlicensed;

		/// <summary>The organisation the product is registered to.</summary>
		public string RegisteredOrganizationName { get; set; }

		/// <summary>The edition the product is licensed as.</summary>
		public ProductSku ProductSku { get; set; }

		/// <summary>True when the product is registered under the placeholder name of an unlicensed product.</summary>
		public bool IsUnlicensedOrgName => string.Equals(RegisteredOrganizationName, LicenseInfo.UnregisteredProduct, StringComparison.OrdinalIgnoreCase);

		/// <summary>How many users the licence allows; an unlimited licence allows the largest count a licence can hold.</summary>
		public int MaxRegisteredUserCount => _info.LicensedUserCount == 0 ? LicenseInfo.MaxLicenseCount : Math.Max(_info.LicensedUserCount, 0);

		/// <summary>How many users the host system has registered for Renlerio.</summary>
		public int HostSystemRegisteredUserCount => Math.Max(_info.RenlerioUserCount, 0);

		/// <summary>True for an unlimited licence, which is exempt from the user count: the host system's count need not match it.</summary>
		public bool RegisteredUserCountMayNotMatch => _info.LicensedUserCount == 0;

		/// <summary>False when there is no licence, or when the host system has more users than the licence allows.</summary>
		public bool IsLicensed => _info.LicensedUserCount >= 0 && HostSystemRegisteredUserCount <= MaxRegisteredUserCount;
	}
}
