/*
 * Holds three immutable user counts. The public constructor bounds each count with
 * MiscUtil.ToRange between UnlimitedLicenses and MaxLicenseCount. The private constructor gives
 * all three the same value and builds the two shared instances.
 */
namespace Renlerio.Common
{
	public sealed class LicenseInfo
	{
		private const int UnlimitedLicenses = 0;
		private const int NotLicensed = -1;
		public const int MaxLicenseCount = 9124;
		public const string UnregisteredProduct = "UNLICENSED";

		/// <summary>
		/// Lets NotLicensed, which lies below the public constructor's lower bound, be stored as
		/// given.
		/// </summary>
		private LicenseInfo(int count)
		{
			this.LicensedUserCount = count;
			this.RenlerioUserCount = count;
			this.MaximumUserCount = count;
		}

		public LicenseInfo(int licensedUserCount, int renlerioUserCount, int maximumUserCount)
		{
			LicensedUserCount = MiscUtil.ToRange(licensedUserCount, UnlimitedLicenses, MaxLicenseCount);
			RenlerioUserCount = MiscUtil.ToRange(renlerioUserCount, UnlimitedLicenses, MaxLicenseCount);
			MaximumUserCount = MiscUtil.ToRange(maximumUserCount, UnlimitedLicenses, MaxLicenseCount);
		}

		/// <summary>
		/// Shared single instances; their setters are private, so callers cannot change them.
		/// </summary>
		private static readonly LicenseInfo _unlicensed = new LicenseInfo(NotLicensed);
		public static LicenseInfo Unlicensed => _unlicensed;

		private static readonly LicenseInfo _unlimited = new LicenseInfo(UnlimitedLicenses);
		public static LicenseInfo Unlimited => _unlimited;

		public int LicensedUserCount { get; private set; }

		public int RenlerioUserCount { get; private set; }

		public int MaximumUserCount { get; private set; }
	}
}
