using System.Collections.Generic;
using System.Linq;
using Renlerio.Common.DataAccess;
using Renlerio.MPC.Common.DAL.Interfaces;
using Renlerio.MPC.Common.DAL.Models;

namespace Renlerio.MPC.Common.DAL.Services
{
    /// <summary>
    /// Reads the formulas of a model's series from CT_Formula, each joined to where it is used
    /// (CT_CatProp sources and state/error formulas, CT_SeriesCat category state formulas and runtime
    /// lists, CT_ListMaster runtime-list formulas).
    /// </summary>
    public class CalcEngineFormulaDataService : ICalcEngineFormulaDataService
    {
        /// <summary> The categories of the model's series (m: CT_Model, sc: CT_SeriesCat). </summary>
        private const string ModelCategories = @"
FROM   dbo.CT_Model m
       INNER JOIN dbo.CT_SeriesCat sc
          ON  sc.PublishSetID = m.PublishSetID
          AND sc.SeriesID = m.SeriesID";

        private const string ModelFilter = @"
WHERE  m.PublishSetID = @publishSetId
  AND  m.ModelID = @modelId";

        private static ParameterList modelParameters(int publishSetId, string modelId) =>
            new ParameterList { { "@publishSetId", publishSetId }, { "@modelId", modelId } };

        private static ParameterList seriesModelParameters(int publishSetId, string seriesId, string modelId) =>
            new ParameterList { { "@publishSetId", publishSetId }, { "@seriesId", seriesId }, { "@modelId", modelId } };

        /// <summary>
        /// The non-runtime formulas that are the source of a property of an option of the model,
        /// and the formulas listed in <paramref name="formulaIds"/> (the engine's rule formulas)
        /// wherever they are used.
        /// </summary>
        public IEnumerable<CalcEngineFormulaUsageDto> GetFormulaUsages(int publishSetId, string modelId, IEnumerable<string> formulaIds)
        {
            var parameters = modelParameters(publishSetId, modelId);
            var ids = (formulaIds ?? Enumerable.Empty<string>()).ToList();
            for (var i = 0; i < ids.Count; i++)
                parameters.Add("@f" + i, ids[i]);
            var inFormulaIds = ids.Count > 0 ? $"OR f.FormulaID IN ({string.Join(", ", ids.Select((_, i) => "@f" + i))})" : string.Empty;

            var sql = $@"
SELECT DISTINCT f.FormulaID, f.FormulaType, CAST(f.Formula AS NVARCHAR(MAX)), o.OptionID, cp.PropID, cp.CatID
FROM   dbo.CT_Formula f
       LEFT OUTER JOIN dbo.CT_CatProp cp
          ON  cp.PublishSetID = f.PublishSetID
          AND cp.[Source] = N'Formula'
          AND cp.V1 = f.FormulaID
       LEFT OUTER JOIN dbo.CT_Option o
          ON  o.PublishSetID = cp.PublishSetID
          AND o.CatID = cp.CatID
       LEFT OUTER JOIN dbo.CT_ModelOption mo
          ON  mo.PublishSetID = o.PublishSetID
          AND mo.OptionID = o.OptionID
WHERE  f.PublishSetID = @publishSetId
  AND  f.RuntimeType IS NULL
  AND  (mo.ModelID = @modelId {inFormulaIds})";

            return Data.GetDataRows(sql, parameters, dr => new CalcEngineFormulaUsageDto
            {
                FormulaId = dr.GetString(0),
                FormulaType = dr.GetString(1),
                FormulaText = dr.StringOrNull(2),
                OptionId = dr.StringOrNull(3),
                PropId = dr.StringOrNull(4),
                CategoryId = dr.StringOrNull(5)
            });
        }

        public IEnumerable<CalcEngineCatStateFormulaUsageDto> GetCategoryStateFormulaUsages(int publishSetId, string modelId)
        {
            const string sql = @"
SELECT sc.CatID, f.FormulaID, f.FormulaType, CAST(f.Formula AS NVARCHAR(MAX))" + ModelCategories + @"
       INNER JOIN dbo.CT_Formula f
          ON  f.PublishSetID = sc.PublishSetID
          AND f.FormulaID = sc.CatStateFormula" + ModelFilter;

            return Data.GetDataRows(sql, modelParameters(publishSetId, modelId), dr => new CalcEngineCatStateFormulaUsageDto
            {
                CategoryId = dr.GetString(0),
                FormulaId = dr.GetString(1),
                FormulaType = dr.GetString(2),
                FormulaText = dr.StringOrNull(3)
            });
        }

        /// <summary> The hide formulas of the properties of the model's categories; runtime formulas excluded. </summary>
        public IEnumerable<CalcEnginePropStateFormulaUsageDto> GetPropertyStateFormulaUsages(int publishSetId, string modelId) =>
            Data.GetDataRows(propertyFormulaSql("HideFormula"), modelParameters(publishSetId, modelId), dr => new CalcEnginePropStateFormulaUsageDto
            {
                PropId = dr.GetString(0),
                FormulaId = dr.GetString(1),
                FormulaType = dr.GetString(2),
                FormulaText = dr.StringOrNull(3)
            });

        /// <summary> The error formulas of the properties of the model's categories; runtime formulas excluded. </summary>
        public IEnumerable<CalcEngineErrorFormulaUsageDto> GetErrorFormulaUsages(int publishSetId, string modelId) =>
            Data.GetDataRows(propertyFormulaSql("ErrorFormula"), modelParameters(publishSetId, modelId), dr => new CalcEngineErrorFormulaUsageDto
            {
                PropId = dr.GetString(0),
                FormulaId = dr.GetString(1),
                FormulaType = dr.GetString(2),
                FormulaText = dr.StringOrNull(3)
            });

        /// <summary> <paramref name="formulaColumn"/> is HideFormula or ErrorFormula (never user input). </summary>
        private static string propertyFormulaSql(string formulaColumn) => @"
SELECT DISTINCT cp.PropID, f.FormulaID, f.FormulaType, CAST(f.Formula AS NVARCHAR(MAX))" + ModelCategories + $@"
       INNER JOIN dbo.CT_CatProp cp
          ON  cp.PublishSetID = sc.PublishSetID
          AND cp.CatID = sc.CatID
       INNER JOIN dbo.CT_Formula f
          ON  f.PublishSetID = cp.PublishSetID
          AND f.FormulaID = cp.{formulaColumn}
          AND f.RuntimeType IS NULL" + ModelFilter;

        /// <summary>
        /// The properties of the series' categories whose source is a property of their own or
        /// another category (Source 'Match', V1) or a lookup table field (Source 'Lookup', table V1,
        /// field V2) or a runtime field (Source 'Field'), with the property's data type.
        /// </summary>
        private static string sourcePropertySql(string source) => $@"
SELECT cp.CatID, cp.PropID, p.TypeData, cp.V1, cp.V2" + ModelCategories + $@"
       INNER JOIN dbo.CT_CatProp cp
          ON  cp.PublishSetID = sc.PublishSetID
          AND cp.CatID = sc.CatID
          AND cp.[Source] = N'{source}'
       INNER JOIN dbo.CT_Property p
          ON  p.PublishSetID = cp.PublishSetID
          AND p.PropID = cp.PropID" + ModelFilter + @"
  AND  m.SeriesID = @seriesId";

        public IEnumerable<CalcEngineMatchPropFormulaUsageDto> GetMatchPropertyFormulaUsages(int publishSetId, string seriesId, string modelId) =>
            Data.GetDataRows(sourcePropertySql("Match"), seriesModelParameters(publishSetId, seriesId, modelId), dr => new CalcEngineMatchPropFormulaUsageDto
            {
                CategoryId = dr.GetString(0),
                PropId = dr.GetString(1),
                FormulaType = dr.StringOrNull(2),
                MatchPropRef = dr.StringOrNull(3)
            });

        public IEnumerable<CalcEngineLookupPropFormulaUsageDto> GetLookupPropertyFormulaUsages(int publishSetId, string seriesId, string modelId) =>
            Data.GetDataRows(sourcePropertySql("Lookup"), seriesModelParameters(publishSetId, seriesId, modelId), dr => new CalcEngineLookupPropFormulaUsageDto
            {
                CategoryId = dr.GetString(0),
                PropId = dr.GetString(1),
                FormulaType = dr.StringOrNull(2),
                LookupTableName = dr.StringOrNull(3),
                LookupFieldName = dr.StringOrNull(4)
            });

        public IEnumerable<CalcEngineFieldPropFormulaUsageDto> GetFieldPropertyFormulaUsages(int publishSetId, string seriesId, string modelId) =>
            Data.GetDataRows(sourcePropertySql("Field"), seriesModelParameters(publishSetId, seriesId, modelId), dr => new CalcEngineFieldPropFormulaUsageDto
            {
                CategoryId = dr.GetString(0),
                PropId = dr.GetString(1),
                FormulaType = dr.StringOrNull(2)
            });

        /// <summary>
        /// For each property of the model's categories that draws from a runtime list refreshed on
        /// select, that list's runtime-list formula (RuntimeType 'L').
        /// </summary>
        public IEnumerable<CalcEngineRuntimeListFormulaUsageDto> GetRuntimeListFormulaUsages(int publishSetId, string modelId)
        {
            const string sql = @"
SELECT DISTINCT cp.CatID, cp.PropID, f.FormulaID, f.FormulaType, CAST(f.Formula AS NVARCHAR(MAX))" + ModelCategories + @"
       INNER JOIN dbo.CT_CatProp cp
          ON  cp.PublishSetID = sc.PublishSetID
          AND cp.CatID = sc.CatID
          AND cp.[Source] = N'List'
       INNER JOIN dbo.CT_ListMaster l
          ON  l.PublishSetID = cp.PublishSetID
          AND l.ListID = cp.V1
          AND l.SourceType = @sourceType
          AND l.RefreshType = @refreshType
       INNER JOIN dbo.CT_Formula f
          ON  f.PublishSetID = l.PublishSetID
          AND f.FormulaID = l.[Source]
          AND f.RuntimeType = N'L'" + ModelFilter;

            var parameters = modelParameters(publishSetId, modelId);
            parameters.Add("@sourceType", (int)ListSourceType.Runtime);
            parameters.Add("@refreshType", (int)ListRefreshType.OnSelect);
            return Data.GetDataRows(sql, parameters, dr => new CalcEngineRuntimeListFormulaUsageDto
            {
                CatId = dr.GetString(0),
                PropId = dr.GetString(1),
                FormulaId = dr.GetString(2),
                FormulaType = dr.GetString(3),
                FormulaText = dr.StringOrNull(4)
            });
        }

        /// <summary> For each runtime category of the model's series, the formula of its runtime list. </summary>
        public IEnumerable<CalcEngineRuntimeCatFormulaUsageDto> GetRuntimeCategoryFormulaUsages(int publishSetId, string modelId)
        {
            const string sql = @"
SELECT sc.CatID, f.FormulaID, f.FormulaType, CAST(f.Formula AS NVARCHAR(MAX))" + ModelCategories + @"
       INNER JOIN dbo.CT_ListMaster l
          ON  l.PublishSetID = sc.PublishSetID
          AND l.ListID = sc.RuntimeList
          AND l.SourceType = @sourceType
       INNER JOIN dbo.CT_Formula f
          ON  f.PublishSetID = l.PublishSetID
          AND f.FormulaID = l.[Source]" + ModelFilter + @"
  AND  sc.RuntimeType IS NOT NULL AND sc.RuntimeType <> ''";

            var parameters = modelParameters(publishSetId, modelId);
            parameters.Add("@sourceType", (int)ListSourceType.Runtime);
            return Data.GetDataRows(sql, parameters, dr => new CalcEngineRuntimeCatFormulaUsageDto
            {
                CategoryId = dr.GetString(0),
                FormulaId = dr.GetString(1),
                FormulaType = dr.GetString(2),
                FormulaText = dr.StringOrNull(3)
            });
        }
    }
}
