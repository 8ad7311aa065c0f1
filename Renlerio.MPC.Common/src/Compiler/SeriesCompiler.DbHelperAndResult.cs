using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics.CodeAnalysis;
using System.Web;
using Renlerio.Common;
using Renlerio.Common.AbstractDataTypes;
using Renlerio.Common.AbstractDataTypes.Graphs;
using Renlerio.Common.DataAccess;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Collections;
using Renlerio.MPC.Common.StateManagement;
using FarPoint.Excel;
using FarPoint.Web.Spread;

namespace Renlerio.MPC.Common.Compiler
{
	/// <summary>
	/// Compiles a Series' categories
	/// </summary>
	public sealed partial class SeriesCompiler: CompilerBase
	{
		#region db helper class
		private sealed partial class CompilerDbHelper
		{
		}
		#endregion

		/// <summary>
		/// Bit flags, so one formula can carry several reference kinds at once; Pure is zero and
		/// means none of the flags are set.
		/// </summary>
		[Flags]
		private enum FormulaRefType
		{
			/// <summary>
			///		the default...
			/// </summary>
			Pure = 0,
			/// <summary>
			/// Explicit. indicates the formula contains a reference that does not use either the [[xxx]] or [[.xxx]] form.
			/// </summary>
			HasExplicitPropRef = 0x0001,
			/// <summary>
			/// Relative. indicates the formula contains a reference that uses the .xxx form.
			/// </summary>
			HasRelativePropRef = 0x0002,
			/// <summary>
			/// same category. indicates the formula contains a reference that uses the CAT.xxx form (special case of [[.xxx]]).
			/// </summary>
			HasOwnCategoryPropRef = 0x0004,
		}
	}

	/// <summary>
	/// Adds precompilations to the CompileResult.
	/// </summary>
	public sealed class SeriesCompileResult: CompileResult
	{
		/// <summary>
		/// Create a new instance of SeriesCompileResult
		/// </summary>
		public SeriesCompileResult() : base() { }
		/// <summary>
		/// PrecompiledDataPerCat
		/// </summary>
		public AutoDic PrecompiledDataPerCat { get; } = new AutoDic();
		/// <summary>
		/// Auto-instantiates dictionary entries so there is never an exception when getting (but may return null).
		/// </summary>
		public sealed class AutoDic
		{
			/// <summary>
			/// Entries are created on first read by the indexer, so KeyValuePairs also lists
			/// categories that were only looked up and never filled.
			/// </summary>
			private readonly Dictionary<string, PrecompiledCatData> _dic = new Dictionary<string, PrecompiledCatData>();
			/// <summary>
			/// returns the data for a specified category
			/// </summary>
			public PrecompiledCatData this[string index]
			{
				// Never throws for an unknown key and never returns null: a missing key or a
				// stored null is replaced by a fresh PrecompiledCatData that stays in the
				// dictionary. A null index still throws, as Dictionary rejects null keys.
				get
				{
					PrecompiledCatData data;
					// A key holding null is treated the same as a missing key, so callers can
					// chain members without null checks.
					if(!_dic.TryGetValue(index, out data) || data == null)
					{
						data = new PrecompiledCatData();
						_dic[index] = data;
					}
					return data;
				}
			}

			/// <summary>
			/// gets the dictionary entries by keyvaluepair
			/// </summary>
			public IEnumerable<KeyValuePair<string, PrecompiledCatData>> KeyValuePairs { get { return _dic; } }
		}
	}

	/// <summary>
	/// Per-category results kept for later stages: the rule flag offset, the row positions of the
	/// category's layout and its compiled filter formulas at category and series level.
	/// </summary>
	public class PrecompiledCatData
	{
		/// <summary>
		/// Gets or sets RuleFlagOffset
		/// </summary>
		public int RuleFlagOffset;
		/// <summary>
		/// Gets or sets row offsets
		/// </summary>
		public PrecompileRows RowOffsets = new PrecompileRows();
		/// <summary>
		/// Gets or sets CompiledFilterFormula
		/// </summary>
		public string CompiledFilterFormula;
		/// <summary>
		/// Gets or sets CompiledGlobalFilterFormula
		/// </summary>
		public string CompiledGlobalFilterFormula;
		/// <summary>
		/// Gets or sets SeriesCompiledFilterFormula
		/// </summary>
		public string SeriesCompiledFilterFormula;
		/// <summary>
		/// Gets or sets SeriesCompiledGlobalFilterFormula
		/// </summary>
		public string SeriesCompiledGlobalFilterFormula;
	}

	/// <summary>
	/// Row positions for one category's block in the rule and pricing layout. All fields start at
	/// zero until the compiler assigns them, so zero does not prove a row was set.
	/// </summary>
	public class PrecompileRows
	{
		/// <summary>
		/// Gets or sets Top Row
		/// </summary>
		public int TopRow;
		/// <summary>
		/// Gets or sets Bottom Multiplier Row
		/// </summary>
		public int BotMultRow;
		/// <summary>
		/// Gets or sets Bottom Row
		/// </summary>
		public int BotRow;
		/// <summary>
		/// Gets or sets Option Row
		/// </summary>
		public int OptionRow;
		/// <summary>
		/// Gets or sets Desc Row
		/// </summary>
		public int DescRow;
		/// <summary>
		/// Gets or sets Rule Flag Row
		/// </summary>
		public int RuleFlagRow;
		/// <summary>
		/// Gets or sets Price Row
		/// </summary>
		public int PriceRow;
		/// <summary>
		/// Gets or sets Saved Price Row
		/// </summary>
		public int SavedPriceRow;
		/// <summary>
		/// Gets or sets Qty Row
		/// </summary>
		public int QtyRow;
		/// <summary>
		/// Gets or sets Cat ID Row
		/// </summary>
		public int CatIdRow;
		/// <summary>
		/// Gets or sets SubCat ID Row
		/// </summary>
		public int SubCatIdRow;
		/// <summary>
		/// Gets or sets Super Cat ID Row
		/// </summary>
		public int SuperCatIdRow;
		/// <summary>
		/// Gets or sets Cat Description Row
		/// </summary>
		public int CatDescRow;
		/// <summary>
		/// Gets or sets Cat Sequence Number Row
		/// </summary>
		public int CatSeqNoRow;
		/// <summary>
		/// Gets or sets SubCat Description Row
		/// </summary>
		public int SubCatDescRow;
		/// <summary>
		/// Gets or sets Super Cat Description Row
		/// </summary>
		public int SuperCatDescRow;
		/// <summary>
		/// Gets or sets Record ID Row
		/// </summary>
		public int RecordIdRow;
		/// <summary>
		/// Gets or sets Fixed Row
		/// </summary>
		public int FixedRow;
		/// <summary>
		/// Gets or sets First Property Row
		/// </summary>
		public int FirstPropRow;
		/// <summary>
		/// Gets or sets Cat State Formula Row
		/// </summary>
		public int CatStateFormulaRow;
		/// <summary>
		/// Gets or sets Cat Runtime Formula Row
		/// </summary>
		public int CatRuntimeFormulaRow;
		/// <summary>
		/// Gets or sets Host Option ID Row
		/// </summary>
		public int HostOptionIdRow;
		/// <summary>
		/// Gets or sets Cat Has Errors Row
		/// </summary>
		public int CatHasErrorsRow;
		/// <summary>
		/// Gets or sets First Static Row
		/// </summary>
		public int FirstStaticRow;
		/// <summary>
		/// Gets or sets Option State Row
		/// </summary>
		public int OptionStateRow;
		/// <summary>
		/// Gets or sets Child Config Trigger Row
		/// </summary>
		public int ChildConfigTriggerRow;
		/// <summary>
		/// Gets or sets Child Control State Row
		/// </summary>
		public int ChildControlStateRow;
	}
}
