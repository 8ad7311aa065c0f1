/*
 * Looks up one cell of a list row by key, from either a runtime list held in a cache or a
 * published list with optional dependencies. Arguments are read by position: list name, key value,
 * dependency value and source column, followed for runtime lists by a cache key and a category id.
 * Every miss on either path ends in an empty string, never null.
 */
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Diagnostics;
using Renlerio.MPC.Common.CalcEngine;
using Renlerio.MPC.Common.Picker;
using Renlerio.MPC.Common.StateManagement;
using System;

namespace Renlerio.MPC.Common.CustomFunctions
{
	/// <summary>
	/// Return a value from a DB based list based in list name, key value, column number, and optional depcollection index.
	/// </summary>
	public class ListValue : CustomFunctionBase
	{
		public override int MinArgs => 5;
		public override int MaxArgs => 7;
		public override string Name => "LISTVALUE";

		/// <summary>
		/// Builds the multi-line detail that subclasses pass to the conversion helpers, so that a
		/// failed conversion logs the list name, key and column.
		/// </summary>
		protected string AdditionalDiagErrorMessage(object[] args)
		{
			var d = new DelimitedString(Environment.NewLine);
			d.Append("List name: " + args[0]?.ToString());
			d.Append("Key value: " + getValue(args));
			d.Append("Source column: " + args[3]?.ToString());
			return d.ToString();
		}

		private string getValue(object[] args) => (args[1] ?? string.Empty).ToString();

		private string getRtlKey(object[] args, out bool isRuntimeListSource)
		{
			string rtlKey = args.Length > 5 && args[5] != null ? args[5].ToString() : null;
			// A runtime source is chosen when a sixth argument is non-null or when a seventh
			// exists. With seven arguments and a null sixth, rtlKey stays null and the result is
			// empty.
			isRuntimeListSource = rtlKey != null || args.Length > 6;
			return rtlKey;
		}

		public override object Evaluate(object[] args)
		{
			Spew.WriteLine(() => $"cc> ListValue.Evaluate - called");
			string result = null;
			bool isRuntimeListSource;
			string rtlKey = getRtlKey(args, out isRuntimeListSource);
			Spew.WriteLine(() => $"cc  {nameof(ListValue)}.{nameof(Evaluate)} - isRuntimeListSource={isRuntimeListSource}, rtlKey={Diag.StringInfo(rtlKey)}");
			if (isRuntimeListSource)
			{
				if (rtlKey != null)
				{
					string catId = args.Length > 6 ? args[6]?.ToString() : null;
					Spew.WriteLine(() => $"cc  ListValue.Evaluate - catId={catId}");
					RuntimeListCacheItemBase rlci;
					if (catId != null)
					{
						var cat = Fps.Engine.CategoryOptionInfo.GetCategoryById(catId);
						Spew.WriteLine(() => $"cc  ListValue.Evaluate - cat={Diag.ObjectInfo(cat)}");
						// A category id takes precedence: the cached item comes from that
						// category's runtime options, and an unknown category leaves it null.
						rlci = cat?.RuntimeOptions.CacheItem;
					}
					else
					{
						rlci = Fps.GetCachedDynamicQueryResult<RuntimeListCacheItem>(rtlKey);
					}
					Spew.WriteLine(() => $"cc  ListValue.Evaluate - rlci={Diag.ObjectInfo(rlci)}");
					if (rlci != null)
					{
						// A numeric column is an index converted with Convert.ToInt32, which
						// rounds halves to even. Any other column value is cast to string and used
						// as a column name.
						result = args[3] is double
							? rlci.GetListColumnValue(getValue(args), Convert.ToInt32(args[3]))
							: rlci.GetListColumnValue(getValue(args), (string)args[3]);
						if (result == null)
							result = string.Empty;
					}
				}
			}
			else
			{
				string listName = args[0].ToString();
				string depValue = args[2].ToString();

				//these lines temporarily just for logging
				string listName_ = listName;
				Spew.WriteLine(() => $"cc  ListValue.Evaluate - listName={Diag.StringInfo(listName_)}");
				Spew.WriteLine(() => $"cc  ListValue.Evaluate - depValue={Diag.StringInfo(depValue)}");

				int depSep = listName.LastIndexOf(':');
				Spew.WriteLine(() => $"cc  {nameof(ListValue)}.{nameof(Evaluate)} - depSep={depSep}");
				Spew.WriteLine(() => $"cc  ListValue.Evaluate - listName={listName}");

				// Text after the last colon is dropped, so 'Colors:Red' looks up 'Colors'. A colon
				// at position 0 is kept.
				if (depSep > 0)
					listName = listName.Substring(0, depSep);
				Spew.WriteLine(() => $"cc  ListValue.Evaluate - listName={listName}");

				var list = CompatEngineCache.GetListByName(Fps.Engine.PublishSetId, listName);
				Spew.WriteLine(() => $"cc  ListValue.Evaluate - list={Diag.DiagInfo(list, "")}");
				if (list != null)
				{
					ListInfo.ListContent content;
					if (list.HasDependencies)
					{
						if (!list.TryGetDependency(depValue, out content))
							content = null;
					}
					else
					{
						content = list.HasContent ? list.Content : null;
					}
					Spew.WriteLine(() => $"cc  ListValue.Evaluate - content={Diag.ObjectInfo(content, o => $"Count={o.Count}")}");
					if (content != null)
					{
						int rowIndex = content.GetRowIndex(getValue(args));
						Spew.WriteLine(() => $"cc  {nameof(ListValue)}.{nameof(Evaluate)} - rowIndex={rowIndex}");
						// A negative row index means the key was not found.
						if (rowIndex >= 0)
						{
							result = content[rowIndex, Convert.ToInt32(args[3])];
						}
					}
				}
			}
			Spew.WriteLine(() => "cc< ListValue.Evaluate - returning: " + Diag.StringInfo(result ?? string.Empty));
			return result ?? string.Empty;
		}
	}
}
