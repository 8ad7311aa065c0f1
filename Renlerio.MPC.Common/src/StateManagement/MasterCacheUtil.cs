/*
 * Static entry point to the master cache: each method forwards to MasterCache, or to a global
 * object fetched by key and cast to its concrete type. Identifier-based lookups return null for a
 * null or unresolved identifier without touching the cache. The series, publish set, configurable
 * entity and formula lookups catch any exception, log it and return null, so callers must treat
 * null as either missing or failed. Language-specific lookups take their culture from the
 * identifier unless one is passed in.
 */
using Renlerio.Common;
using Renlerio.Common.Configuration;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.MPC.Common.Imaging;
using Renlerio.MPC.Common.Integration.ConfigurableEntities;
using Renlerio.Core.Utility;
using Renlerio.Common.Utility;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using Renlerio.MPC.Common.Configurator;
using Renlerio.MPC.Common.Integration;

namespace Renlerio.MPC.Common.StateManagement
{
	public static class MasterCacheUtil
	{
		public static void BackfillCaches()
		{
			MasterCache.BackfillPropSheetCaches(false);
		}

		public static void PreloadModelCaches(CancellationToken token)
		{
			MasterCache.PreloadModelCaches(token);
		}

        /// <summary>
        /// The cast throws InvalidCastException if the Formats entry is not a GlobalFormats. The
        /// call is not inside a try, so unlike the lookups below it does not turn a failure into
        /// null.
        /// </summary>
        public static IEnumerable<CultureInfo> PropertyFormattingCultures()
			=> ((GlobalFormats)MasterCache.Global(GlobalCacheKey.Formats)).Cultures();

		/// <summary>
		/// The culture is resolved from the identifier itself, and the out value of that resolution
		/// is discarded.
		/// </summary>
		public static MasterPropertySet GetProperties(IPublishSetIdentifier publishSetIdentifier)
			=> publishSetIdentifier == null || publishSetIdentifier.Unresolved ? null : MasterCache.GetPropertySet(publishSetIdentifier, LocalizationHelper.GetLanguageCulture(publishSetIdentifier, out _));

		public static string GetCachedGridLayout(ITemplateIdentifier templateIdentifier, Func<string> initializer)
			=> templateIdentifier == null || templateIdentifier.Unresolved ? null : MasterCache.GetCachedGridLayout(templateIdentifier, LocalizationHelper.GetLanguageCulture(templateIdentifier, out _), initializer);

		public static ImagingManager GetImagingManager(IPublishSetIdentifier publishSetIdentifier)
			=>  publishSetIdentifier == null || publishSetIdentifier.Unresolved ? null : MasterCache.GetImagingManager(publishSetIdentifier);

		public static TooltipCache GetTooltips(IPublishSetIdentifier publishSetIdentifier)
			=> publishSetIdentifier == null || publishSetIdentifier.Unresolved ? null : MasterCache.GetTooltipCache(publishSetIdentifier);

		public static ObjectLinkCache GetObjectLinks(IPublishSetIdentifier publishSetIdentifier)
			=> publishSetIdentifier == null || publishSetIdentifier.Unresolved ? null : MasterCache.GetObjectLinkCache(publishSetIdentifier);

		public static SeriesInfo GetSeriesInfo(string seriesId, CultureInfo language = null)
		{
			try
			{
				var id =  IdentifiersUtil.GetSeriesFromCache(seriesId);
                // An explicit language wins; otherwise the culture resolved for the series
                // identifier is used, so GetSeriesInfo(id) and GetSeriesInfo(id, null) behave the
                // same.
                return MasterCache.GetSeriesInfo(id, language ?? LocalizationHelper.GetLanguageCulture(id, out var _));
			}
			catch (Exception e) { Log.WriteException(e); return null; }
		}

        public static PublishSetInfo GetPublishSetInfo(IPublishSetIdentifier pubSetId)
        {
            try
            {
                return ((GlobalPublishSets)MasterCache.Global(GlobalCacheKey.PublishSets)).PublishSet(pubSetId);
            }
            catch (Exception e)
            {
                Log.WriteException(e);
                return null;
            }
        }

        public static IEnumerable<PublishSetInfo> GetPublishSets()
        {
            try
            {
                return ((GlobalPublishSets)MasterCache.Global(GlobalCacheKey.PublishSets)).PublishSets();
            }
            catch (Exception e)
            {
                Log.WriteException(e);
                return null;
            }                
        }

        public static IConfigurableEntity GetConfigurableEntity(string integrationType, string headerType)
        {
            try
            {
                return ((ConfigurableEntityMetadataCache)MasterCache.Global(GlobalCacheKey.ConfigurableEntities))
                    .GetConfigurableEntity(integrationType, headerType); ;
            }
            catch (Exception e)
            {
                Log.WriteException(e);
                return null;
            }
        }

        /// <summary>
        /// Each formula helper from here down asks MasterCache for the model's formula cache on
        /// every call. A failure there or in the lookup itself is logged and turned into null.
        /// </summary>
        public static DiagFormula GetFormula(ModelIdentifier modelId, string formulaId)
		{
			try
			{
				return MasterCache.GetFormulaCache(modelId).GetFormula(formulaId);
			}
			catch (Exception e)
			{
				Log.WriteException(e);
				return null;
			}
		}

		public static DiagFormulaUsage GetFormulaUsage(ModelIdentifier modelId, string usageId)
		{
			try
			{
				return MasterCache.GetFormulaCache(modelId).GetFormulaUsage(usageId);
			}
			catch (Exception e)
			{
				Log.WriteException(e);
				return null;
			}
		}

		public static string GetFormulaText(ModelIdentifier modelId, string formulaId)
		{
			try
			{
				return MasterCache.GetFormulaCache(modelId).GetFormulaText(formulaId);
			}
			catch (Exception e)
			{
				Log.WriteException(e);
				return null;
			}
		}

		public static IEnumerable<DiagFormula> GetFormulas(ModelIdentifier modelId)
		{
			try
			{
				return MasterCache.GetFormulaCache(modelId).Formulas;
			}
			catch (Exception e)
			{
				Log.WriteException(e);
				return null;
			}
		}

		public static IEnumerable<DiagFormulaUsage> GetFormulaUsages(ModelIdentifier modelId)
		{
			try
			{
				return MasterCache.GetFormulaCache(modelId).FormulaUsages;
			}
			catch (Exception e)
			{
				Log.WriteException(e);
				return null;
			}
		}

		public static IEnumerable<string> GetFormulaOptionIds(ModelIdentifier modelId, string formulaId)
		{
			try
			{
				return MasterCache.GetFormulaCache(modelId).GetFormulaOptionIds(formulaId);
			}
			catch (Exception e)
			{
				Log.WriteException(e);
				return null;
			}
		}

		public static IEnumerable<string> GetFormulaPropIds(ModelIdentifier modelId, string formulaId, string optionId)
		{
			try
			{
				return MasterCache.GetFormulaCache(modelId).GetPropIds(formulaId, optionId);
			}
			catch (Exception e)
			{
				Log.WriteException(e);
				return null;
			}
		}

		public static IEnumerable<string> GetFormulaRuleIds(ModelIdentifier modelId, string formulaId)
		{
			try
			{
				return MasterCache.GetFormulaCache(modelId).GetFormulaRuleIds(formulaId);
			}
			catch (Exception e)
			{
				Log.WriteException(e);
				return null;
			}
		}

		/// <summary>
		/// Answers whether the target date falls within the model's date range. When targetDate is
		/// null it is first set to the effective configuration date; because it is passed by ref,
		/// the caller receives the date that was actually tested. A missing userState falls back to
		/// UserState.Get(true).
		/// </summary>
		public static bool IsModelConfigurableByDate(PriceListModelIdentifier model, ref DateTime? targetDate, UserState userState = null)
		{
			userState ??= UserState.Get(true);
			if (!targetDate.HasValue)
			{
				var ecd = new EffectiveConfigurationDate(model, userState);
				targetDate = ecd.EffectiveConfigDate;
			}
			// The same date both selects the cached model and is checked against that model's
			// range.
			var modelInfo = GetModelInfo(model, targetDate.Value, userState);
			return modelInfo.IsDateWithinRangeForModel(targetDate.Value);
		}

		/// <summary>
		/// Never returns null: if the cache has no model for this identifier, date and language, a
		/// placeholder ModelInfo is built from the language name and the identifier, so date checks
		/// still run against its dates.
		/// </summary>
		public static ModelInfo GetModelInfo(PriceListModelIdentifier plModelIdentifier, DateTime configDate, UserState userState = null)
		{
			var language = UserState.Util.GetLanguageCulture(out _, userState);
			var model = MasterCache.GetModel(plModelIdentifier, configDate, language);
			return model?.ModelInfo ?? new ModelInfo(language.Name, plModelIdentifier, null);			
		}

		/// <summary>
		/// The dates may come from the placeholder ModelInfo when no cached model exists.
		/// </summary>
		public static (DateTime StartDate, DateTime EndDate) GetModelStartEndDates(PriceListModelIdentifier plModelIdentifier, DateTime configDate, UserState userState = null)
		{
			var modelInfo = GetModelInfo(plModelIdentifier, configDate, userState);
			return (modelInfo.StartDate, modelInfo.EndDate);
		}
	}
}
