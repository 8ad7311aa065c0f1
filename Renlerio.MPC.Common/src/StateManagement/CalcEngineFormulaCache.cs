/*
 * Builds, per model, an in-memory index of calc-engine formulas gathered from many database
 * sources. The constructor pulls formula usages from the formula data service: row,
 * category-state, property-state, error, match, lookup, runtime field, runtime list and runtime
 * category formulas. It rewrites ALL_CATEGORIES sums into per-category sums, appends a generated
 * TotalPrice formula, and then derives five case-insensitive maps from the combined list. Lookup
 * formulas get their text by reading lookup metadata and composing a DBLookup call around a SELECT
 * TOP 1 query. The readonly maps are set only in the constructor and read through getters that
 * yield default (null) for unknown keys.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Collections;
using Renlerio.MPC.Common.CalcEngine;
using Renlerio.MPC.Common.CalcEngine.FieldProperties;
using Renlerio.MPC.Common.Compiler;
using Renlerio.MPC.Common.DAL.Interfaces;
using Renlerio.MPC.Common.DAL.Models;
using Renlerio.MPC.Common.DAL.Services;
using Renlerio.MPC.Common.Rules;
using static Renlerio.MPC.Common.StateManagement.UserState;
using Renlerio.MPC.Common.Utility;
using static Renlerio.Common.DataAccess.Data;
using static Renlerio.Common.Utility.Log;
using static Renlerio.Core.Utility.Diagnostics.Diag;
using Renlerio.Common.Utility;

namespace Renlerio.MPC.Common.StateManagement
{
	/// <summary>
	/// Every map is keyed case-insensitively. Formulas and usages are reduced to one entry per key,
	/// while the option, prop and rule maps collect every match into sets.
	/// </summary>
	internal sealed class CalcEngineFormulaCache
		: MasterDiagSyncObjBase
	{
		/// <summary>
		/// Formula Id to a DiagFormula holding Id, type and text, with one entry per distinct Id
		/// across all usage sources.
		/// </summary>
		private readonly CaseInsensitiveDictionary<DiagFormula> _formulas;
		/// <summary>
		/// Formula Id to the set of option Ids whose usages reference it; usages with a null
		/// OptionId are left out.
		/// </summary>
		private readonly CaseInsensitiveDictionary<HashSet<string>> _formulaOptions;
		/// <summary>
		/// Key combines formula Id and option Id through MakeOptionFormulaPropId; the value is the
		/// set of prop Ids that formula feeds under that option.
		/// </summary>
		private readonly CaseInsensitiveDictionary<HashSet<string>> _formulaOptionProps;
		/// <summary>
		/// Formula Id to the Ids of top-level (non-sub) rules containing a RuleFormula with that
		/// Id; a formula no rule uses maps to an empty set, not a missing key.
		/// </summary>
		private readonly CaseInsensitiveDictionary<HashSet<string>> _formulaRules;
		/// <summary>
		/// UsageDisplay to usage, holding only usages whose option, prop and category are all
		/// non-null.
		/// </summary>
		private readonly CaseInsensitiveDictionary<DiagFormulaUsage> _formulaUsages;

		public CalcEngineFormulaCache(MasterCategoryOptionInfo masterCategoryOptionInfo)
			: base(masterCategoryOptionInfo.ModelInfo.ModelIdentifier)
		{
			Spew.WriteLine(() => $@"CalcEngineFormulaCache..ctor - called; masterCategoryOptionInfo={masterCategoryOptionInfo.ObjectInfo()}");

			// This engine supplies runtime field infos and the rule list; the retrieve helpers
			// fetch the engine again on their own.
			var compatEngine = Util.GetEngineDirect();
			// Materialized because it is filtered twice below, once for global aggregates and once
			// for everything else.
			var rowFormulas = retrieveFormulas().ToList();
			var catStateFormulas = retrieveCategoryStateFormulas();
			Spew.WriteLine(() => spew_formulas(nameof(catStateFormulas), catStateFormulas));
			var propStateFormulas = retrievePropertyStateFormulas();
			Spew.WriteLine(() => spew_formulas(nameof(propStateFormulas), propStateFormulas));
			var errorFormulas = retrieveErrorFormulas();
			Spew.WriteLine(() => spew_formulas(nameof(errorFormulas), errorFormulas));
			var matches = retrieveMatchPropertyFormulas();
			Spew.WriteLine(() => spew_formulas(nameof(matches), matches));
			var lookups = retrieveLookupPropertyFormulas();
			Spew.WriteLine(() => spew_formulas(nameof(lookups), lookups));
			// Field infos grouped by category Id; each field-property DTO is later resolved
			// against this map to obtain its formula text.
			var runtimeCatFieldsInfo = new RuntimeCatFieldGetter().RetrieveFieldInfos(masterCategoryOptionInfo, compatEngine);
			var runtimeCatFieldFormulas = retrieveRuntimeCatFieldPropertyFormulas(runtimeCatFieldsInfo);
			Spew.WriteLine(() => spew_formulas(nameof(runtimeCatFieldFormulas), runtimeCatFieldFormulas));
			// Same DTO source as the category fields, resolved against list-field infos instead.
			var runtimeListFieldsInfo = new RuntimeListFieldGetter().RetrieveFieldInfos(masterCategoryOptionInfo, compatEngine);
			var runtimeListFieldFormulas = retrieveRuntimeListFieldPropertyFormulas(runtimeListFieldsInfo);
			Spew.WriteLine(() => spew_formulas(nameof(runtimeListFieldFormulas), runtimeListFieldFormulas));
			var runtimeListFormulas = retrieveRuntimeListFormulas();
			Spew.WriteLine(() => spew_formulas(nameof(runtimeListFormulas), runtimeListFormulas));
			var runtimeCatFormulas = retrieveRuntimeCategoryFormulas();
			Spew.WriteLine(() => spew_formulas(nameof(runtimeCatFormulas), runtimeCatFormulas));

			// Materialized because it is both logged and used to build the TotalPrice formula.
			var allCatIds = retrieveCategoryIds().ToList();
			Spew.WriteLine(() => $@"## {nameof(allCatIds)} ({allCatIds.Count}):  " + string.Join(", ", allCatIds.OrderBy(c => c)));
			var allCatProps = retrieveCategoryPropertyIds().ToList();
			Spew.WriteLine(() => $@"## {nameof(allCatProps)} ({allCatProps.Count}):  " + string.Join(", ", allCatProps.OrderBy(cp => cp.CatId).ThenBy(cp => cp.PropId).Select(cp => cp.CatId + "." + cp.PropId)));
			// Each ALL_CATEGORIES formula is rewritten; the lambda maps a prop Id to the distinct
			// categories that declare a property with that Id, so only those categories appear in
			// the expanded sum.
			var globalAggregateFormulas = rowFormulas.Where(isGlobalAggregate).Select(f =>
				expandAllCategories(f, propId => allCatProps.Where(catProp => catProp.PropId.AreEqual(propId)).Select(catProp => catProp.CatId).Distinct())
			);
			Spew.WriteLine(() => spew_formulas(nameof(globalAggregateFormulas), globalAggregateFormulas));

			//  Total Price always comes last because it uses RuleFormula, which claims to be global and SUM every ExPrice from every category.
			var formulaUsages = rowFormulas.Where(f => !isGlobalAggregate(f))
				.Concat(catStateFormulas)
				.Concat(propStateFormulas)
				.Concat(errorFormulas)
				.Concat(matches)
				.Concat(lookups)
				.Concat(runtimeCatFieldFormulas)
				.Concat(runtimeListFieldFormulas)
				.Concat(runtimeListFormulas)
				.Concat(runtimeCatFormulas)
				.Concat(globalAggregateFormulas)
				.Concat(new[]
				{
					new DiagFormulaUsage("_NOSEL", "TotalPrice", "TotalPrice", DiagFormulaType.N, makeTotalPriceFormula(allCatIds), "MPC")
				})
				.ToList();
			
			// Reduces usages to one per formula Id so the ToDictionary below does not meet
			// duplicate keys; several usages (options, props) commonly share one formula.
			var distinctFormulas = formulaUsages.Distinct(formula => formula.Id);

			// Text comes from the usage, so global aggregates store their expanded text here, not
			// the ALL_CATEGORIES form.
			this._formulas = new CaseInsensitiveDictionary<DiagFormula>(
				distinctFormulas.ToDictionary(formula => formula.Id, formula => new DiagFormula(formula.Id, formula.Type, formula.Text)));

			//  Associate each Distinct (non-repeating) Formula Id with a hash-set of the Ids of all the rules which use that formula Id.
			//  =>  We will need this information for handling errors in formulas: an error in one rule should be able to also disable
			//      ("disaggregate") all the other rules which use the same formula.
			this._formulaRules = new CaseInsensitiveDictionary<HashSet<string>>(this._formulas.Keys.ToDictionary(formulaId => formulaId, formulaId =>
				new HashSet<string>(compatEngine.EnumRules()
					.Where(rule => !rule.IsSubRule() && rule.EnumRuleComponents().OfType<RuleFormula>().Any(rf => rf.Id.IsEqualTo(formulaId)))
					.Select(rule => rule.Id)),
				StringComparer.InvariantCultureIgnoreCase));

			// Grouping by formula Id collects every option using it; the HashSet drops repeats
			// ignoring case.
			var formulasWithOptionId = formulaUsages.Where(f => f.OptionId != null);
			this._formulaOptions = new CaseInsensitiveDictionary<HashSet<string>>(formulasWithOptionId.GroupBy(f => f.Id, f => f.OptionId)
				.ToDictionary(grp => grp.Key, grp => new HashSet<string>(grp, StringComparer.InvariantCultureIgnoreCase)));

			// With the combined key, GetPropIds can answer which props formula F drives under
			// option O without scanning usages.
			var formulasWithPropIds = formulaUsages.Where(f => f.OptionId != null && f.PropId != null);
			this._formulaOptionProps = new CaseInsensitiveDictionary<HashSet<string>>(formulasWithPropIds.GroupBy(f => AdapterIds.MakeOptionFormulaPropId(f.Id, f.OptionId), f => f.PropId)
				.ToDictionary(grp => grp.Key, grp => new HashSet<string>(grp, StringComparer.InvariantCultureIgnoreCase)));

			//  For Token test, dedupe by usage display.

			//  _formulaUsages must exclude any row with null Cat or Prop (because we need a Cat/Prop per line in the displayed Token DiagOutput), but otherwise must be complete (no missing formulaUsage.FormulaId entries).
			var formulasWithCat = formulaUsages.Where(f => f.PropId != null && f.OptionId != null && f.CatId != null);
			// Distinct by UsageDisplay keeps ToDictionary from failing when two usages render the
			// same display.
			this._formulaUsages = new CaseInsensitiveDictionary<DiagFormulaUsage>(
				formulasWithCat.Distinct(uf => uf.UsageDisplay).ToDictionary(uf => uf.UsageDisplay, uf => uf));

			Spew.WriteLine(() => $@"CalcEngineFormulaCache..ctor - returning");
		}

		/// <summary>
		/// Iterator used only inside Spew lambdas, so the query runs only when the log output is
		/// enumerated. ToList lets the count and the rows come from a single enumeration.
		/// </summary>
		private IEnumerable<string> spew_formulas(string desc, IEnumerable<DiagFormulaUsage> formulaUsages)
		{
			var list = formulaUsages.ToList();
			if (list.Any())
			{
				yield return $@"## '{desc}' formulas ({list.Count}) (FormulaId, Type, UsageDisplay):";
				foreach (var formulaUsage in list)
					yield return $@"##   {formulaUsage.FormulaId,-32}, {formulaUsage.Type,-4}, {formulaUsage.UsageDisplay}";
			}
			else
			{
				yield return @"## '" + desc + @"' formulas (none)";
			}
		}
		/// <summary>
		/// Each cache instance creates its own data services; they are used by the retrieve helpers
		/// and lookup metadata queries during construction.
		/// </summary>
		private readonly ICalcEngineLookupTableDataService _lookupDataService = new CalcEngineLookupTableDataService();
		private readonly ICalcEngineFormulaDataService _formulaDataService = new CalcEngineFormulaDataService();

		/// <summary>
		/// Returns null for an unknown usage display, because getDictValue yields default for
		/// reference types.
		/// </summary>
		public DiagFormulaUsage GetFormulaUsage(string usageId) => getDictValue(_formulaUsages, usageId);
		public DiagFormula GetFormula(string formulaId) => getDictValue(_formulas, formulaId);
		/// <summary>
		/// Null when the formula Id is unknown.
		/// </summary>
		public string GetFormulaText(string formulaId) => GetFormula(formulaId)?.Text;
		public IEnumerable<string> GetFormulaOptionIds(string formulaId) => getDictValue(_formulaOptions, formulaId);
		/// <summary>
		/// An empty set means the formula is known but no top-level rule uses it; null means the Id
		/// is unknown.
		/// </summary>
		public IEnumerable<string> GetFormulaRuleIds(string formulaId) => getDictValue(_formulaRules, formulaId);
		/// <summary>
		/// Null when the formula Id is unknown, and also when the formula exists but has no prop
		/// entries for that option.
		/// </summary>
		public IEnumerable<string> GetPropIds(string formulaId, string optionId) => GetFormula(formulaId) != null ? getDictValue(_formulaOptionProps, AdapterIds.MakeOptionFormulaPropId(formulaId, optionId)) : null;
		public IEnumerable<DiagFormula> Formulas => _formulas.Values;
		public IEnumerable<DiagFormulaUsage> FormulaUsages => _formulaUsages.Values;

		/// <summary>
		/// Shared lookup for every getter, turning a missing key into default instead of throwing.
		/// </summary>
		private T getDictValue<T>(CaseInsensitiveDictionary<T> dict, string key)
		{
			return dict.TryGetValue(key, out var value) ? value : default;
		}

		/* This code detects if formula Text (which C# got from the database) contains ALL_CATEGORIES, so that it will later
		 * be specially handled.  We can detect all categories for PriceFormula.Text since we already know we need to sum
		 * each category.ExPrice from the list of model Cats.
		 * Our handling is done by matching 'SUM([ALL_CATEGORIES.ppp])' and summing '(SUM(cat.ppp)+...)'. */
		private static bool isGlobalAggregate(DiagFormula formula) => formula?.Text?.Contains("ALL_CATEGORIES", true) == true;

		//  SUM(ALL_CATEGORIES.[FieldID])  =>  (sum(cat1.[FieldID])+...)
		private static DiagFormulaUsage expandAllCategories(DiagFormulaUsage diagFormulaUsage, Func<string, IEnumerable<string>> getCatsForPropFunc)
		{
			// The returned usage is produced by ReplaceText with the expanded text.
			var cat = expandAllCategories(diagFormulaUsage.Text, getCatsForPropFunc);
			return diagFormulaUsage.ReplaceText(cat);
		}

		/// <summary>
		/// Brackets are required: SUM([ALL_CATEGORIES.ExPrice]) matches,
		/// SUM(ALL_CATEGORIES.ExPrice) does not. With categories A and B declaring ExPrice, the
		/// result is one SUM of each category's prop reference, joined by + and wrapped in
		/// parentheses. If no category declares the prop, the replacement is an empty "()".
		/// </summary>
		private static string expandAllCategories(string formulaText, Func<string, IEnumerable<string>> getCatsForPropFunc)
		{
			//  Detect 'SUM(ALL_CATEGORIES.pppID)'
			var m_sumAllCats = new Regex(@"SUM\s*\(\s*\[\s*(?'ALLCAT'ALL_CATEGORIES)\s*\.(?'PROPID'\w+)\s*\]\s*\)", RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture);
			// The match only picks the path; Replace then rewrites every occurrence in the text,
			// not just the first.
			var match = m_sumAllCats.Match(formulaText);
			if (match.Success)
			{
				return m_sumAllCats.Replace(formulaText, m =>
				{
					var propId = m.Groups["PROPID"].Value;
					var catIds = getCatsForPropFunc(propId);
					return @"(" + string.Join(@"+", catIds.Select(catId => "SUM(" + AdapterIds.MakePropRef(catId, propId) + ")")) + ")";
				});
			}
			else
			{
				// Reached when the text mentions ALL_CATEGORIES in any other form; the text is
				// kept unchanged so construction continues.
				WriteWarning(@"Failed to detect SUM() aggregate in formula text (other functions are not yet implemented):" + "\r\n" + formulaText);
				return formulaText;
			}
		}

		/// <summary>
		/// For categories A and B this yields SUM([A.x]) + SUM([B.x]), where x is the
		/// ExtPriceFormula Id; an empty category list gives an empty string.
		/// </summary>
		private static string makeTotalPriceFormula(IEnumerable<string> categoryIds) => string.Join(" + ", categoryIds.Select(catId => $@"SUM([{catId}.{DiagFormula.ExtPriceFormula.Id}])"));

		private IEnumerable<string> retrieveCategoryIds() => Util.GetEngineDirect().CategoryOptionInfo.EnumCategories().Select(c => c.Id);

		/// <summary>
		/// One tuple per category-property pair; a prop Id shared by several categories appears
		/// once for each category.
		/// </summary>
		private IEnumerable<(string CatId, string PropId)> retrieveCategoryPropertyIds() => Util.GetEngineDirect().CategoryOptionInfo.EnumCategories()
			.SelectMany(category => category.EnumProperties(),
				(category, property) => (category.Id, property.Id));

		/// <summary>
		/// Only formulas whose Ids are keys of the engine's RuleFormulas are requested.
		/// </summary>
		private IEnumerable<DiagFormulaUsage> retrieveFormulas() => _formulaDataService
			.GetFormulaUsages(ModelIdent.PublishSetId, ModelIdent.ModelId, Util.GetEngineDirect().RuleFormulas.Keys)
			.Select(convertDto);

		private IEnumerable<DiagFormulaUsage> retrieveCategoryStateFormulas() => _formulaDataService
			.GetCategoryStateFormulaUsages(ModelIdent.PublishSetId, ModelIdent.ModelId)
			.Select(convertDto);

		private IEnumerable<DiagFormulaUsage> retrievePropertyStateFormulas() => _formulaDataService
			.GetPropertyStateFormulaUsages(ModelIdent.PublishSetId, ModelIdent.ModelId)
			.Select(convertDto);

		private IEnumerable<DiagFormulaUsage> retrieveErrorFormulas() => _formulaDataService
			.GetErrorFormulaUsages(ModelIdent.PublishSetId, ModelIdent.ModelId)
			.Select(convertDto);

		/// <summary>
		/// Match and lookup queries also need SeriesId, unlike the row and state queries.
		/// </summary>
		private IEnumerable<DiagFormulaUsage> retrieveMatchPropertyFormulas() => _formulaDataService
			.GetMatchPropertyFormulaUsages(ModelIdent.PublishSetId, ModelIdent.SeriesId, ModelIdent.ModelId)
			.Select(convertDto);

		private IEnumerable<DiagFormulaUsage> retrieveLookupPropertyFormulas() => _formulaDataService
			.GetLookupPropertyFormulaUsages(ModelIdent.PublishSetId, ModelIdent.SeriesId, ModelIdent.ModelId)
			.Select(dto => convertDto(ModelIdent.PublishSetId, ModelIdent.SeriesId, dto));

		/// <summary>
		/// This query returns the same DTOs as the runtime list variant below; each keeps only
		/// those that resolve in its own field-info map and drops the rest as null.
		/// </summary>
		private IEnumerable<DiagFormulaUsage> retrieveRuntimeCatFieldPropertyFormulas(Dictionary<string, List<RuntimeCatFieldInfo>> fieldInfosPerCat) => _formulaDataService
			.GetFieldPropertyFormulaUsages(ModelIdent.PublishSetId, ModelIdent.SeriesId, ModelIdent.ModelId)
			.Select(field => convertDto_rtCat(fieldInfosPerCat, field))
			.Where(f => f != null);

		private IEnumerable<DiagFormulaUsage> retrieveRuntimeListFieldPropertyFormulas(Dictionary<string, List<RuntimeListFieldInfo>> fieldInfosPerCat) => _formulaDataService
			.GetFieldPropertyFormulaUsages(ModelIdent.PublishSetId, ModelIdent.SeriesId, ModelIdent.ModelId)
			.Select(field => convertDto_rtList(fieldInfosPerCat, field))
			.Where(f => f != null);

		private IEnumerable<DiagFormulaUsage> retrieveRuntimeListFormulas() => _formulaDataService
			.GetRuntimeListFormulaUsages(ModelIdent.PublishSetId, ModelIdent.ModelId)
			.Select(convertDto);

		private IEnumerable<DiagFormulaUsage> retrieveRuntimeCategoryFormulas() => _formulaDataService
			.GetRuntimeCategoryFormulaUsages(ModelIdent.PublishSetId, ModelIdent.ModelId)
			.Select(convertDto);

		/// <summary>
		/// The category Id is passed only when present, picking between the two DiagFormulaUsage
		/// constructors.
		/// </summary>
		private DiagFormulaUsage convertDto(CalcEngineFormulaUsageDto dto) => dto.CategoryId == null
			? new DiagFormulaUsage(dto.OptionId, dto.PropId, dto.FormulaId, dto.FormulaType, dto.FormulaText)
			: new DiagFormulaUsage(dto.OptionId, dto.PropId, dto.FormulaId, dto.FormulaType, dto.FormulaText, dto.CategoryId);

		/// <summary>
		/// Category-state formulas carry no prop, so a fixed prop label is chosen by type: "N" gets
		/// the numeric label and every other type the boolean one.
		/// </summary>
		private DiagFormulaUsage convertDto(CalcEngineCatStateFormulaUsageDto dto) => new DiagFormulaUsage(dto.OptionId, dto.FormulaType.AreEqual("N") ? @"__CATSTATE_NUM__" : @"__CATSTATE_BOOL__", dto.FormulaId, dto.FormulaType, dto.FormulaText);
		/// <summary>
		/// The prop Id is wrapped by MakePropStatePropId, which keeps state usages apart from the
		/// plain property; a null prop stays null.
		/// </summary>
		private DiagFormulaUsage convertDto(CalcEnginePropStateFormulaUsageDto dto) => new DiagFormulaUsage(dto.OptionId, dto.PropId != null ? AdapterIds.MakePropStatePropId(dto.PropId) : null, dto.FormulaId, dto.FormulaType, dto.FormulaText);
		private DiagFormulaUsage convertDto(CalcEngineErrorFormulaUsageDto dto) => new DiagFormulaUsage(dto.OptionId, dto.PropId != null ? AdapterIds.MakeErrorFormulaPropId(dto.PropId) : null, dto.FormulaId, dto.FormulaType, dto.FormulaText);
		/// <summary>
		/// The formula Id is built from category and prop, and MatchPropRef serves as the formula
		/// text.
		/// </summary>
		private DiagFormulaUsage convertDto(CalcEngineMatchPropFormulaUsageDto dto) => new DiagFormulaUsage(dto.OptionId, dto.PropId, AdapterIds.MakeMatchPropertyFormulaId(dto.CategoryId, dto.PropId), dto.FormulaType, dto.MatchPropRef);
		/// <summary>
		/// The text requires database queries per DTO; see buildDbLookupText.
		/// </summary>
		private DiagFormulaUsage convertDto(int publishSetId, string seriesId, CalcEngineLookupPropFormulaUsageDto dto) => new DiagFormulaUsage(dto.OptionId, dto.PropId, AdapterIds.MakeLookupPropFormulaId(dto.CategoryId, dto.PropId), dto.FormulaType, buildDbLookupText(publishSetId, seriesId, dto.CategoryId, dto.PropId, dto.LookupTableName, dto.LookupFieldName));
		/// <summary>
		/// Resolves a field-property DTO to exactly one runtime category field. A missing category,
		/// no matching field or several matching fields all log and return null, which the caller
		/// filters out.
		/// </summary>
		private static DiagFormulaUsage convertDto_rtCat(IDictionary<string, List<RuntimeCatFieldInfo>> runtimeCatFieldsInfo, CalcEngineFieldPropFormulaUsageDto dto)
		{
			var catId = dto.CategoryId;
			var propId = dto.PropId;
			var formulaId = AdapterIds.MakeFieldPropertyFormulaId(dto.CategoryId, dto.PropId);
			if (!runtimeCatFieldsInfo.TryGetValue(catId, out var allCatFields))
			{
				Spew.WriteLine(() => $@"(retrieving runtime cat field properties) runtimeCatFieldsInfo contains no category '{catId}'.");
				return null;
			}
			// Prop Ids compare with AreEqual, so the count decides ambiguity: two fields targeting
			// the same prop are rejected, not merged.
			var propFields = allCatFields.Where(x => x.TargetPropId.AreEqual(propId)).ToList();
			switch (propFields.Count)
			{
				case 1:
					var fieldFormulaText = propFields[0].FieldFormulaText;
					return new DiagFormulaUsage(dto.OptionId, propId, formulaId, dto.FormulaType, fieldFormulaText);
				case 0:
					Spew.WriteLine(() => $@"(retrieving runtime cat field properties) runtimeCatFields['{catId}'] contains no property '{propId}'.");
					return null;
				default:
					Spew.WriteLine(() => $@"(retrieving runtime cat field properties) runtimeCatFields['{catId}'] contains multiple ({propFields.Count}) matches for property '{propId}': {string.Join(@", ", propFields.Select(f => $@"({f})"))}.");
					return null;
			}
		}

		/// <summary>
		/// Same resolution rules as convertDto_rtCat, applied to runtime list fields.
		/// </summary>
		private static DiagFormulaUsage convertDto_rtList(IDictionary<string, List<RuntimeListFieldInfo>> runtimeListFieldsInfo, CalcEngineFieldPropFormulaUsageDto dto)
		{
			var catId = dto.CategoryId;
			var propId = dto.PropId;
			var formulaId = AdapterIds.MakeFieldPropertyFormulaId(dto.CategoryId, dto.PropId);
			if (!runtimeListFieldsInfo.TryGetValue(catId, out var catFields))
			{
				Spew.WriteLine(() => $@"(retrieving runtime cat field properties) runtimeListFieldsInfo contains no category '{catId}'.");
				return null;
			}
			var propFields = catFields.Where(x => x.TargetPropId.AreEqual(propId)).ToList();
			switch (propFields.Count)
			{
				case 1:
					var fieldFormulaText = propFields[0].FieldFormulaText;
					return new DiagFormulaUsage(dto.OptionId, propId, formulaId, dto.FormulaType, fieldFormulaText);
				case 0:
					Spew.WriteLine(() => $@"(retrieving runtime cat field properties) runtimeListFields['{catId}'] contains no property '{propId}'.");
					return null;
				default:
					Spew.WriteLine(() => $@"(retrieving runtime cat field properties) runtimeListFields['{catId}'] contains multiple ({propFields.Count}) matches for property '{propId}': {string.Join(@", ", propFields.Select(f => $@"({f})"))}.");
					return null;
			}
		}

		/// <summary>
		/// The formula Id includes category and prop, so one source formula used by several list
		/// props becomes several distinct formulas.
		/// </summary>
		private DiagFormulaUsage convertDto(CalcEngineRuntimeListFormulaUsageDto dto) => new DiagFormulaUsage(dto.OptionId, dto.PropId != null ? AdapterIds.MakeRuntimeListPropId(dto.PropId) : null, AdapterIds.MakeRuntimeListFormulaId(dto.FormulaId, dto.CatId, dto.PropId), dto.FormulaType, dto.FormulaText);
		/// <summary>
		/// Every runtime category usage gets the same category label, and both the Id and the text
		/// are tailored per category so each instance is separate.
		/// </summary>
		private DiagFormulaUsage convertDto(CalcEngineRuntimeCatFormulaUsageDto dto) => new DiagFormulaUsage(dto.OptionId, AdapterIds.MakeRuntimeCatFormulaPropId(dto.CategoryId), tailorRuntimeCatFormulaId(dto.CategoryId, dto.FormulaId), dto.FormulaType, tailorRuntimeCatFormulaText(dto.CategoryId, dto.FormulaText), @"__RTCATS__");

		/* NOTE:  For each lookup formula, we need to query the database to help us build the formula text:
		 * the comparison operator of the lookup, its index columns, and which of those columns hold dates. */
		private string buildDbLookupText(int publishSetId, string seriesId, string catId, string propId, string lookupTableName, string lookupFieldName)
		{
			// Quotes in the lookup name are doubled by escapeSqlLiteral before being embedded in
			// the SQL literal.
			var lookupCompareType = Renlerio.Common.DataAccess.Data.GetValue<string>($@"SELECT ComparisonOp FROM CT_LookupMaster WHERE PublishSetID = {publishSetId} AND LookupID = N'{escapeSqlLiteral(lookupTableName)}'");
			//  Get IndexPropId and DateTime flag.
			var map = getIndexMap(publishSetId, seriesId, catId, propId, lookupTableName);
			
			//  Build the query:  SELECT lookupField FROM lookupTable WHERE idxCol1 = @0 AND idxCol2 = @1...
			var lookupQuery = new StringBuilder();
			// TOP 1 together with the ORDER BY below picks the nearest row for inequality lookups.
			lookupQuery.Append(@"SELECT TOP 1 [");
			lookupQuery.Append(lookupFieldName);
			lookupQuery.Append(@"] FROM dbo.");
			// Queries the lookup's view name, while the date-column check reads the underlying
			// table name.
			lookupQuery.Append(DbTableNameUtil.GetLookupTableName(publishSetId, lookupTableName, "View"));
			// One argument per index column, in map order, so argument k feeds parameter @k.
			var args = new DelimitedString(@",");
			var hasWhere = false;
			// Example: "<=" and "<=&" give ">=", ">=" gives "<=", and "=" stays "=".
			var useTrailingEq = lookupCompareType == @"<=" || lookupCompareType == @"<=&" ? @">=" : lookupCompareType == @">=" ? @"<=" : lookupCompareType;  //  <= and <=& become >=, >= becomes <=, so we can correctly match the nearest previous or following value inclusively.
			for (var i = 0; i < map.Count; i++)
			{
				var col = map[i];
				lookupQuery.Append(hasWhere ? @" AND [" : @" WHERE [");
				hasWhere = true;
				lookupQuery.Append(col.SourceColumnName);
				lookupQuery.Append(@"] ");
				switch (lookupCompareType)
				{
					case @"=":
						//  Exact match; make all comparisons as required.
						lookupQuery.Append(useTrailingEq);
						break;
					// Trace for "<=" on columns A, B, C: WHERE [A] = @0 AND [B] = @1 AND [C] >= @2
					// ORDER BY [A], [B], [C]. For ">=" the last test becomes [C] <= @2 and ORDER
					// BY ends with [C] DESC.
					case @"<=":
					case @">=":
						//  For inequality, all columns are considered as ordinal for matching.
						lookupQuery.Append(i >= map.Count - 1 ? useTrailingEq : @"=");   //  *but* in the inequality case, make the *last* comparison the only trailing equals.
						break;
					case @"<=&":
						//  This is our "or" series lookup, so all comparisons are ">=@x".
						lookupQuery.Append(useTrailingEq);
						break;
					default:
						//  This is invalid, the compiler should not allow any lookup but the 4 above.
						//  Leave no whitespace after the above operator for syntax error.
						break;
				}
				// The parameter number is the column's position in the map, matching the order of
				// args.
				lookupQuery.Append(" @");
				lookupQuery.Append(i);
				//  All SQL math is strongly typed, so use InternalSqlDateTimeFormat to convert date values for comparison with stored DateTime column.
				args.Append(col.IsDateTime ? @"InternalSqlDateTimeFormat(" + col.IndexPropCode + @")" : col.IndexPropCode);  //  InternalSqlDateTimeFormat("DR#Empl#mdy")
			}

			// Exact-match lookups get no ORDER BY, because every index column is pinned.
			if (useTrailingEq != @"=")
			{
				//  Add ORDER BY such that all columns are considered ascending, *EXCEPT* with <= where the last in the list must be DESC.
				//  e.g. ORDER BY [Empl], [Brake], [Stmap] DESC
				lookupQuery.Append(@" ORDER BY ");
				for (var i = 0; i < map.Count; i++)
				{
					lookupQuery.Append(@"[");
					lookupQuery.Append(map[i].SourceColumnName);
					lookupQuery.Append(i < map.Count - 1 ? @"], " : @"]");
				}
				// DESC is appended after the loop, so in SQL it applies only to the last column.
				if (@"<=" == useTrailingEq)
				{
					lookupQuery.Append(@" DESC");
				}
			}
			// Produces e.g. DBLookup("SELECT TOP 1 [F] FROM dbo.V WHERE [A] = @0", code0), with
			// the query inside quotes followed by the comma-joined argument codes.
			return $@"DBLookup(""{lookupQuery}"", {args})";
		}

		/// <summary>
		/// Rows come back in SeqNo order, which sets each column's parameter position. A row with a
		/// null or empty IndexPropID is skipped, so the following columns move up one position.
		/// </summary>
		private List<SeriesCompiler.IndexColumnMap> getIndexMap(int publishSetId, string seriesId, string catId, string propId, string lookupTableName)
		{
			// Date columns are computed for every referenced lookup table on each call, then
			// narrowed to this table.
			var lookupDateTimeColumns = getAllLookupDateTimeIndexColumns(publishSetId, seriesId);
			if (!lookupDateTimeColumns.TryGetValue(lookupTableName, out var dateTimeColumns))
			{
				// The lookup must be among the valid referenced tables for this publish set and
				// series; otherwise construction fails with this exception.
				throw new Exception($@"Unable to resolve Lookup table for [{catId}.{propId}]: " + lookupTableName);
			}

			var map = new List<SeriesCompiler.IndexColumnMap>();
			using (var cmd = new Renlerio.Common.DataAccess.DataCommand($@"SELECT IndexColumnName, IndexPropID FROM dbo.CT_CatPropLookup WHERE PublishSetID = {publishSetId} AND CatID = N'{escapeSqlLiteral(catId)}' AND PropID = N'{escapeSqlLiteral(propId)}' ORDER BY SeqNo", CommandType.Text))
			using (var rdr = cmd.GetDataReader())
			{
				while (rdr.Read())
				{
					var sourceColumn = rdr.GetString(0);
					// IndexPropID may be NULL in the database, so it is checked before reading as
					// a string.
					var indexPropId = rdr.IsDBNull(1) ? null : rdr.GetString(1);
					if (string.IsNullOrEmpty(indexPropId))
					{
						Renlerio.Common.Utility.Log.WriteWarning($@"Unexpected NULL or EMPTY value processing CT_CatPropLookup during compile for [{catId}.{propId}], source column: {sourceColumn}; ignoring data.");
						continue;
					}
					//  140430 FIX:  We need deat from *all lookups* for dealing with date columns.  Instead of limiting this to only the used-for-property columns, broaden our
					//  knowledge of which columns are dates across all lookups.
					map.Add(new SeriesCompiler.IndexColumnMap(sourceColumn, indexPropId, dateTimeColumns.Contains(sourceColumn)));
				}
			}
			return map;
		}

		/// <summary>
		/// Doubles single quotes for use inside N'...' literals; null stays null.
		/// </summary>
		private static string escapeSqlLiteral(string value) => value?.Replace("'", "''");

		//  CachedSeriesLookup(1407):  PublishSetID, SeriesID, LookupTableName => IndexColumns
		private Renlerio.Core.Utility.Collections.CaseInsensitiveDictionary<HashSet<string>> getAllLookupDateTimeIndexColumns(int publishSetId, string seriesId)
		{
			// Keys are logical lookup names; the physical table queried comes from
			// GetLookupTableName with "Table".
			var lookupTableNames = _lookupDataService.GetValidReferencedLookupTables(publishSetId, seriesId);
			//  Dictionary of <lookupTableName, indexColList>.
			return lookupTableNames.ToCaseInsensitiveDictionary(t => t, t => getLookupDateTimeIndexColumns(DbTableNameUtil.GetLookupTableName(publishSetId, t, "Table", false)));
		}

		//  Column names as HashSet.
		private HashSet<string> getLookupDateTimeIndexColumns(string lookupTableName)
		{
			// Only datetime columns that also belong to an index are returned.
			var datetimeColumnsInIndexes = getLookupTableIndexColumnNamesByTypeNative(lookupTableName, @"datetime");
			return new HashSet<string>(datetimeColumnsInIndexes);
		}

		private IEnumerable<string> getLookupTableIndexColumnNamesByTypeNative(string lookupTableName, string columnType)
		{
			var indexColNames = _lookupDataService.GetTableIndexColumnNames(lookupTableName);
			var indexHashSet = new HashSet<string>(indexColNames);
			var columnNamesByType = _lookupDataService.GetColumnNamesByType(lookupTableName, columnType);
			// Intersection of index columns and columns of the requested type, in the order the
			// type query returned them.
			var columnNames = columnNamesByType.Where(c => indexHashSet.Contains(c)).ToList();
			return columnNames;
		}

		//  Here, we produce a NEW UNIQUE FORMULA ID (so e.g. RUNTIMECAT_DynamicAto may have unique runtime instances).
		private static string tailorRuntimeCatFormulaId(string catId, string sourceFormulaId)
		{
			// Example: catId C1 and formula F give __RTFORM__C1__F, so each category gets its own
			// formula Id.
			var tailoredFormulaId = @"__RTFORM__" + catId + @"__" + sourceFormulaId;
			Spew.WriteLine(() => @"tailorRuntimeCatFormulaId for catId '" + catId + @"':  " + sourceFormulaId + @" -> " + tailoredFormulaId);
			return tailoredFormulaId;
		}

		//  Here, we modify the formula text to produce a NEW UNIQUE FORMULA per runtime category.
		private static string tailorRuntimeCatFormulaText(string catId, string rtlFormula)
		{
			// Example: text DynamicAto(x) for C1 becomes RUNTIMECAT("C1", ref,
			// RuntimeCat_DynamicAto("C1", x)), where ref is the category's trigger prop reference.
			var quotedCatId = "\"" + catId + "\"";

			var mypropRef = AdapterIds.MakePropRef(AdapterIds.MakeRuntimeCatTriggerPropRef(catId));

			// The quoted category Id becomes the first argument; if the text has no '(', IndexOf
			// gives -1 and the Id is inserted at the very start instead.
			var withCatId = rtlFormula.Insert(rtlFormula.IndexOf('(') + 1, quotedCatId + @", ");

			var modifiedFormula = "RUNTIMECAT(" + quotedCatId + ", " + mypropRef + ", RuntimeCat_" + withCatId + ")";

			Spew.WriteLine(() => new[] { @"tailorRuntimeCatFormula for catId '" + catId + @"':", @"source formula:", rtlFormula, @"tailored formula:", modifiedFormula });

			return modifiedFormula;
		}
	}

}
