using System;
using System.Collections.Generic;
using Renlerio.Common.DataAccess;
using Renlerio.Core.Mpc.DataAccess;

namespace Renlerio.MPC.Common.Compiler
{
	/// <summary>
	/// Tells the filter formula translator which properties of a publish set are Boolean
	/// (CT_Property.TypeData = 'Boolean'), read once, on first use, from the published product
	/// database or from a design database.
	/// </summary>
	internal sealed class TranslationPropLookup
	{
		private const string Sql = "SELECT PropID FROM CT_Property WHERE PublishSetID = @publishSetID AND TypeData = 'Boolean'";
		private readonly Lazy<HashSet<string>> _booleanProps;

		public TranslationPropLookup(int publishSetId, DataConnectionInfo db)
		{
			_booleanProps = new Lazy<HashSet<string>>(() =>
				new HashSet<string>(Data.GetDataRows(Sql, new ParameterList { { "@publishSetID", publishSetId } }, db, dr => dr.GetString(0)), StringComparer.OrdinalIgnoreCase));
		}

		public TranslationPropLookup(int publishSetId, MpcQuery db)
		{
			_booleanProps = new Lazy<HashSet<string>>(() =>
			{
				using (var cm = db.CreateCommand(Sql.Replace("@publishSetID", "?")))
				{
					cm.Parameters.AddWithValue("publishSetID", publishSetId);
					var props = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
					db.GetData(cm, dr => { while (dr.Read()) props.Add(dr.GetString(0)); });
					return props;
				}
			});
		}

		/// <summary>
		/// Whether the property is Boolean; property types are the same in every category, so the
		/// category is not looked at.
		/// </summary>
		public bool IsBoolean(string catId, string propId) => propId != null && _booleanProps.Value.Contains(propId);
	}
}
