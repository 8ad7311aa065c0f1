/*
 * Adds OleDb parameters the usual way and sets their Scale to DateTimeScale when the parameter
 * holds a date-time. ExpAddWithValue judges this by the value's runtime type; the ExpAdd overloads
 * judge it by the declared OleDbType.DBTimeStamp.
 */
using System.Data.OleDb;

namespace Renlerio.Core.Mpc.DataAccess.OleDb
{
	public static class OleDbParameterCollectionExt
	{
		#region Extension methods
		public const byte DateTimeScale = 7;

		public static OleDbParameter ExpAddWithValue(this OleDbParameterCollection parameters, string parameterName, object value)
		{
			OleDbParameter p = parameters.AddWithValue(parameterName, value);

			// Only a boxed DateTime sets the scale; a null or DBNull value leaves Scale at its
			// default even if a date is assigned to p later.
			if (value is System.DateTime)
			{
				p.Scale = DateTimeScale;
			}

			return p;
		}

		public static OleDbParameter ExpAdd(this OleDbParameterCollection parameters, string parameterName, OleDbType oleDbType)
		{
			OleDbParameter p = parameters.Add(parameterName, oleDbType);

			// Other date types such as OleDbType.Date or OleDbType.DBDate keep the default scale.
			if (oleDbType == OleDbType.DBTimeStamp)
			{
				p.Scale = DateTimeScale;
			}

			return p;
		}

		public static OleDbParameter ExpAdd(this OleDbParameterCollection parameters, string parameterName, OleDbType oleDbType, int size)
		{
			OleDbParameter p = parameters.Add(parameterName, oleDbType, size);

			if (oleDbType == OleDbType.DBTimeStamp)
			{
				p.Scale = DateTimeScale;
			}

			return p;
		}

		public static OleDbParameter ExpAdd(this OleDbParameterCollection parameters, string parameterName, OleDbType oleDbType, int size, string sourceColumn)
		{
			OleDbParameter p = parameters.Add(parameterName, oleDbType, size, sourceColumn);

			if (oleDbType == OleDbType.DBTimeStamp)
			{
				p.Scale = DateTimeScale;
			}

			return p;
		}
		#endregion
	}
}
