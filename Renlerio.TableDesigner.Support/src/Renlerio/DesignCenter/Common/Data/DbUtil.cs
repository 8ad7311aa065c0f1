using System;
using System.Data;
using System.Data.OleDb;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Common.Utility;
using Renlerio.Core.Utility;

namespace Renlerio.DesignCenter.Common.Data
{
	/// <summary>
	/// Database utility functions.
	/// </summary>
	public static class DbUtil
	{
		/// <summary>
		/// Gets a nullable Guid value from the data reader.
		/// </summary>
		public static Guid? GetNullableGuid(this OleDbDataReader dr, int columnIndex)
		{
			Guid? result=null;
			// IsDBNull is checked first because the typed getters throw on DBNull.
			if(!dr.IsDBNull(columnIndex)) 
				result = dr.GetGuid(columnIndex);
			
			return result;
		}

		/// <summary>
		/// Gets a nullable DateTime value from the data reader.
		/// </summary>
		public static DateTime? GetNullableDateTime(this OleDbDataReader dr, int columnIndex)
		{
			DateTime? result=null;
			if(!dr.IsDBNull(columnIndex)) 
				result = dr.GetDateTime(columnIndex);
			
			return result;
		}

		/// <summary>
		/// Gets the nullable string.
		/// </summary>
		/// <param name="dr">The dr.</param>
		/// <param name="columnIndex">Index of the column.</param>
		public static string GetNullableString(this OleDbDataReader dr, int columnIndex)
		{
			// DBNull becomes null; any non-null column must hold a string.
			return !dr.IsDBNull(columnIndex) ? dr.GetString(columnIndex) : null;
		}


		/// <summary>
		/// Accepts a boxed int or DBNull. A C# null also reaches the cast and yields null. Any
		/// other boxed type, such as a long, throws InvalidCastException.
		/// </summary>
		public static int? GetNullableInt(this object dbIntData)
		{
			int? result = null;

			if (dbIntData != DBNull.Value)
				result = (int?) dbIntData;

			return result;
		}

		/// <summary>
		/// DBNull and null give null; a non-string value throws InvalidCastException.
		/// </summary>
		public static string GetNullableString(this object dbStringData)
		{
			string result = null;

			if (dbStringData != DBNull.Value)
				result = (string) dbStringData;

			return result;
		}

		/// <summary>
		/// DBNull and null give null; any other value must be a boxed DateTime or the cast throws.
		/// </summary>
		public static DateTime? GetNullableDateTime(this object dbStringData)
		{
			DateTime? result = null;

			if(dbStringData != DBNull.Value)
				result = (DateTime?)dbStringData;

			return result;
		}

		/// <summary>
		/// Parameterizes the date time.
		/// </summary>
		/// <param name="date">The date.</param>
		/// <param name="stripTime">if set to <c>true</c> [strip time].</param>
		public static object ParameterizeDateTime(DateTime? date, bool stripTime=false)
		{
			// No value maps to DBNull, so the parameter is sent as SQL NULL.
			if (!date.HasValue)
				return DBNull.Value;

			DateTime value = date.Value;
			
			// Milliseconds are always dropped: 14:05:30.750 becomes 14:05:30, or midnight when
			// stripTime is set. The stripped result has Kind Unspecified, while the other branch
			// keeps the input Kind.
			return stripTime 
				? new DateTime(value.Year, value.Month, value.Day)
				: new DateTime(value.Year, value.Month, value.Day, value.Hour, value.Minute, value.Second, value.Kind);
		}

		/// <summary>
		/// Checks the db null.
		/// </summary>
		/// <param name="parameter">The parameter.</param>
		public static object CheckDbNull(this object parameter)
		{
			if (parameter == null)
				return DBNull.Value;
			return parameter;
		}

		/// <summary>
		/// Checks the empty string.
		/// </summary>
		/// <param name="parameter">The parameter.</param>
		public static object CheckEmptyString(string parameter)
		{
			// Null and "" both become DBNull, but whitespace-only text is passed through
			// unchanged.
			if (string.IsNullOrEmpty(parameter))
				return DBNull.Value;
			return parameter;
		}

		/// <summary>
		/// Checks the empty connection id.
		/// </summary>
		/// <param name="connectionId">The connection id.</param>
		public static object CheckEmptyConnectionId(string connectionId)
		{
			// Blank or whitespace ids, and the text of SavedConnection.Empty's id, all map to
			// DBNull. The comparison goes through AreEqual.
			if (string.IsNullOrWhiteSpace(connectionId) || SavedConnection.Empty.ConnectionId.ToString().AreEqual(connectionId))
				return DBNull.Value;

			return connectionId;
		}
	}
}
