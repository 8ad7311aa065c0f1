/*
 * Loads formula usage records for the calc engine, with each query scoped to a publish set and
 * model; the match, lookup and field property queries also need a series id. Each method returns
 * one DTO type for one kind of usage: general formulas, category state, property state, error,
 * runtime list and runtime category formulas.
 */
using System.Collections.Generic;
using Renlerio.MPC.Common.DAL.Models;

namespace Renlerio.MPC.Common.DAL.Interfaces
{
    public interface ICalcEngineFormulaDataService
    {
        /// <summary>
        /// Only usages of the given formula ids are requested, unlike the other queries here.
        /// </summary>
        IEnumerable<CalcEngineFormulaUsageDto> GetFormulaUsages(int publishSetId, string modelId, IEnumerable<string> formulaIds);

        IEnumerable<CalcEngineCatStateFormulaUsageDto> GetCategoryStateFormulaUsages(int publishSetId, string modelId);

        IEnumerable<CalcEnginePropStateFormulaUsageDto> GetPropertyStateFormulaUsages(int publishSetId, string modelId);

        IEnumerable<CalcEngineErrorFormulaUsageDto> GetErrorFormulaUsages(int publishSetId, string modelId);

        IEnumerable<CalcEngineMatchPropFormulaUsageDto> GetMatchPropertyFormulaUsages(int publishSetId, string seriesId, string modelId);

        IEnumerable<CalcEngineLookupPropFormulaUsageDto> GetLookupPropertyFormulaUsages(int publishSetId, string seriesId, string modelId);

        IEnumerable<CalcEngineFieldPropFormulaUsageDto> GetFieldPropertyFormulaUsages(int publishSetId, string seriesId, string modelId);

        IEnumerable<CalcEngineRuntimeListFormulaUsageDto> GetRuntimeListFormulaUsages(int publishSetId, string modelId);

        IEnumerable<CalcEngineRuntimeCatFormulaUsageDto> GetRuntimeCategoryFormulaUsages(int publishSetId, string modelId);
    }
}
