using System;

/// <summary>
/// This file contains the definitions for all build-wide constants.
/// </summary>
public static class GlobalConstants
{

	#region Company / Product Constants

	/// <summary> Company copyright notice </summary>
	public const string CopyrightNotice = "Copyright (c) 2003-2019, Renlerio, Inc.";

	/// <summary> Company name </summary>
	public const string CompanyName = "Renlerio";

	#endregion // Company / Product Constants

	#region Version Constants

	// Version Info:
	// -------------
	//
	// Full product version display is:  Major.Minor.Revision
	// Format product version is:  Major.Minor

	/// <summary> True if this is a beta (prerelease) version. </summary>
	public const bool IsBetaVersion = false;

	public const string BetaRevision = "";

	/// <summary> The full product version in X.X.X format. </summary>
	/// <remarks>
	/// This value is the official Major.Minor.Revision product version.
	/// </remarks>
	public const string FullProductVersionDisplay = "8.38.5";	// Major.Minor.Revision

	/// <summary> Product Major version number only. </summary>
	public const string ProductMajorVersion = "8";

	/// <summary> Format product version in Major.Minor format. </summary>
	/// <remarks>
	/// This value basically displays the full version without the Revision component.
	/// </remarks>
	public const string ProductVersion = "8.38";		// Major.Minor

	/// <summary> Product major version in MM.00 format (padded with leading zeros). </summary>
	public const string ProductMajorVersionEx = "08.00";

	#endregion // Version Constants

	#region Derived Constants

	/// <summary> Format full major product version in X.X.X.X runtime format. </summary>
	public const string FullProductMajorVersion = ProductMajorVersion + ".0" + ".0" + ".0";

	/// <summary> Format full product version in X.X.X format. </summary>
	public const string FullProductVersion = FullProductVersionDisplay;

	/// <summary> Format product version for display. </summary>
	/// <remarks>
	/// For most versions this value is what appears in the product help About dialog under the Version text.
	/// </remarks>
	public const string FormattedProductVersion = FullProductVersionDisplay;

	#endregion // Derived Constants

}
