/*
 * Finds where a runtime category's Description, LongDescription and SubCatID values sit among a
 * runtime list's columns, and reads them for an option. Each constructor resolves the three
 * indexes once, from a cached list, column definitions or plain column names; only the first keeps
 * a real source, the others read through RuntimeListCacheItem.Missing. A column mapping whose
 * target is a property token with the wanted name takes priority over a column of that name.
 */
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.Utility;
using System.Collections.Generic;
using System.Linq;
using Renlerio.MPC.Common.Picker;

using static Renlerio.Core.Utility.IEnumerableExt;
using static Renlerio.Core.Utility.StringExt;
using static Renlerio.MPC.Common.RuntimeCategoryAutoMapProps;
using static Renlerio.MPC.Common.StateManagement.RuntimeListCacheItem;

namespace Renlerio.MPC.Common
{
	public sealed class RuntimeCategoryAutoMapProps
	{
		public const string SalesCode = nameof(SalesCode);
		public const string Description = nameof(Description);
		public const string LongDescription = nameof(LongDescription);
		public const string SubCategoryId = "SubCatID";
		private readonly RuntimeListCacheItemBase _src;

		public RuntimeCategoryAutoMapProps(RuntimeListCacheItemBase src, IReadOnlyList<ListColumnMapping> mappings)
		{
			_src = src;
			IndexDescription = findIndex(RuntimeCategoryAutoMapProps.Description);
			IndexLongDescription = findIndex(RuntimeCategoryAutoMapProps.LongDescription);
			IndexSubCatID = findIndex(RuntimeCategoryAutoMapProps.SubCategoryId);

			// A mapping Id that parses as an integer is used directly as the index, so "3" gives
			// 3; any other Id names the column to look up, and with no mapping the target name
			// itself, such as Description, is looked up.
			int findIndex(string name)
			{
				var cn = getSourceColumnByTargetName(mappings, name);
				return int.TryParse(cn, out int n) ? n : src.GetColumnIndex(cn ?? name);
			}
		}

		public RuntimeCategoryAutoMapProps(RuntimeListColumnDefn[] columns, IReadOnlyList<ListColumnMapping> mappings)
		{
			_src = Missing;
			IndexDescription = findIndex(RuntimeCategoryAutoMapProps.Description);
			IndexLongDescription = findIndex(RuntimeCategoryAutoMapProps.LongDescription);
			IndexSubCatID = findIndex(RuntimeCategoryAutoMapProps.SubCategoryId);

			int findIndex(string name)
			{
				var cn = getSourceColumnByTargetName(mappings, name);
				// Same resolution against column definitions, matched on each one's ActualName.
				return int.TryParse(cn, out int n) ? n : columns.FirstIndexOf(c => c.ActualName.AreEqual(cn ?? name));
			}
		}

		public RuntimeCategoryAutoMapProps(string[] columns, IReadOnlyList<ListColumnMapping> mappings)
		{
			_src = Missing;
			IndexDescription = findIndex(RuntimeCategoryAutoMapProps.Description);
			IndexLongDescription = findIndex(RuntimeCategoryAutoMapProps.LongDescription);
			IndexSubCatID = findIndex(RuntimeCategoryAutoMapProps.SubCategoryId);

			int findIndex(string name)
			{
				var cn = getSourceColumnByTargetName(mappings, name);
				return int.TryParse(cn, out int n) ? n : columns.FirstIndexOf(c => c.AreEqual(cn ?? name));
			}
		}

		/// <summary>
		/// The best match, as importing runtime options takes it: the category's runtime list when
		/// the engine has it cached, else the columns the category's option set holds. Null for a
		/// category that is not a runtime category.
		/// </summary>
		public static RuntimeCategoryAutoMapProps GetRuntimeCategoryAutoMapProps(IUserCategoryOptionInfo info, UserCategory cat)
		{
			if (!cat.IsRuntimeCategory)
				return null;

			// When neither the engine nor the option set has a cached list, an empty column array
			// is used, so only integer mapping Ids can give an index.
			RuntimeListCacheItemBase src = info.CompatEngine.Fps.GetCachedDynamicQueryResult<RuntimeListCacheItem>(cat.RuntimeOptions.CacheKey, cat);
			return (src != null && RuntimeListCacheItem.Missing != src)
				? new RuntimeCategoryAutoMapProps(src, cat.RuntimeMappings)
				: new RuntimeCategoryAutoMapProps(cat.RuntimeOptions.CacheItem?.CopyColumns() ?? new RuntimeListColumnDefn[0], cat.RuntimeMappings);
		}

		public int IndexDescription { get; }

		public int IndexLongDescription { get; }

		public int IndexSubCatID { get; }

		public string GetDescription(string optionId)
		{
			return _src.GetListColumnValue(optionId, IndexDescription);
		}

		public string GetLongDescription(string optionId)
		{
			return _src.GetListColumnValue(optionId, IndexLongDescription);
		}

		public string GetSubCatID(string optionId)
		{
			return _src.GetListColumnValue(optionId, IndexSubCatID);
		}

		/// <summary>
		/// Returns the Id of the first mapping whose Target is a PropertyFormulaToken naming this
		/// property; null when mappings is null or none match.
		/// </summary>
		private string getSourceColumnByTargetName(IReadOnlyList<ListColumnMapping> mappings, string name)
		{
			return mappings?.FirstOrDefault(delegate(ListColumnMapping x)
			{
				PropertyFormulaToken token = x.Target as PropertyFormulaToken;
				return token != null && name.AreEqual(token.PropertyToken);
			})?.Id;
		}
	}
}
