using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.Text.RegularExpressions;
using Renlerio.Common.DataAccess;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.Core.Utility.Collections;

namespace Renlerio.MPC.Common.Compiler
{
	public sealed partial class SeriesCompiler
	{
		/// <summary>
		/// Runs the compiler's SQL against the database it compiles from: the published product
		/// database (SQL Server, through ExDb) or a design database (OLE DB, through DcDb, which may
		/// be an Access file). "{SCHEMA}" in the SQL becomes "dbo." on SQL Server and nothing on
		/// Access. A parameter given a null value takes, for @publishSetID and @seriesID, the
		/// publish set and series being compiled, and DBNull otherwise; a null parameter is left out.
		/// </summary>
		private sealed partial class CompilerDbHelper
		{
			private static readonly Regex _regParamName = new Regex(@"@\w+", RegexOptions.Compiled | RegexOptions.CultureInvariant);
			private readonly SeriesIdentifier _seriesId;

			public CompilerDbHelper(SeriesIdentifier seriesId, DataConnectionInfo exDb)
			{
				_seriesId = seriesId;
				ExDb = exDb;
				PublishSetId = ((PublishSetIdentifier)seriesId).PublishSetId;
			}

			public CompilerDbHelper(SeriesIdentifier seriesId, MpcQuery dcDb)
			{
				_seriesId = seriesId;
				DcDb = dcDb;
				PublishSetId = ((PublishSetIdentifier)seriesId).GetEarlyPublishSetId();
			}

			public DataConnectionInfo ExDb { get; }

			public MpcQuery DcDb { get; }

			public int PublishSetId { get; }

			public bool IsDesignCenterDb => DcDb != null;

			public bool IsAccessDb => DcDb != null && DcDb.IsAccessDb;

			/// <summary>
			/// The literal of a false bit column in SQL text.
			/// </summary>
			public string FalseLiteral => IsAccessDb ? "False" : "0";

			public Tuple<string, object> Param(string name, object value)
			{
				if (value == null)
				{
					if (name.Equals("@publishSetID", StringComparison.OrdinalIgnoreCase)) value = PublishSetId;
					else if (name.Equals("@seriesID", StringComparison.OrdinalIgnoreCase)) value = _seriesId.SeriesId;
				}
				return Tuple.Create(name, value ?? DBNull.Value);
			}

			public int Execute(string sql, params Tuple<string, object>[] parameters)
			{
				if (IsDesignCenterDb)
				{
					using (var cm = createOleDbCommand(sql, parameters))
						return DcDb.Execute(cm);
				}
				using (var cm = createCommand(sql, parameters))
					return Data.Execute(cm);
			}

			public void GetData(string sql, VoidDataReaderCallback callback, params Tuple<string, object>[] parameters)
			{
				if (IsDesignCenterDb)
				{
					using (var cm = createOleDbCommand(sql, parameters))
						DcDb.GetData(cm, callback);
					return;
				}
				using (var cm = createCommand(sql, parameters))
				using (var dr = Data.GetDataReader(cm))
					callback(dr);
			}

			public void GetData<T>(string sql, VoidDataReaderCallback<T> callback, T state, params Tuple<string, object>[] parameters)
			{
				GetData(sql, dr => callback(dr, state), parameters);
			}

			/// <summary>
			/// The first column of the first row converted to T, or defaultValue when there is no
			/// row or the value is NULL.
			/// </summary>
			public T GetValue<T>(string sql, T defaultValue, params Tuple<string, object>[] parameters)
			{
				object value = null;
				GetData(sql, dr => { if (dr.Read()) value = dr.GetValue(0); }, parameters);
				if (value == null || value is DBNull) return defaultValue;
				return value is T typed ? typed : (T)Convert.ChangeType(value, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T));
			}

			/// <summary>
			/// The columns of the first row by name; empty when there is no row.
			/// </summary>
			public CaseInsensitiveDictionary<object> GetValues(string sql, params Tuple<string, object>[] parameters)
			{
				var values = new CaseInsensitiveDictionary<object>();
				GetData(sql, dr =>
				{
					if (!dr.Read()) return;
					for (int i = 0; i < dr.FieldCount; i++)
						values[dr.GetName(i)] = dr.IsDBNull(i) ? null : dr.GetValue(i);
				}, parameters);
				return values;
			}

			private DataCommand createCommand(string sql, Tuple<string, object>[] parameters)
			{
				var cm = new DataCommand(sql.Replace("{SCHEMA}", "dbo.")) { Credentials = ExDb.DatabaseCredentials, CommandTimeout = ExDb.CommandTimeout };
				foreach (var p in parameters.Where(p => p != null))
					cm.AddParameter(p.Item1, p.Item2);
				return cm;
			}

			/// <summary>
			/// OLE DB binds parameters by position: each @name in the SQL becomes "?" and gets its
			/// value in the order the names appear, repeated names included.
			/// </summary>
			private OleDbCommand createOleDbCommand(string sql, Tuple<string, object>[] parameters)
			{
				var byName = parameters.Where(p => p != null).ToDictionary(p => p.Item1, p => p.Item2, StringComparer.OrdinalIgnoreCase);
				var ordered = new List<object>();
				sql = _regParamName.Replace(sql.Replace("{SCHEMA}", IsAccessDb ? string.Empty : "dbo."), m =>
				{
					if (!byName.TryGetValue(m.Value, out var value)) throw new ArgumentException($"No value for the parameter {m.Value}.", nameof(parameters));
					ordered.Add(value);
					return "?";
				});
				var cm = DcDb.CreateCommand(sql);
				for (int i = 0; i < ordered.Count; i++)
					cm.Parameters.AddWithValue("p" + i, ordered[i]);
				return cm;
			}
		}
	}
}
