#region using statements
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.OleDb;
using System.Linq;
using Renlerio.Common.DataAccess;
using Renlerio.Common.Utility;
using Renlerio.Core.Mpc.DataAccess;
#endregion using statements

namespace Renlerio.MPC.Common.RuntimeExtensibility
{
	/// <summary>
	/// Reads .NET assembly rows from CT_DotNetAssembly; lookup failures are logged and surface as
	/// null rather than exceptions.
	/// </summary>
	internal sealed class DotNetAssemblyData
	{
		/// <summary>Separator between the parts of an assembly connection string.</summary>
		private const char cParamSep = ';';

		/// <summary>
		/// Load Assembly data for the provided PublishSet/Assembly IDs.
		/// </summary>
		/// <param name="publishSetId">Calc Module PublishSet ID.</param>
		/// <param name="assemblyId">Assembly ID.</param>
		/// <returns>
		/// The assembly data if the publishSetId/assemblyId are found; otherwise <c>null</c>.
		/// </returns>
		public DotNetAssemblyInfo LoadAssemblyInfo(int publishSetId, Guid assemblyId)
		{
			DotNetAssemblyInfo asm = null;
			try
			{
				string sSQL = "SELECT AssemblyName, SourcePath, SourceMachine, FrameworkVersion, Version, PublicKeyToken, Culture, Content, Metadata" +
					" FROM dbo.CT_DotNetAssembly" +
					" WHERE PublishSetID = " + publishSetId +
					" AND DotNetAssemblyID = '" + assemblyId.ToString("D") + "'";
				using (DataCommand comm = new DataCommand(sSQL))
				{
					using (DbDataReader dr = Data.GetDataReader(comm))
					{
						if (dr.Read())
						{
							// I have to do this because this is the only way to read
							// the varbinary(max) BLOB into a byte array
							int size = (int)dr.GetBytes(7, 0, null, 0, 0);
							byte[] data = new byte[size];
							dr.GetBytes(7, 0, data, 0, size);

							// Columns 3, 4 and 6 are read without a null check, so a null in any
							// of them throws and the method logs and returns null.
							asm = new DotNetAssemblyInfo
							{
								AssemblyId = assemblyId,
								Name = dr.GetString(0),
								SourcePath = dr.IsDBNull(1) ? null : dr.GetString(1),
								SourceMachine = dr.IsDBNull(2) ? null : dr.GetString(2),
								FrameworkVersion = new Version(dr.GetString(3)),
								Version = new Version(dr.GetString(4)),
								PublicKeyToken = dr.IsDBNull(5) ? null : dr.GetString(5),
								Culture = dr.GetString(6),
								Content = data,
								Metadata = dr.IsDBNull(8) ? null : dr.GetString(8)
							};
						}
					}
				}
			}
			catch (Exception ex)
			{
				// log the exception and return null
				Log.WriteException(ex, "Unable to retrieve assembly data.");
			}

			// Still null when no row matched or any step above threw.
			return asm;
		}

		/// <summary>
		/// Load Assembly data for the provided PublishSet/Assembly names.
		/// </summary>
		/// <param name="publishSetId">Calc Module PublishSet ID.</param>
		/// <param name="assemblyName">Assembly name.</param>
		/// <returns>
		/// The assembly data if the publishSetId/assemblyName are found; otherwise <c>null</c>.
		/// </returns>
		public DotNetAssemblyInfo LoadAssemblyInfoByName(int publishSetId, string assemblyName)
		{
			DotNetAssemblyInfo asm = null;
			try
			{
				string sSQL = "SELECT DotNetAssemblyID" +
					" FROM dbo.CT_DotNetAssembly" +
					" WHERE PublishSetID = " + publishSetId +
					" AND AssemblyName = '" + (assemblyName ?? string.Empty).Replace("'", "''") + "'";

				Guid id = Guid.Empty;
				using (DataCommand comm = new DataCommand(sSQL))
				{
					using (DbDataReader dr = Data.GetDataReader(comm))
					{
						if (dr.Read())
						{
							// An unparsable id leaves Guid.Empty, which the check below treats the
							// same as no row.
							Guid.TryParse(dr.GetString(0), out id);
						}
					}
				}
				if (id != Guid.Empty)
					return LoadAssemblyInfo(publishSetId, id);
			}
			catch (Exception ex)
			{
				// log the exception and return null
				Log.WriteException(ex, string.Format("Assembly '{0}' not found.", assemblyName));
			}
			// Reaching here means no match or an error, so this is always null.
			return asm;
		}

		/// <summary>
		/// Gets all parameter <see cref="Guid"/>s corresponding to <i>.NET Assembly</i> <see cref="DotNetAssemblyData"/> sources.
		/// The collection is mapped in the form of [<i>.NET Assembly ConnectionId</i>, <i>.NET AssemblyId</i>].
		/// </summary>
		/// <param name="publishSetId">PublishSet ID.</param>
		/// <returns>
		/// A <see cref="Dictionary{TKey,TValue}"/> instance containing the sources.
		/// If none are found, this is a zero item collection.
		/// </returns>
		/// <exception cref="ArgumentException">
		/// Provided <paramref name="publishSetId"/> was not valid.
		/// </exception>
		public Dictionary<Guid, Guid> GetConnectionToAssemblyMap(int publishSetId)
		{
			Dictionary<Guid, Guid> dict = new Dictionary<Guid, Guid>();
			SavedConnectionSet savedConnections = SavedConnectionSet.LoadFromDatabase(DataContext.Current, publishSetId);
			foreach (SavedConnection conn in savedConnections.Connections.Where(c => SavedConnectionType.DotNetAssembly == c.ConnectionType))
			{
				// The connection string is split on ';' and its second part must be a GUID; fewer
				// parts or a bad value throws.
				Guid asmId = new Guid(conn.ConnectionString.Split(cParamSep)[1]);
				// Add throws if two connections share one ConnectionId.
				dict.Add(conn.ConnectionId, asmId);
			}

			return dict;
		}

		/// <summary>
		/// Extract the assembly <see cref="Guid"/> ID from the custom <see cref="SavedConnection.ConnectionString"/>
		/// and load the corresponding assembly <see cref="byte"/> array.
		/// </summary>
		/// <param name="query">The MPC query instance.  Can be a light or full instance.</param>
		/// <param name="assemblyConnectionString">Properties parameter of the calc engine script.</param>
		/// <param name="assemblyId">Assembly <see cref="Guid"/>.</param>
		/// <returns>A byte array containing the .NET assembly file bytes.</returns>
		/// <exception cref="ArgumentException">The assembly bytes could not be loaded.</exception>
		public byte[] GetMpcAssemblyBytes(MpcQuery query, string assemblyConnectionString, out Guid assemblyId)
		{
			byte[] bytes;
			string[] parms = assemblyConnectionString.Split(cParamSep);
			string id = parms[1];
			// Throws if the connection string has fewer than two parts or its second part is not a
			// GUID.
			assemblyId = new Guid(id);
			string sSQL = "SELECT Content" +
				" FROM CT_DotNetAssembly" +
				" WHERE PublishSetID = " + 0 +
				" AND DotNetAssemblyID = '" + assemblyId.ToString("D") + "'";
			using (OleDbCommand comm = new OleDbCommand(sSQL))
			{
				bytes = query.GetScalar<byte[]>(comm);
			}

			// Both a null result and a zero-length blob count as a missing assembly.
			if (null == bytes || 0 == bytes.Length)
				throw new ArgumentException("Assembly binary data could not be read for assembly '" + id + "'.");

			return bytes;
		}
	}
}
