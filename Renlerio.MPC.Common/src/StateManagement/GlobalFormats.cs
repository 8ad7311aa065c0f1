/*
 * Loads process-wide format data once per cached instance. The constructor reads each distinct
 * non-null FormatCulture from CT_Property into a culture set, then loads a case-insensitive map
 * from reduced format JSON to a format index.
 */
using Renlerio.Common.DataAccess;
using Renlerio.MPC.Common.Compiler;
using Renlerio.Core.Utility.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace Renlerio.MPC.Common.StateManagement
{
	internal class GlobalFormats : MasterGlobalSyncObjBase
	{
		private readonly CaseInsensitiveDictionary<int> _formats;
		private readonly HashSet<CultureInfo> _cultures = new HashSet<CultureInfo>();

		public GlobalFormats()
		{
			loadCultures();
			_formats = FormatCompiler.GetFormats(FormatCompiler.GetFormatFile());
		}

		public override string CacheDependencyFile => null;

		public IEnumerable<CultureInfo> Cultures()
			=> _cultures;

		/// <summary>
		/// Returns -1 for a null property, or when the property's reduced JSON has no matching
		/// entry.
		/// </summary>
		public int GetFormatIndex(PropertyFormatBase prop)
			=> prop != null && _formats.TryGetValue(prop.GetReducedJson(), out int index) ? index : -1;

		private void loadCultures()
		{
			using (var cmd = new DataCommand("SELECT DISTINCT FormatCulture FROM CT_Property WHERE FormatCulture IS NOT NULL"))
			using (var dr = Data.GetDataReader(cmd))
				while (dr.Read())
					_cultures.Add(new CultureInfo(dr.GetString(0)));
		}
	}
}
