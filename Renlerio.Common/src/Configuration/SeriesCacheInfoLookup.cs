/*
 * Holds per-series cache settings built from configuration. A lookup keeps series entries plus a
 * global entry; each series entry keeps its flags, backfill size and model entries; and each model
 * entry ties a model to a price list id. All lookups scan their lists in insertion order.
 */
using System.Collections.Generic;
using System.Linq;
using Renlerio.Common.Utility;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.Core.Utility;

namespace Renlerio.Common.Configuration
{
	public sealed class SeriesCacheInfoLookup
	{
		#region Series Cache Settings Constants

		public const int DefaultInitialCacheSize = 1;
		public const int MinBackfillCacheSize = 0;
		public const int MaxBackfillCacheSize = 1024;
		public const bool DefaultCachePreload = false;
		public const bool DefaultCacheDisabled = false;
		public const bool DefaultAutoFillCache = false;

		#endregion

		private readonly List<SeriesCacheInfo> _list = new List<SeriesCacheInfo>();
		private readonly SeriesCacheInfo _global;

		internal SeriesCacheInfoLookup(SeriesCacheInfo global)
		{
			_global = global;
		}

		internal void Add(SeriesCacheInfo sci)
		{
			_list.Add(sci);
		}

		public IEnumerable<SeriesCacheInfo> EnumItems()
		{
			return _list;
		}

		public SeriesCacheInfo Get(SeriesIdentifier seriesId)
		{
			// The first entry with a matching series id wins. An unknown series gets a new entry
			// carrying the global flags and size but the requested id.
			return _list.FirstOrDefault(x => x.SeriesId.SeriesId.AreEqual(seriesId.SeriesId)) ?? _global.CloneFor(seriesId);
		}

		public SeriesCacheInfo Global { get { return _global; } }
	}

	public sealed class SeriesCacheInfo
	{
		private readonly List<ModelCacheInfo> _models = new List<ModelCacheInfo>();

		internal SeriesCacheInfo(SeriesIdentifier seriesId, bool preload, bool disabled, bool autoFill, int initialCacheSize)
		{
			SeriesId = seriesId;
			Preload = preload;
			Disabled = disabled;
			AutoFill = autoFill;
			// The requested size is passed through ToRange with the bounds 0 and 1024 before being
			// stored.
			BackfillSize = initialCacheSize.ToRange(SeriesCacheInfoLookup.MinBackfillCacheSize, SeriesCacheInfoLookup.MaxBackfillCacheSize);
		}

		internal void AddModel(ModelCacheInfo sci)
		{
			_models.Add(sci);
		}

		public IEnumerable<ModelCacheInfo> EnumModels()
		{
			return _models;
		}

		public ModelCacheInfo GetModel(ModelIdentifier modelId)
		{
			// Both the series id and the model id must match; returns null when no model entry
			// does.
			return _models.FirstOrDefault(x => x.ModelId.SeriesId.AreEqual(modelId.SeriesId) && x.ModelId.ModelId.AreEqual(modelId.ModelId));
		}

		public SeriesIdentifier SeriesId { get; private set; }
		public bool Preload { get; private set; }
		public bool Disabled { get; private set; }
		public bool AutoFill { get; private set; }
		public int BackfillSize { get; private set; }

		internal SeriesCacheInfo CloneFor(SeriesIdentifier seriesId)
		{
			// Model entries are not copied, so GetModel on a clone always returns null.
			return new SeriesCacheInfo(seriesId, Preload, Disabled, AutoFill, BackfillSize);
		}
	}

	public sealed class ModelCacheInfo
	{
		internal ModelCacheInfo(ModelIdentifier modelId, int priceListId, bool preload)
		{
			ModelId = modelId;
			PriceListId = priceListId;
			Preload = preload;
		}

		public ModelIdentifier ModelId { get; private set; }
		public int PriceListId { get; private set; }
		public bool Preload { get; private set; }
	}
}
