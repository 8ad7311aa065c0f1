using System;
using System.Text;
using Renlerio.Common.DataAccess;
using Renlerio.Common.Configuration;
using Renlerio.Common.Utility;
using System.Linq;
using FarPoint.CalcEngine;

namespace Renlerio.MPC.Common.CustomFunctions
{
	/// <summary>
	/// Its constructor is internal, so the loader, which only finds public types and public
	/// constructors, never builds this class.
	/// </summary>
	internal class DBLookup : CustomFunctionBase
	{
		internal DBLookup(ICustomFunctionCache cache) : base(cache)
		{}

		/// <summary>
		/// Sets the publish set ID of the current user
		/// </summary>
		internal int PublishSetId { get; set; }

		//  DBLookup( sql, [val1, val2, ... val9] )
		public override int MinArgs => 2;	// sql and at least one parameter

		// UP TO 9 ARGUMENTS
		public override int MaxArgs => 11;	// sql, db name, and up to 9 parameters (11 since pub set gets inserted)

		public override string Name => "DBLookup";

		public override object Evaluate(object[] args)
		{
			// Every argument after the SQL text is turned into a string or kept null, and each
			// becomes a numbered parameter @0, @1 and so on.
			string[] paramArgs = args.Skip(1)
				.Select(a => a == null ? null : a.ToString())
				.ToArray();

			return EvaluateImpl((String)args[0], paramArgs);
		}

		protected object EvaluateImpl(String sql, string[] paramArgs)
		{
			if(String.IsNullOrEmpty(sql))
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("Invalid SQL for DB Lookup.");
				for(int i = 0; i < paramArgs.Length; i++)
				{
					// Arg numbering starts at 1 here, while the SQL parameter names start at @0.
					sb.AppendFormat("Arg {0:00}: {1}\r\n", i + 1, paramArgs[i]);
				}
				Log.WriteError(sb.ToString());
				return CalcError.NotAvailable;
			}

			DataCommand c = null;
			var t = CustomFunctionHelper.GetTimer(this);

			try
			{
				// PERFORM SUBSTITUTIONS HERE
				sql = sql.Replace("{PUBSETID}", PublishSetId.ToString("0000"));

				object ret;
				// The key joins the substituted SQL and the arguments with "|"; a null argument
				// and an empty string give the same key, so one can be served the other's cached
				// result.
				string cacheKey = sql + "|" + String.Join("|", paramArgs);
				if(TryGetFromCache(this, cacheKey, out ret))return ret;

				c = new DataCommand(sql);
				for(int i = 0; i < paramArgs.Length; i++)
				{
					c.AddParameter("@" + i.ToString(), paramArgs[i] ?? (object)DBNull.Value);
				}

				// The #N/A default from GetValue is also cached, so a query that returns nothing
				// is not run again for the same key.
				ret = Data.GetValue<object>(c, CalcError.NotAvailable);

				SaveToCache(this, cacheKey, ret);

				return ret;
			}
			catch(Exception ex)
			{
				CustomFunctionHelper.TryLogError(this, ex);
				return CalcError.NotAvailable;
			}
			finally
			{
				if(null != c) c.Dispose();
				// The timer is always disposed, on cache hits and on errors as well.
				t.Dispose();
			}
		}
	}
}
