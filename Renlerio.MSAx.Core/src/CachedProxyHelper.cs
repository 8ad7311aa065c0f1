using System;
using System.ComponentModel;
using System.ServiceModel;
using Renlerio.Common.Utility;
using Renlerio.MPC.Common.Integration.MSAx;

namespace Renlerio.MSAx.Core
{
	public static class CachedProxyHelper
	{
		/// <summary>
		/// These names are the AssemblyName keys in CT_DotNetAssembly. None maps to null, and
		/// undefined enum values throw.
		/// </summary>
		public static string GetProxyName(MSAxVersion version)
		{
			switch (version)
			{
				case MSAxVersion.Ax2009:
					return "DynamicAx2009";
				case MSAxVersion.Ax2012:
					return "DynamicAx2012";
				case MSAxVersion.Ax7:
					return "DynamicAx7";
				case MSAxVersion.None:
					return null;
			}

			throw new InvalidEnumArgumentException(nameof(version));
		}

		/// <summary>
		/// Runs against the specified table 
		/// to fetch the cache proxy that has already been generated.
		/// The assembly name is passed as the single command parameter.
		/// </summary>
		/// <returns></returns>
		private static string getSelectAssemblyBytesSql()
		{
			// OLE DB binds "?" by position, so the "@AssemblyName" parameter name is not used for
			// matching.
			return
		  @"
SELECT Content FROM dbo.CT_DotNetAssembly 
WHERE AssemblyName = ?
";
		}

		/// <summary>
		/// Runs against the specified table 
		/// to fetch the cache endpoint proxy that has already been generated.
		/// The assembly name is passed as the single command parameter.
		/// </summary>
		/// <returns></returns>
		private static string getSelectAssemblyMetadataSql()
		{
			return
		  @"
SELECT Metadata FROM dbo.CT_DotNetAssembly 
WHERE AssemblyName = ?
";
		}
		/// <summary>
		/// Gets the AX cached client assembly bytes from the MPC CT_DotNetAssembly content
		/// table. If not found returns null.
		/// </summary>
		/// <param name="dbConnectionString"></param>
		/// <param name="version"></param>
		/// <returns></returns>
		public static byte[] GetAssemblyBytes(string dbConnectionString, MSAxVersion version)
		{
			var sql = getSelectAssemblyBytesSql();
			var proxyName = GetProxyName(version);
			try
			{
				using (var cn = new System.Data.OleDb.OleDbConnection(dbConnectionString))
				using (var cmd = cn.CreateCommand())
				{
					cn.Open();
					cmd.CommandText = sql;
					// For None, the empty name is queried instead of null, and it normally finds
					// no row.
					cmd.Parameters.AddWithValue("@AssemblyName", proxyName ?? string.Empty);
					// No row or a non-binary Content column both give null.
					return cmd.ExecuteScalar() as byte[];
				}
			}
			catch (Exception ex)
			{
				Log.WriteException(ex, "Error loading assembly for proxy.");
			}
			return null;
		}

		/// <summary>
		/// Gets the AX cached client endpoint from the MPC CT_DotNetAssembly metadata
		/// table. If not found returns null.
		/// </summary>
		/// <param name="dbConnectionString"></param>
		/// <param name="version"></param>
		/// <returns></returns>
		public static EndpointAddress GetAssemblyEndpoint(string dbConnectionString, MSAxVersion version)
		{
			var sql = getSelectAssemblyMetadataSql();
			var proxyName = GetProxyName(version);
			try
			{
				using (var cn = new System.Data.OleDb.OleDbConnection(dbConnectionString))
				using (var cmd = cn.CreateCommand())
				{
					cn.Open();
					cmd.CommandText = sql;
					cmd.Parameters.AddWithValue("@AssemblyName", proxyName ?? string.Empty);
					var xml = cmd.ExecuteScalar() as string;

					// Metadata holds an endpoint serialized as WS-Addressing August 2004 XML. An
					// empty value yields null.
					if (!string.IsNullOrEmpty(xml))
					{
						var address = xml.FromXml<EndpointAddressAugust2004>();
						return address.ToEndpointAddress();
					}
				}
			}
			catch (Exception ex)
			{
				Log.WriteException(ex, "Error loading assembly endpoint for proxy.");
			}
			return null;
		}
	}
}
