/*
 * Loads, once per model, the formulas the model uses and indexes them by formula, by the options
 * and option properties that use them, and by the rules that reference them. The constructor runs
 * one query through retrieveFormulas and materialises its rows. It then builds each lookup from
 * those rows plus the rule engine from UserState.Util.GetEngineDirect. All dictionaries are filled
 * in the constructor and only read afterwards, and each getter returns null for an id that is not
 * cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renlerio.Common.DataAccess;
using Renlerio.Common.Utility;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Collections;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.MPC.Common.Rules;
using Microsoft.Data.SqlClient;

namespace Renlerio.MPC.Common.StateManagement
{
	internal sealed class DiagFormulaCache : MasterDiagSyncObjBase
	{
		private readonly CaseInsensitiveDictionary<DiagFormula>               _formulas;
		/// <summary>
		/// Only formulas with at least one option get a key here, so GetFormulaOptionIds returns
		/// null, not an empty set, for the rest.
		/// </summary>
		private readonly CaseInsensitiveDictionary<HashSet<string>>           _formulaOptions;
		/// <summary>
		/// Keyed by getFormulaPropKey; for example, formula "F1" with option "O2" is stored under
		/// "F1_O2".
		/// </summary>
		private readonly CaseInsensitiveDictionary<HashSet<string>>           _formulaOptionProps;
		/// <summary>
		/// Maps a formula id to the ids of top-level rules using it; a formula that no rule uses
		/// maps to an empty set, not a missing key.
		/// </summary>
		private readonly CaseInsensitiveDictionary<HashSet<string>>           _formulaRules;
		private readonly CaseInsensitiveDictionary<DiagFormulaUsage>          _formulaUsages;


		public  IEnumerable<DiagFormula>       Formulas           { get { return _formulas.Values; } }
		public  IEnumerable<DiagFormulaUsage>  FormulaUsages      { get { return _formulaUsages.Values; } }

		public
		DiagFormulaCache(ModelIdentifier modelIdent) : base(modelIdent)
		{
			// Cache Data
			var formulaUsages    = retrieveFormulas().ToArray();
			// The ToArray call above runs the query once, so every lookup below reuses the same
			// rows. One entry per formula Id is needed here because ToDictionary throws on a
			// duplicate key.
			var formulas         = formulaUsages.Distinct(formula => formula.Id);

			_formulas            = new CaseInsensitiveDictionary<DiagFormula>(formulas.ToDictionary(formula => formula.Id, formula => new DiagFormula(formula.Id, formula.Type, formula.Text)));

			// Cache Rule Links
			var engine           = UserState.Util.GetEngineDirect();

			// For each formula, scans every engine rule and keeps those that are not sub-rules and
			// have a RuleFormula component whose id matches by IsEqualTo.
			_formulaRules        = new CaseInsensitiveDictionary<HashSet<string>>
			(	_formulas.Keys.ToDictionary
				(	formulaId => formulaId,
					formulaId => new HashSet<string>
					(
						engine.EnumRules()
							.Where(rule => !rule.IsSubRule() && rule.EnumRuleComponents().OfType<RuleFormula>().Any(rf => rf.Id.IsEqualTo(formulaId)))
						.Select(rule => rule.Id)
						, StringComparer.InvariantCultureIgnoreCase
					)
				)
			);

			// Cache Option Links
			var formulasWithOptions  = formulaUsages.Where(f => f.OptionId != null);
			// Rows without an option are dropped first, so a formula reached only through rules
			// gets no entry; repeated option ids collapse into the set.
			var formulaOptions       = formulasWithOptions.GroupBy(f => f.Id, f => f.OptionId);
			_formulaOptions          = new CaseInsensitiveDictionary<HashSet<string>> (formulaOptions.ToDictionary(grp => grp.Key, grp => new HashSet<string>(grp, StringComparer.InvariantCultureIgnoreCase)));

			// Cache Option Prop Links
			var formulasWithOptionProps  = formulaUsages.Where(f => f.OptionId != null &&  f.PropId != null);
			var formulaOptionProps       = formulasWithOptionProps.GroupBy(f => getFormulaPropKey(f.Id, f.OptionId), f => f.PropId);
			_formulaOptionProps          = new CaseInsensitiveDictionary<HashSet<string>>(formulaOptionProps.ToDictionary(grp => grp.Key, grp => new HashSet<string>(grp, StringComparer.InvariantCultureIgnoreCase)));

			// Cache Formula Info
			var formulasWithInfo     = formulaUsages.Where(f => f.PropId != null && f.OptionId != null && f.CatId != null).Distinct(uf => uf.UsageDisplay);
			// The rows were first narrowed to those with option, property and category set and
			// then to one per UsageDisplay, which ToDictionary needs to avoid a duplicate-key
			// exception.
			var dictFormulasWithInfo = formulasWithInfo.ToDictionary(f => f.UsageDisplay, f => f);
			_formulaUsages           = new CaseInsensitiveDictionary<DiagFormulaUsage>(dictFormulasWithInfo);
		}

		public DiagFormulaUsage	  GetFormulaUsage    (string usageId)                 { return getDictValue(_formulaUsages, usageId); }
		public DiagFormula		  GetFormula         (string formulaId)               { return getDictValue(_formulas, formulaId); }
		public string       	  GetFormulaText     (string formulaId)               { return GetFormula(formulaId)?.Text; }
		public IEnumerable<string> GetFormulaOptionIds(string formulaId)              { return getDictValue(_formulaOptions, formulaId); }
		public IEnumerable<string> GetFormulaRuleIds  (string formulaId)              { return getDictValue(_formulaRules, formulaId); }
		/// <summary>
		/// Returns null both for an unknown formula and for a known formula with no properties
		/// under that option.
		/// </summary>
		public IEnumerable<string> GetPropIds         (string formulaId, string optionId)
		{
			if (GetFormula(formulaId) == null)
			{
				return null;
			}

			return getDictValue(_formulaOptionProps, getFormulaPropKey(formulaId, optionId));
		}

		private T getDictValue<T>(CaseInsensitiveDictionary<T> dict, string key)
		{
			return dict.TryGetValue(key, out var val) ? val : default(T);
		}

		private string getFormulaPropKey(string formulaId, string optionId)
		{
			return formulaId + "_" + optionId;
		}

		/// <summary>
		/// Doubles each single quote so the value can sit inside a quoted SQL literal; null stays
		/// null.
		/// </summary>
		private static string escapeSqlLiteral(string value)
		{
			return value?.Replace("'", "''");
		}

		/// <summary>
		/// As an iterator, this runs the query only when enumerated, and it disposes the reader and
		/// command when enumeration ends.
		/// </summary>
		private IEnumerable<DiagFormulaUsage> retrieveFormulas()
		{
			// Builds a comma-separated list of the quoted ids of every formula in the rule engine,
			// so those formulas come back even when no option of this model links to them.
			var ruleFormulas = new DelimitedString(", ");

			foreach (var formulaId in UserState.Util.GetEngineDirect().RuleFormulas.Keys)
			{
				ruleFormulas.Append("'" + escapeSqlLiteral(formulaId) + "'");
			}

			// The left joins keep formulas that have no property or option, so OptionID and PropID
			// may be null; the IN clause is added only when the engine has rule formulas, because
			// an empty IN list is not valid SQL. Options and props of other models come back as
			// null, so a rule formula they also use links only to this model's options.
			var formulaSql = 
			string.Format
			(@"SELECT DISTINCT [f].[FormulaID], [f].[FormulaType] AS [Type], CAST([f].[Formula] AS NVARCHAR(MAX)) AS [Text], CASE WHEN [mo].[ModelID] = @ModelID THEN [o].[OptionID] END AS [OptionID], CASE WHEN [mo].[ModelID] = @ModelID THEN [cp].[PropID] END AS [PropID] FROM [dbo].[CT_Formula] AS [f] LEFT OUTER JOIN [dbo].[CT_CatProp] AS [cp] ON [cp].[Source] = 'Formula' AND [f].[FormulaID] = [cp].[V1] AND [f].[PublishSetID] = [cp].[PublishSetID] LEFT OUTER JOIN [dbo].[CT_Option] AS [o] ON [o].[CatID] = [cp].[CatID] AND [o].[PublishSetID] = [cp].[PublishSetID] LEFT OUTER JOIN [dbo].[CT_ModelOption] AS [mo] ON [mo].[OptionID] = [o].[OptionID] AND [mo].[PublishSetID] = [o].[PublishSetID] WHERE [f].[PublishSetID] = '{0}' AND [f].[RuntimeType] IS NULL AND ( [mo].[ModelID] = '{1}' {2}) "
			,	ModelIdent.PublishSetId
			,	escapeSqlLiteral(ModelIdent.ModelId)
			,	ruleFormulas.Length > 0 ? string.Format("OR [f].[FormulaId] IN ({0}) ", ruleFormulas) : string.Empty
			);

			using (var cmd = new DataCommand(formulaSql) { Parameters = { new SqlParameter("@ModelID", ModelIdent.ModelId) } })
			using (var dr = Data.GetDataReader(cmd))
			{
				while(dr.Read())
				{
					var optionIndex = dr.GetOrdinal("OptionID");
					var propIndex   = dr.GetOrdinal("PropID");
					var textIndex   = dr.GetOrdinal("Text");

					// Option, property and text may be DB null and become null, while FormulaID
					// and Type are read without a null check.
					yield return new DiagFormulaUsage
					(	dr.IsDBNull(optionIndex) ? null : dr.GetString(optionIndex),
						dr.IsDBNull(propIndex)   ? null : dr.GetString(propIndex),
						dr.GetString(dr.GetOrdinal("FormulaID")),
						dr.GetString(dr.GetOrdinal("Type")),
						dr.IsDBNull(textIndex)  ? null : dr.GetString(textIndex)
						,false
					);
				}
			}
		}
	}
}
