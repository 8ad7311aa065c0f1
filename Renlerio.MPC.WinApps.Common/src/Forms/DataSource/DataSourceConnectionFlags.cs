/*
 * Bit flags that configure a data-source connection form: the source types offered, database list
 * filters, rules for the connection name, and behaviour switches. Composite members group bits so
 * that they can be tested with AND.
 */
using System;

namespace Renlerio.MPC.WinApps.Common.Forms.DataSource
{
	[Flags]
	public enum DataSourceConnectionFlags
	{
		SourceType_Access = 0x00001,
		SourceType_SqlNative = 0x00002,
		SourceType_SqlOleDb = 0x00004,
		SourceType_Odbc = 0x00008,
		SourceType_Special_WebConfigDb = 0x00010,
		SourceType_Special_MSCrmDb = 0x00020,
		SourceType_Special_MSCrmWebService = 0x00040,
		SourceType_Special_Assembly = 0x00080,

		/// <summary>
		/// 0xF covers the four plain source types; AND with it to keep only those bits.
		/// </summary>
		SourceType_Mask		= SourceType_SqlNative + SourceType_SqlOleDb + SourceType_Access + SourceType_Odbc,
		SourceType_Special_Mask = SourceType_Special_WebConfigDb + SourceType_Special_MSCrmDb + SourceType_Special_MSCrmWebService + SourceType_Special_Assembly,
		/// <summary>
		/// 0x3F: the plain types plus the WebConfig and MSCrm database types, leaving out the web
		/// service and assembly types.
		/// </summary>
		SourceType_Database_Mask = SourceType_Access + SourceType_SqlNative + SourceType_SqlOleDb + SourceType_Odbc + SourceType_Special_WebConfigDb + SourceType_Special_MSCrmDb,
		SourceType_WebService_Mask = SourceType_Special_MSCrmWebService,

		DbFilter_SqlSystem = 0x01000,
		DbFilter_SqlUser = 0x02000,
		/// <summary>
		/// Both DbFilter_ExclExp (0x6000) and DbFilter_OnlyExp (0xA000) contain DbFilter_SqlUser's
		/// 0x2000 bit, so a HasFlag(DbFilter_SqlUser) test is true for either.
		/// </summary>
		DbFilter_ExclExp = 0x06000,
		DbFilter_OnlyExp = 0x0A000,
		DbFilter_OnlyDC = 0xC1A000,

		DbFilter_Mask = DbFilter_SqlSystem + DbFilter_SqlUser,

		CxnName_DefaultEmpty = 0x080000,
		CxnName_Required = 0x100000,
		CxnName_Disallowed = 0x200000,
		SpecialDb_Disallowed = 0x400000,

		TrackLastAccess = 0x800000,

		UpdateOnly = 0xB200000,

		ManageConnections = 0xA000000,

		SkipValidation = 0x4000000,
		SkipConnectionCheck = 0x8000000,

		Default = 0,
		/// <summary>
		/// 0xC1A005 is DbFilter_OnlyDC plus SourceType_Access (1) and SourceType_SqlOleDb (4).
		/// </summary>
		Common_DesignCenterDb = 0xC1A005,
	}

	[Flags]
	public enum DataSourceConnectionEnvironmentFlags
	{
		None	= 0,
		View	= 0x00001,
		Edit	= 0x00002,
	}
}
