using System;
using System.Collections.Generic;
using System.Linq;

using Renlerio.CalcEngine;
using Renlerio.CalcEngine.Context;
using Renlerio.Common.Configuration;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Diagnostics;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.PerfMeasure;

namespace Renlerio.MPC.Common.CalcEngine
{
    /// <summary>
    /// Used to create a FormulaRecordLookup object that contains all formulas needed for calculation.
    /// </summary>
    /// <remarks>
    /// Each FormulaRecord object also contains some extra info for debugging.
    /// 
    /// Note:  this factory makes its object from scratch and does not cache the object.  The user is
    /// expected to cache the returned object, if appropriate.
    /// </remarks>
    internal class FormulaRecordFactory
    {
        /// <summary>
        /// Use to create a FormulaRecordLookup object
        /// </summary>
        /// <param name="masterCategoryOptionInfo">Diag data container</param>
        /// <param name="compatEngine">CompatEngine for many things.</param>
        /// <returns>Lookup object containing formulas needed during calculation</returns>
        internal static FormulaRecordLookup Create(MasterCategoryOptionInfo masterCategoryOptionInfo, CompatEngine compatEngine)
        {
            string sseriesId = masterCategoryOptionInfo?.SeriesInfo?.SeriesIdentifier?.SeriesId;
            Spew.WriteLine(() => $"[{sseriesId}] FormulaRecordFactory.Create - called; masterCategoryOptionInfo={Diag.ObjectInfo(masterCategoryOptionInfo)}, compatEngine={Diag.ObjectInfo(compatEngine, o => o.Id)}");

            MeasureWrap mw = MeasureWrap.StartNew("FormulaRecordFactory.Create", WebConfiguratorSettings.PerfMeasureForceGarbageCollection);

            var formulaCache = MasterCache.GetCalcEngineFormulaCache(masterCategoryOptionInfo);

            PropSheetFarPoint propSheet = (PropSheetFarPoint) PropSheet.FromCache(masterCategoryOptionInfo, compatEngine, useCache:true);

            // set of form: {(CatId,PropId,FormulaId)}
            // as property fields can be repeated (with different aliases), we distinct the set
            var formulaUsages = formulaCache.FormulaUsages
                .Distinct(f => (f.FormulaId, f.CatId, f.PropId))
                .GroupBy(x => x.FormulaId);

            Spew.WriteLine(() => formulaUsagesToString(formulaUsages));


            FormulaRecordLookup formulaLookup = new FormulaRecordLookup();

            // add basic formulas
            foreach (var formulaUsage in formulaUsages)
            {
                // Usages grouped by FormulaId should carry the same text; when they differ only
                // the first text is compiled, and the warning lists each usage with its index so
                // the mismatch can be traced.
                if (!formulaUsage.Select(f => f.Text).AllEqual(StringComparer.InvariantCulture))
                {
                    Spew.WriteLine(() => nonIdenticalTextWarning());
                }

                FormulaRecord record = new FormulaRecord()
                {
                    Code = injectRowArgument(formulaUsage.First().Text),     // just use the first formula ...
                    IsDebug = PropSheetSettings.Current.EnableFormulaDiagnostics,
                    BoundProperties = formulaUsage.Select(f => new PropertyBinding()      // all fields that referenced this formula
                    {
                        PropRef = new PropertyReference(f.CatId, f.PropId)
                    }).ToList()
                };

                addFormula(formulaUsage.Key, record);        // add to lookup table

                IEnumerable<string> nonIdenticalTextWarning()
                {
                    yield return "!!! WARNING !!!  [" + sseriesId + "] Detected non-identical text in formula usage for '" + formulaUsage.Key + "':  (only the first of these will be used)\r\n"
                        + string.Join("\r\n", formulaUsage.Select((f, i) => string.Format("{0,3}:  [{1,-40}.{2,-40}][{3,-40}]  =*{4:00}", i + 1, f.CatId, f.PropId, f.OptionId, i)));

                    string[] texts = formulaUsage.Select(f => f.Text).ToArray();

                    // Comparing with line breaks removed, then lengths, then raw UTF-16 codes
                    // shows whether the difference is only line endings, hidden characters, or
                    // real text.
                    foreach (var line in compareStrings("Without \\r and \\n", texts, t => t.RemoveChars('\r', '\n')))
                        yield return line;

                    foreach (var line in compareStrings("Lengths", texts, t => string.Format("{0,5}", t.Length)))
                        yield return line;

                    foreach (var line in compareStrings("Character codes", texts, t => string.Join(" ", t.Select(c => string.Format("{0:x4}", (int)c)))))
                        yield return line;
                }
            }

            // formula that triggers notification for ChildSeriesModelList
            {
                // Only categories that have a ChildSeriesModelList property get bound to the
                // notification formula; with none, the record has an empty binding list.
                IEnumerable<string> childSeriesModelListCatIds =
                    from cat in masterCategoryOptionInfo.EnumCategories()
                    where cat.HasProperty("ChildSeriesModelList")
                    select cat.Id;

                FormulaRecord record = new FormulaRecord()
                {
                    Code = "NOTIFYEVAL(\"{RESOLVE_CATID}\", \"ChildSeriesModelList\", COLUMN() - 1, [." + AdapterIds.MakeNotifyEvalSidePropId("ChildSeriesModelList") + "])",

                    IsDebug = PropSheetSettings.Current.EnableFormulaDiagnostics,
                    BoundProperties = childSeriesModelListCatIds.Select(catId => new PropertyBinding()      // all fields that referenced this formula
                    {
                        PropRef = new PropertyReference(catId, "ChildSeriesModelList")
                    }).ToList()
                };

                addFormula("__ChildSeriesModelList__NotifyEvalFormula__", record);
            }

            {
                // built in extended price "__ExtPriceInternal__"
                FormulaRecord record = new FormulaRecord()
                {
                    Code = DiagFormula.ExtPriceFormula.Text,

                    IsDebug = PropSheetSettings.Current.EnableFormulaDiagnostics,
                    BoundProperties = masterCategoryOptionInfo.EnumCategories().Select(c => new PropertyBinding()      // all fields that referenced this formula
                    {
                        PropRef = new PropertyReference(c.Id, "ExtPrice")
                    }).ToList()
                };

                addFormula(DiagFormula.ExtPriceFormula.Id, record);
            }

            // RuleFlag formulas
            
            // get formula ids from form {(FormulaId)}
            List<string> ruleFormulaIds = new List<string>();

            // FormulaTop and FormulaBottom are both inclusive row bounds.
            for (int i = propSheet.FormulaTop; i <= propSheet.FormulaBottom; i++) {
                var ruleFormulaId = propSheet.GetFormulaID(i);        // get from PropSheet in "Phase 2" row 2

                // Ids starting with "_RF_" are skipped here; the per-option RuleFlag formulas
                // below are added under their own ids built by makeSpecialFormulaId_RuleFlag.
                if(!ruleFormulaId.StartsWith("_RF_"))
                    ruleFormulaIds.Add(ruleFormulaId);
            }

            // NOTE: this is probably excessive given that the per option RuleFlag formulas are all we care about
            // for calculation
            foreach (var formulaId in ruleFormulaIds)
            {
                string formulaText = masterCategoryOptionInfo.GetFormulaText(formulaId);

                FormulaRecord record = new FormulaRecord()
                {
                    Code = formulaText,
                    IsDebug = PropSheetSettings.Current.EnableFormulaDiagnostics,
                    BoundProperties = new List<PropertyBinding>(){
                        new PropertyBinding(){
                            // Whole rule formulas are bound to a pseudo property in the
                            // "__RuleFormula__" category, keyed by the formula id itself.
                            PropRef=new PropertyReference("__RuleFormula__", formulaId)
                        }
                    }
                };

                addFormula(formulaId, record);
            }

            // set of form: {(CatId,FormulaId,Info)}
            // `Info` is {OptionId,...} where OptionIds are the rule flag options that reference this formula
            //   with the format "xxx._RF_123" where 123 is a ruleflag output (in the form of RuleFlagID.Output)
            //   and xxx is the formula id.
            var ruleFormulaInfo = getRuleFlagInfo(formulaCache, masterCategoryOptionInfo, propSheet);

            // RuleFlag formula per option
            foreach (RuleFlagCategoryInfo info in ruleFormulaInfo)
            {
                foreach (var optionId in info.OptionIds)
                {
                    Spew.WriteLine(() => $"## [{sseriesId}] [RuleFlag] - catId: {info.CategoryId}, formulaId: {info.FormulaId}, optionId: {optionId}");

                    var formulaText = masterCategoryOptionInfo.GetFormulaText(info.FormulaId);

                    var props = new List<PropertyBinding>(){
                        new PropertyBinding(){
                            // Each option's RuleFlag output gets its own pseudo property, for
                            // example option "123" binds to "__RuleFormula__" / "_RF_123".
                            PropRef=new PropertyReference("__RuleFormula__", "_RF_" + optionId)
                        }
                    };

                    // The key combines formula and option, e.g. formula "F1" with option "123"
                    // gives "F1_RF_123", so one RuleFlag formula yields one record per option.
                    addFormula(makeSpecialFormulaId_RuleFlag(info.FormulaId, optionId), new FormulaRecord()
                    {
                        Code = formulaText,
                        IsDebug = PropSheetSettings.Current.EnableFormulaDiagnostics,
                        BoundProperties = props,
                        RuleFlagIds = (info.CategoryId, optionId)
                    });
                }
            }

            // properties which may not have formula that affect RuleFlag (mostly SpecialFlatPrice) but historically are listed in formula.
            // this will look at "Phase 2" row 2 (LDC) and ensure these are listed.
            // 
            // some of optional props may be repeated.  
            IEnumerable<PropertyReference> affectsRuleFlagProps = getRuleFlagCalcProps(propSheet)
                .Select(a => new PropertyReference(a.Item1, a.Item2));

            // set of form: {(CatId,FormulaId)}
            // an overall `Distinct` for formula usages might make this more efficient
            var affectsRuleFlagPropToFormulaId = getRuleFlagCalcPropFormulaIds(formulaCache, affectsRuleFlagProps);

            // Properties in the same category that share a formula produce the same key;
            // addFormula then merges their bindings, which can repeat bindings already added.
            foreach (var arr in affectsRuleFlagPropToFormulaId)
            {
                // formulaId may be null when the property has no formula usage; the key and text
                // lookup below then receive null.
                var (catId, formulaId) = arr;

                // get all option ids that could be referenced in `propSheet` for category
                //   this is used for two reasons:
                //   1) we need these to create formulas for RuleFlag output on properties that *it's not formula* references (SpecialFlatPrice)
                //   2) only output ids needed by RuleFlagEngine are returned, and we should only provide property changes for only these output ids
                //        (otherwise, we certainly would thrash getting any property change causing recalc)
                foreach (var optionId in PropSheetUtil2.GetRuleFlagOptionIds(masterCategoryOptionInfo, propSheet, catId))
                {
                    Spew.WriteLine(() => $"## [{sseriesId}] [RuleFlagCalcProp] - catId: {catId}, formulaId: {formulaId}, optionId: {optionId}");

                    var formulaText = masterCategoryOptionInfo.GetFormulaText(formulaId);

                    // This query is lazy and is materialized by ToList when the record is built,
                    // once per option id.
                    var props =
                        from prop in affectsRuleFlagProps
                        where StringExt.AreEqual(catId, prop.CategoryKey)
                        select new PropertyBinding()
                        {
                            // The property is remapped into the "__RuleFlag__" category with a key
                            // built from the option id, so each option sees its own copy of the
                            // property.
                            PropRef = toRuleFlagProp(prop, optionId)
                        };

                    // for debug, to enable this formula to be retrieved, but not normally used
                    addFormula(makeSpecialFormulaId_RuleFlag(formulaId, optionId), new FormulaRecord()
                    {
                        Code = formulaText,
                        IsDebug = PropSheetSettings.Current.EnableFormulaDiagnostics,
                        BoundProperties = props.ToList(),
                        RuleFlagIds = (catId, optionId)
                    });
                }
            }

            // Measurement stops before the final trace, so building the diagnostic listing is not
            // counted in the timing.
            mw?.End();


            Spew.WriteLine(() => $"## [{sseriesId}] Created formulaLookup:  [legend: (formulaId) <- (properties whose source is this formula)]"
                + string.Concat(formulaLookup.Select(f => $"\r\n##   {f.Key,-60} <- ({f.Value.BoundProperties.Count}) {string.Join(", ", f.Value.BoundProperties.Select(p => p.PropRef))}"))
            );

            Spew.WriteLine(() => $"[{sseriesId}] FormulaRecordFactory.Create - returning");

            return formulaLookup;

            // adds the record, or merges its bound properties into an existing record with the same code
            void addFormula(string key, FormulaRecord record)
            {
                // A key already present is kept only when the new code is identical; its bound
                // properties are appended, so several sources can feed one formula, and a
                // duplicate binding is not removed here.
                if (formulaLookup.TryGetValue(key, out FormulaRecord existing))
                {
                    // Two different texts under one key cannot share a record, so this throws
                    // rather than silently picking one and binding properties to the wrong code.
                    if (existing.Code != record.Code)
                        throw new Exception("Formula " + key + " already exists in lookup with different Code.");

                    existing.BoundProperties.AddRange(record.BoundProperties);
                }
                else
                {
                    formulaLookup[key] = record;
                }
            }
        }

        /// <summary>
        /// Wrap all the TODAY, NOW, DATE, etc. formulas to inject the "row" as an argument
        /// </summary>
        /// <param name="formulaText">Formula</param>
        /// <returns>Possibly modified formula text</returns>
        /// <remarks>
        /// The INTERNAL* functions allow row to be optionally included as their first argument.
        /// </remarks>
        private static string injectRowArgument(string formulaText)
        {
            // Text without "INTERNAL" is returned unchanged, which skips six Replace passes for
            // most formulas.
            if (!formulaText.Contains("INTERNAL"))
                return formulaText;

            // Each Replace matches the opening parenthesis too, so e.g. "INTERNALDATE(" does not
            // also match inside "INTERNALDATEVALUE(". A call with no arguments becomes
            // "INTERNALNOW(ROW(),)".
            string code = formulaText
                  .Replace("INTERNALTODAY(", "INTERNALTODAY(ROW(),")
                  .Replace("INTERNALNOW(", "INTERNALNOW(ROW(),")
                  .Replace("INTERNALDATE(", "INTERNALDATE(ROW(),")
                  .Replace("INTERNALDATEVALUE(", "INTERNALDATEVALUE(ROW(),")
                  .Replace("INTERNALTIME(", "INTERNALTIME(ROW(),")
                  .Replace("INTERNALTIMEVALUE(", "INTERNALTIMEVALUE(ROW(),")
                  ;

            return code;
        }

        /// <summary>
        /// Make formula ID for this combination of formulaId and optionId.
        /// </summary>
        private static string makeSpecialFormulaId_RuleFlag(string formulaId, string optionId) => formulaId + "_RF_" + optionId;

        /// <summary>
        /// Make special RuleFlag property for per option, to build RuleFlag formulas from normal formulas
        /// </summary>
        private static PropertyReference toRuleFlagProp(PropertyReference propRef, string optionId)
            => new PropertyReference("__RuleFlag__", (SelectionPath.GetPropertyKeyForRuleFlag(optionId,  propRef.PropertyKey)));

        private static IEnumerable<string> formulaUsagesToString(IEnumerable<IGrouping<string, DiagFormulaUsage>> formulaUsages)
        {
            yield return "formula usage groups:";

            int i = 0;
            foreach (var formulaUsage in formulaUsages)
            {
                yield return string.Format("  group {0,3}:  {1}", ++i, formulaUsage.Key);

                int j = 0;
                foreach (DiagFormulaUsage usage in formulaUsage)
                {
                    yield return string.Format("              [{0,3}] {1}", ++j, usage.ToDebugString());
                }
            }
        }

        private static IEnumerable<RuleFlagCategoryInfo> getRuleFlagInfo(CalcEngineFormulaCache formulaCache, MasterCategoryOptionInfo masterCategoryOptionInfo, PropSheetFarPoint propSheet)
        {
            // get (catId, formulaId) from categories whose property RuleFlag uses formulas
            var catAndFormulaIds = formulaCache.FormulaUsages
                .Where(u => u.PropId == "RuleFlag")
                .Distinct(u => u.CatId)
                .Select(u => (u.CatId, u.FormulaId));

            // The result is lazy; option ids are read from the sheet each time it is enumerated,
            // and the caller enumerates it once.
            var result = catAndFormulaIds.Select(catAndFormula => new RuleFlagCategoryInfo()
            {
                CategoryId = catAndFormula.Item1,
                FormulaId = catAndFormula.Item2,
                OptionIds = PropSheetUtil2.GetRuleFlagOptionIds(masterCategoryOptionInfo, propSheet, catAndFormula.Item1).ToList()
            });

            return result;
        }

        private static IEnumerable<(string, string)> getRuleFlagCalcProps(PropSheetFarPoint propSheet)
        {
            string sseriesId = propSheet?.Engine?.SeriesId;

            // see:
            //   - FormulaEngineRuleFlagMapping.cs
            //   - PropSheetUtil2.GetRuleFlagOptionIds
            // 
            //   Given property definitions that affect RuleFlag, we:
            //    1. Build formulas for this RuleFlag rule, and
            //    2. Build formulas that *ensure* an output for each RuleFlag option exists, so that the RuleEngine will know it can
            //         uses these outputs if they occur
            //    3. Define formula usages for RuleFlag formula props
            Spew.WriteLine(() => propSheetPropertyLines());

            // get all fields that can affect RuleFlag and get output props for them
            IEnumerable<(string, string)> affectsRuleFlagProps =
                PropSheetUtil2.EnumPropSheetProperties(propSheet)

                .Where(x => propSheet.HasFlag(x.Item1, PropSheetFlag.AffectsRuleFlag)         // affects RuleFlag
                    && propSheet.HasFlag(x.Item1, PropSheetFlag.Calc)         // remove this condition to add LDC-based formulas to __RuleFlag__/{optionId}/* properties
                )
                .Select(x => (x.Item2.Item2, x.Item3));

            // debug
            Spew.WriteLine(() =>
            {
                // The query is copied to a list here so the trace count and listing come from one
                // enumeration; the returned sequence stays lazy.
                var affectsRuleFlagPropsCached = affectsRuleFlagProps.ToList();
                return $"## [{sseriesId}] getRuleFlagCalcProps - returning: ({affectsRuleFlagPropsCached.Count}):  {string.Join(", ", affectsRuleFlagPropsCached.Select(x => x.Item1 + "." + x.Item2))}";
            });

            return affectsRuleFlagProps;

            IEnumerable<string> propSheetPropertyLines()
            {
                var properties = PropSheetUtil2.EnumPropSheetProperties(propSheet).ToList();

                yield return $"## [{sseriesId}] EnumPropSheetProperties - returned: ({properties.Count})";

                foreach (var property in properties)
                {
                    int row = property.Item1;

                    // The trailing marks show "A" when the RuleFlag flag is set and "C" when the
                    // second flag is set, "-" otherwise.
                    yield return string.Format("## row:{0:000} [{1,-30}.{2,-30}] : {3}{4}",
                        row,
                        property.Item2.Item2,
                        property.Item3,
                        propSheet.HasFlag(row, PropSheetFlag.AffectsRuleFlag) ? "A" : "-",
                        propSheet.HasFlag(row, PropSheetFlag.Calc) ? "C" : "-");
                }
            }
        }
        
        private static IEnumerable<(string, string)> getRuleFlagCalcPropFormulaIds(CalcEngineFormulaCache formulaCache, IEnumerable<PropertyReference> affectsRuleFlagProps)
        {
            // HACK: find formula for (catId:propId) *if any*
            var affectsRuleFlagPropToFormulaId =
                from p in affectsRuleFlagProps
                select (p.CategoryKey, getFormulaId(formulaCache, p.CategoryKey, p.PropertyKey));

            return affectsRuleFlagPropToFormulaId;
        }

        private static string getFormulaId(CalcEngineFormulaCache formulaCache, string catId, string propId)
        {
            var ids = from u in formulaCache.FormulaUsages
                      where StringExt.AreEqual(u.CatId, catId) && StringExt.AreEqual(u.PropId, propId)
                      select u.FormulaId;

            // Returns the first matching formula id, or null when the property has no formula
            // usage.
            string id = ids.FirstOrDefault();

            return id;
        }

        /// <summary>
        /// Get string array from `strings`, transformed by `transformFunc`.
        /// Returns a caption line telling whether all transformed strings are equal, then each transformed string with its index.
        /// </summary>
        internal static IEnumerable<string> compareStrings(string caption, string[] strings, Func<string, string> transformFunc)
        {
            // Transforming once up front lets the equality check and the listing use the same
            // strings.
            string[] transformed = strings.Select(transformFunc).ToArray();

            yield return $"{caption}: (" + (transformed.AllEqual(StringComparer.InvariantCulture) ? "" : "not ") + "all equal)";

            foreach (var x in transformed.Indexed())
            {
                var index = x.Item1;
                var text = x.Item2;

                // Indices are printed with two digits, matching the "=*NN" tags in the usage
                // listing so each line pairs with its usage.
                yield return string.Format(" =*{0:00}:  {1}", index, text);
            }
        }
    }
}
