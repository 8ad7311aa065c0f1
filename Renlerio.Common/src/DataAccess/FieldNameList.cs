using System;
using System.Text;
using System.Text.RegularExpressions;
using Renlerio.RegexLib.Common;

namespace Renlerio.Common.DataAccess
{
	/// <summary>
	/// A generic list of strings that can be used to generate SQL "WHERE" or "FROM" clauses.
	/// </summary>
	public sealed class FieldNameList : ListBase
	{
        /// <summary>
        /// The pattern's captures are the dotted parts of an identifier; each part is bracketed and
        /// rejoined with dots.
        /// </summary>
        private readonly RegSqlIdentifier reg = new RegSqlIdentifier();

		/// <summary>
		/// Adds a named field to the collection, sanitizing that fieldname for SQL code injection before building the clause.
		/// </summary>
		/// <param name="item">The unsanitized name of the field to include in the clause.</param>
		/// <returns>True if the added item was successfully sanitized, otherwise false.</returns>
		public bool Add(string item)
		{
			string result;
			// A name that fails to sanitize is dropped silently here; the caller only learns of it
			// through the return value.
			bool sanitizedOk = trySanitize(item, out result);
			if (sanitizedOk) AddImpl(result);
			return sanitizedOk;
		}

		/// <summary>
		/// UNSAFE! 
		/// 
		/// Adds (without sanitizing for SQL code injection) a named field to the collection, before building the clause.
		/// <para>This method is provided as a performance enhancement for those cases where you can guarantee the string
		/// will not contain SQL code injection.  For example, when you're just grabbing a list of field names from a
		/// table, and not letting the user supply any such strings directly.  In all other cases, it is recommended that
		/// you use 'Add' (without the "WithoutSanitizing" suffix).</para>
		/// </summary>
		/// <param name="item">The unsanitized string to add to the list of values being assembled into a clause.</param>
		public void AddWithoutSanitizing(string item)
		{
			AddImpl(item);
		}

		/// <summary>
		/// Adds multiple named fields to the collection, sanitizing the fieldnames for SQL code injection before building the clause.
		/// </summary>
		/// <param name="items">One or more unsanitized names of fields to include in the clause.</param>
		public void AddMultiple(params string[] items)
		{
			// Return values of Add are discarded, so a rejected name simply leaves the list one
			// shorter than the input.
			foreach (string item in items)
			{
				Add(item);
			}
		}

		private bool trySanitize(string value, out string result)
		{
            // Every capture of every group after group 0 becomes one bracketed part, so
            // "dbo.Table" gives "[dbo].[Table]".
            var matches = reg.Matches(value);
			bool dotSeparatorNeeded = false;
			var sb = new StringBuilder();
			if (matches.Count > 0)
			{
				foreach (Match m in matches)
				{
					for (int i = 1; i < m.Groups.Count; i++)
					{
						var g = m.Groups[i];
						foreach (Capture c in g.Captures)
						{
							if (dotSeparatorNeeded) sb.Append('.');
							// A part that already starts with a bracket is taken as already quoted
							// and appended as it stands.
							if (c.Value[0] == '[')
							{
								sb.Append(c.Value);
							}
							else
							{
								sb.Append('[');
								sb.Append(c.Value);
								sb.Append(']');
							}
							// Set after the first part so the dot goes between parts only, never
							// before the first one.
							dotSeparatorNeeded = true;
						}
					}
				}
				result = sb.ToString();
				return true;
			}
			// No match means no usable identifier; the out value is null so callers must check the
			// return.
			result = null;
			return false;
		}

		#region Public overrides (IStatement interface methods and ICloneable implementation)

		/// <summary>
		/// Returns a clone of this object.
		/// </summary>
		public override ListBase Clone()
		{
			throw new NotImplementedException("FieldNameList.Clone() is not yet implemented.");
		}

		/// <summary>
		/// Assembles the list into a comma-separated fieldname list.
		/// </summary>
		/// <returns>A comma-separated list of named fields.</returns>
		public override string Build()
		{
			// Joined in insertion order, which must match the order of the value lists built from
			// the same field data.
			return string.Join(", ", ListItems.ToArray());
		}

		#endregion Public overrides
	}
}
