using System;
using System.Collections.Generic;
using System.Linq;
using Renlerio.Common.DataAccess;
using Renlerio.Common.DAL.Interfaces;
using Renlerio.Common.DAL.Services;
using Renlerio.MPC.Common.StateManagement;

namespace Renlerio.Common.Configurator
{
    /// <summary>
    /// The series and models a configuration may use: the published series and models, narrowed
    /// by the series the system permits (visible, of the context's nest type and host type), by the
    /// session's series/model constraints and by the securables' authorization.
    /// </summary>
    public sealed class EffectiveSeriesModelConstraints
    {
        private const string BaseModelVariantId = "(Base Model)";

        private static readonly IEffectiveSeriesModelConstraintsDataService _dataService = new EffectiveSeriesModelConstraintsDataService();

        private readonly SeriesModelConstraints _constraints;
        private readonly SeriesModelAuth _auth;
        private HashSet<string> _systemPermittedSeries;
        private List<string> _allowedSeries;
        private readonly Dictionary<string, List<string>> _allowedModels = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);

        public EffectiveSeriesModelConstraints(SeriesModelConstraints constraints, SeriesModelAuth auth, string dealerId, bool isChildContext)
        {
            _constraints = constraints ?? new SeriesModelConstraints();
            _auth = auth;
            DealerId = dealerId;
            IsChildContext = isChildContext;
        }

        /// <summary> The host's dealer field the constraints were resolved for (empty for ERP hosts). </summary>
        public string DealerId { get; }

        /// <summary> True when the constraints apply to a child configuration. </summary>
        public bool IsChildContext { get; }

        /// <summary> Series that are not hidden and fit the context's nest type and the host type (DealerId). </summary>
        private HashSet<string> systemPermittedSeries => _systemPermittedSeries ?? (_systemPermittedSeries =
            new HashSet<string>(_dataService.GetSystemPermittedSeries(DealerId, IsChildContext), StringComparer.OrdinalIgnoreCase));

        public bool IsSeriesAllowed(string seriesId)
        {
            return !string.IsNullOrEmpty(seriesId) && systemPermittedSeries.Contains(seriesId) && _constraints.IsAllowed(seriesId) && (_auth == null || _auth.IsSeriesAllowed(seriesId));
        }

        public bool IsModelAllowed(string seriesId, string modelId)
        {
            return !string.IsNullOrEmpty(seriesId) && !string.IsNullOrEmpty(modelId)
                   && _constraints.IsAllowed(seriesId, modelId) && (_auth == null || _auth.IsModelAllowed(seriesId, modelId));
        }

        /// <summary>
        /// Published series, in publish-set order, that are allowed and have at least one allowed model.
        /// </summary>
        private List<string> allowedSeries
        {
            get
            {
                if (_allowedSeries == null)
                {
                    _allowedSeries = IdentifiersUtil.GetAllPublishSetsFromCache()
                        .SelectMany(ps => IdentifiersUtil.GetAllSeriesFromCache(ps.PublishSetId))
                        .Select(s => s.SeriesId)
                        .Distinct(StringComparer.OrdinalIgnoreCase)
                        .Where(s => IsSeriesAllowed(s) && allowedModels(s).Count > 0)
                        .ToList();
                }
                return _allowedSeries;
            }
        }

        private List<string> allowedModels(string seriesId)
        {
            if (!_allowedModels.TryGetValue(seriesId, out var models))
            {
                models = IdentifiersUtil.GetAllModelsFromCache(seriesId)
                    .Select(m => m.ModelId)
                    .Where(m => IsModelAllowed(seriesId, m))
                    .ToList();
                _allowedModels.Add(seriesId, models);
            }
            return models;
        }

        public int GetSeriesCount() => allowedSeries.Count;

        public string GetFirstSeries() => allowedSeries.FirstOrDefault();

        public int GetModelCount(string seriesId) => IsSeriesAllowed(seriesId) ? allowedModels(seriesId).Count : 0;

        /// <summary>
        /// Allowed models of the series that are shown on the date and that the price list offers
        /// (a base model without a price-list row counts as offered).
        /// </summary>
        private List<string> getModelsByPriceList(string seriesId, int priceListId, DateTime date)
        {
            var parameters = new ParameterList();
            parameters.Add("@seriesID", seriesId);
            parameters.Add("@priceListID", priceListId);
            parameters.Add("@configDate", date);
            parameters.Add("@baseModel", BaseModelVariantId);

            return Data.GetDataRows(
                    "SELECT DISTINCT m.ModelID FROM dbo.CT_Model m " +
                    "LEFT OUTER JOIN dbo.CT_PriceListModel plm ON plm.PublishSetID = m.PublishSetID AND plm.PriceListID = @priceListID AND " +
                        "plm.SeriesID = m.SeriesID AND plm.ModelID = m.ModelID AND plm.ModelVariantID = @baseModel " +
                    "WHERE m.SeriesID = @seriesID AND m.Hide = 0 " +
                        "AND (m.StartDate IS NULL OR @configDate >= m.StartDate) AND (m.EndDate IS NULL OR @configDate <= m.EndDate) " +
                        "AND ISNULL(plm.IsDefaultModelForPriceList, 1) = 1",
                    parameters, dr => dr.GetString(0))
                .Where(m => IsModelAllowed(seriesId, m))
                .ToList();
        }

        /// <summary> Allowed models and their variants that the price list offers on the date. </summary>
        public int GetModelCountByPriceList(string seriesId, int priceListId, DateTime date)
        {
            return IsSeriesAllowed(seriesId) ? _dataService.GetModelCountByPriceList(seriesId, priceListId, date, new HashSet<string>(allowedModels(seriesId))) : 0;
        }

        /// <summary> Variants of the model that are shown on the date. </summary>
        public int GetModelVariantCount(int publishSetId, string seriesId, string modelId, DateTime date)
        {
            return IsModelAllowed(seriesId, modelId) ? _dataService.GetModelVariantCount(publishSetId, seriesId, modelId, date) : 0;
        }

        public bool TryGetModelConstraint(string seriesId, string modelId, out ModelConstraint constraint)
        {
            constraint = IsModelAllowed(seriesId, modelId) ? (_constraints.GetModelConstraint(seriesId, modelId) ?? new ModelConstraint(modelId)) : null;
            return constraint != null;
        }

        /// <summary>
        /// The series' single allowed model (for the price list and date when restricted by price
        /// list); false when there is none or more than one.
        /// </summary>
        public bool TryGetOnlyModelConstraint(string seriesId, int priceListId, DateTime date, bool restrictByPriceList, out ModelConstraint constraint)
        {
            var models = !IsSeriesAllowed(seriesId) ? new List<string>()
                : restrictByPriceList ? getModelsByPriceList(seriesId, priceListId, date) : allowedModels(seriesId);
            constraint = models.Count == 1 ? new ModelConstraint(models[0]) : null;
            return constraint != null;
        }

        /// <summary> True when exactly one series with exactly one model is allowed. </summary>
        public bool TryGetOnlySeriesModel(out string seriesId, out string modelId)
        {
            seriesId = null;
            modelId = null;
            if (GetSeriesCount() != 1) return false;

            var models = allowedModels(allowedSeries[0]);
            if (models.Count != 1) return false;

            seriesId = allowedSeries[0];
            modelId = models[0];
            return true;
        }

        private static string sqlList(IEnumerable<string> values)
        {
            var list = values.Select(v => "N'" + v.Replace("'", "''") + "'").ToList();
            return list.Count == 0 ? null : string.Join(", ", list);
        }

        /// <summary>
        /// "[column] IN (...)" over the allowed series (over every series the system permits when
        /// nothing else narrows them), or "1 = 0" when none is allowed. The series page qualifies
        /// the bracketed column with its table alias.
        /// </summary>
        public string GetSeriesWhereClause(string columnName)
        {
            var list = sqlList(_constraints.IsUnconstrained && (_auth == null || !_auth.IsRestricted) ? systemPermittedSeries : allowedSeries);
            return list == null ? "1 = 0" : $"[{columnName}] IN ({list})";
        }

        /// <summary>
        /// "alias.column IN (...)" over the series' allowed models, or null when every published
        /// model of the series is allowed.
        /// </summary>
        public string GetModelWhereClause(string seriesId, string alias, string columnName)
        {
            var all = IdentifiersUtil.GetAllModelsFromCache(seriesId).Select(m => m.ModelId).ToList();
            var allowed = IsSeriesAllowed(seriesId) ? allowedModels(seriesId) : new List<string>();
            if (allowed.Count == all.Count) return null;
            var list = sqlList(allowed);
            return list == null ? "1 = 0" : $"{alias}.{columnName} IN ({list})";
        }

        /// <summary>
        /// Restricts variant rows to the allowed models and, for a model whose constraint lists
        /// variants, to those variants; null when nothing is restricted.
        /// </summary>
        public string GetModelVariantWhereClause(string seriesId, string alias, string columnName)
        {
            var modelClause = GetModelWhereClause(seriesId, alias, "ModelID");
            var variantClauses = allowedModels(seriesId)
                .Select(m => TryGetModelConstraint(seriesId, m, out var mc) ? mc : null)
                .Where(mc => mc != null && mc.AreModelVariantsConstrained)
                .Select(mc => $"({alias}.ModelID <> N'{mc.ModelId.Replace("'", "''")}' OR {alias}.{columnName} IN ({sqlList(mc.ModelVariants)}))")
                .ToList();
            if (modelClause != null) variantClauses.Insert(0, modelClause);
            return variantClauses.Count == 0 ? null : string.Join(" AND ", variantClauses);
        }

        /// <summary> Allowed models whose base model is excluded, leaving only their variants. </summary>
        public IEnumerable<string> GetExcludedBaseModels(string seriesId)
        {
            return allowedModels(seriesId)
                .Select(m => TryGetModelConstraint(seriesId, m, out var mc) ? mc : null)
                .Where(mc => mc != null && !mc.IncludeBaseModel)
                .Select(mc => mc.ModelId);
        }

        public override string ToString()
        {
            return _constraints + (IsChildContext ? "&child" : string.Empty) + (string.IsNullOrEmpty(DealerId) ? string.Empty : "&dealer=" + DealerId);
        }
    }
}
