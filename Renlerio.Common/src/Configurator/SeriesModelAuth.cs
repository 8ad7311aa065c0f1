using System;
using System.Collections.Generic;
using System.Linq;
using Renlerio.Common.DAL.Interfaces;
using Renlerio.Common.DAL.Models;
using Renlerio.Common.DAL.Services;
using Renlerio.Common.DataAccess;

namespace Renlerio.Common.Configurator
{
    /// <summary>
    /// The series and models the given securables may configure, read once from the published
    /// authorization tables. Where no authorization rows are published, everything is allowed.
    /// </summary>
    public sealed class SeriesModelAuth
    {
        /// <summary>
        /// The built-in securable every user belongs to: the default-user type with internal id 0.
        /// </summary>
        public const string AllUsersIntObjId = "0";
        public static readonly string AllUsersSecTypeIdStr = ((int)SecurableTypeId.DefaultUser).ToString();

        private readonly IEnumerable<TypedSecurableId> _securables;
        private readonly DataCollationOrder _collation;
        private readonly ISeriesInfoDataService _dataService;
        private Dictionary<string, AccessItem> _access;

        public SeriesModelAuth(IEnumerable<TypedSecurableId> securables, DataCollationOrder collation)
            : this(securables, collation, new SeriesInfoDataService())
        {
        }

        internal SeriesModelAuth(IEnumerable<TypedSecurableId> securables, DataCollationOrder collation, ISeriesInfoDataService dataService)
        {
            _securables = securables?.ToList() ?? new List<TypedSecurableId>();
            _collation = collation ?? DataCollationOrder.Unspecified;
            _dataService = dataService;
        }

        private Dictionary<string, AccessItem> access
        {
            get
            {
                if (_access == null)
                {
                    // Ids are "Series" for a series row and "Series.Model" for a model row; a row
                    // found in several publish sets grants access if any of them does.
                    var access = new Dictionary<string, AccessItem>(StringComparer.OrdinalIgnoreCase);
                    foreach (var item in _dataService.GetSeriesModelAccess(_securables, _collation, AllUsersIntObjId, AllUsersSecTypeIdStr))
                    {
                        if (access.TryGetValue(item.Id, out var existing)) existing.HasAccess |= item.HasAccess;
                        else access.Add(item.Id, item);
                    }
                    _access = access;
                }
                return _access;
            }
        }

        /// <summary> True when the authorization tables restrict anything at all. </summary>
        public bool IsRestricted => access.Count > 0;

        /// <summary>
        /// A series is allowed by its own row, or, without one, when any of its models is allowed.
        /// </summary>
        public bool IsSeriesAllowed(string seriesId)
        {
            if (!IsRestricted) return true;
            if (access.TryGetValue(seriesId, out var item)) return item.HasAccess;
            return access.Values.Any(x => x.IsModel && x.HasAccess && string.Equals(x.SeriesId, seriesId, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// A model is allowed by its own row, or, without one, by its series' row.
        /// </summary>
        public bool IsModelAllowed(string seriesId, string modelId)
        {
            if (!IsRestricted) return true;
            if (access.TryGetValue(seriesId + "." + modelId, out var item)) return item.HasAccess;
            return access.TryGetValue(seriesId, out var series) && series.HasAccess;
        }
    }
}
