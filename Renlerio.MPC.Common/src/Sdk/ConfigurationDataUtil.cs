/*
 * Gives session-scoped access to the configuration held by the current user's compatibility
 * engine, plus static helpers that work on configuration XML strings. The constructor fetches the
 * engine graph from user state once. Instance readers then require the engine to report load
 * complete before querying its category, option and property data. Property formatting resolves a
 * series to its publish set and reuses one PropertyXmlUtil per publish set id, built with a price
 * format taken from the engine or, before loading finishes, from the graph's configuration XML.
 * Each public method that catches an exception logs it and rethrows it unchanged.
 */
using System;
using System.Collections.Generic;
using Renlerio.Common.Utility;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.Core.Utility.Collections;
using Renlerio.Core.Utility.Xml;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.UI.TransformHelpers;
using Renlerio.MPC.Common.Utility;

namespace Renlerio.MPC.Common.Sdk
{
	public class ConfigurationDataUtil
	{
		/// <summary>
		/// Taken from user state at construction; it may be null, in which case the engine is null
		/// too.
		/// </summary>
		private readonly CompatEngineGraph _graph;
		private readonly CompatEngine _engine;
		/// <summary>
		/// Property formatters keyed by publish set id; entries are only added, so the price format
		/// captured when an entry is created stays for this instance's lifetime.
		/// </summary>
		private readonly Dictionary<int, PropertyXmlUtil> _propUtil = new Dictionary<int, PropertyXmlUtil>();

		public const string ConfigXmlRootElementName = "mpcconfiguration";

		public ConfigurationDataUtil()
		{
			// Throws if there is no current user state, so an instance can only be built where a
			// session resolves.
			_graph = getCompatEngineGraph();
			_engine = _graph?.CompatEngine;
		}

		/// <summary>
		/// False whenever there is no engine, so every load check fails instead of dereferencing
		/// null.
		/// </summary>
		public bool IsLoadComplete => _engine?.LoadComplete ?? false;

		#region Get configuration and line item data

		public static int GetPublishSetIdFromLineItemXml(string lineItemXml)
		{
			var nav = XmlCommon.GetNavigator(lineItemXml);
			nav.MoveToRoot();
			// Moves to the document element and reads its seriesid attribute, with null as the
			// fallback when it is absent.
			nav.MoveToFirstChild();
			var seriesId = XmlCommon.GetAttributeValue(nav, "seriesid", null);
			var publishSet = IdentifiersUtil.GetSeriesFromCache(seriesId, false, null);
			return publishSet.PublishSetId;
		}

		public string GetInitialConfigXml()
		{
			try
			{
				// An unloaded engine surfaces as an ApplicationException with this message, which
				// is then logged and rethrown.
				checkCompatEngineLoaded("Initial configuration XML is not available.");
				return _engine.InitConfigurationXml;
			}
			catch (Exception ex)
			{
				Log.WriteException(ex, "Failed to get the initial configuration XML.");
				// A bare throw keeps the original stack trace.
				throw;
			}
		}

		public string GetSavedConfigXml()
		{
			try
			{
				checkCompatEngineLoaded("Saved configuration XML is not available.");
				return _engine.SavedConfigurationXml;
			}
			catch (Exception ex)
			{
				Log.WriteException(ex, "Failed to get the saved configuration XML.");
				throw;
			}
		}

		public string GetCurrentConfigXml(bool simulateSave = false)
		{
			try
			{
				checkCompatEngineLoaded("Current configuration XML is not available.");
				// simulateSave selects ReturnLockIdAsX1 for serialization; otherwise no options
				// are passed.
				var options = simulateSave ? Documents.ConfigurationOptions.ReturnLockIdAsX1 : Documents.ConfigurationOptions.None;
				// Wraps the live engine, so the XML reflects the current state on each call.
				var config = new Documents.Configuration(_engine);
				return config.GetLineItemXml(options);
			}
			catch (Exception ex)
			{
				Log.WriteException(ex, "Failed to get the current configuration XML.");
				throw;
			}
		}

		public string GetConfigXml()
		{
			// Only the graph is required here, not a completed load, which is why getPriceFormat
			// can call it before loading finishes.
			if (_graph == null) throw new ApplicationException("Compatibility Engine has not been initialized.");
			return _graph.XmlConfiguration;
		}

		public static string ExtractLineItemXml(string configXml, int lineItemId, bool useOrdinal)
		{
			try
			{
				if (string.IsNullOrEmpty(configXml)) throw new ArgumentException("Configuration XML cannot be NULL or EMPTY", nameof(configXml));
				// Only the empty check happens here; the extraction itself is delegated to
				// Documents.Configuration.
				return MPC.Common.Documents.Configuration.ExtractLineItemXml(configXml, lineItemId, useOrdinal);
			}
			catch (Exception ex)
			{
				Log.WriteException(ex);
				throw;
			}
		}

		public static int ExtractLineItemId(string lineItemXml)
		{
			try
			{
				if (string.IsNullOrEmpty(lineItemXml)) throw new ArgumentException("Line Item XML cannot be NULL or EMPTY.", nameof(lineItemXml));
				return MPC.Common.Documents.Configuration.ExtractLineItemId(lineItemXml);
			}
			catch (Exception ex)
			{
				Log.WriteException(ex);
				throw;
			}
		}

		public static int[] ExtractLineItemIds(string configXml)
		{
			try
			{
				if (string.IsNullOrEmpty(configXml)) throw new ArgumentException("Configuration XML cannot be NULL or EMPTY.", nameof(configXml));
				return MPC.Common.Documents.Configuration.ExtractLineItemIds(configXml);
			}
			catch (Exception ex)
			{
				Log.WriteException(ex);
				throw;
			}
		}

		#endregion

		#region Category methods

		public IEnumerable<UserCategory> GetCategories()
		{
			try
			{
				checkCompatEngineLoaded("Cannot get categories until a configuration is loaded.");
				return _engine.CategoryOptionInfo.EnumCategories();
			}
			catch (Exception ex)
			{
				Log.WriteException(ex, "Failed to get the list of categories.");
				throw;
			}
		}

		public UserCategory GetCategoryById(string catId)
		{
			try
			{
				if (string.IsNullOrEmpty(catId)) throw new ArgumentException("Category ID cannot be NULL or EMPTY.", nameof(catId));
				checkCompatEngineLoaded("Cannot get categories until a configuration is loaded.");
				return _engine.CategoryOptionInfo.GetCategoryById(catId);
			}
			catch (Exception ex)
			{
				Log.WriteException(ex, "Failed to get category.");
				throw;
			}
		}

		#endregion

		#region Option methods

		public IEnumerable<UserOption> GetOptions(string catId)
		{
			try
			{
				if (string.IsNullOrEmpty(catId)) throw new ArgumentException("Category ID cannot be NULL or EMPTY.", nameof(catId));
				checkCompatEngineLoaded("Cannot get options until a configuration is loaded.");
				// Looks the category up on each call and enumerates its options.
				return _engine.CategoryOptionInfo.GetCategoryById(catId).EnumOptions();
			}
			catch (Exception ex)
			{
				Log.WriteException(ex, "Failed to get options.");
				throw;
			}
		}

		public UserOption GetOptionById(string optId)
		{
			try
			{
				if (string.IsNullOrEmpty(optId)) throw new ArgumentException("Option ID cannot be NULL or EMPTY.", nameof(optId));
				checkCompatEngineLoaded("Cannot get options until a configuration is loaded.");
				return _engine.CategoryOptionInfo.GetOptionById(optId);
			}
			catch (Exception ex)
			{
				Log.WriteException(ex, "Failed to get option");
				throw;
			}
		}

		#endregion

		#region Selection methods

		public IEnumerable<Selection> GetCategorySelections(string catId)
		{
			try
			{
				if (string.IsNullOrEmpty(catId)) throw new ArgumentException("Category ID cannot be NULL or EMPTY.", nameof(catId));
				checkCompatEngineLoaded("Cannot get selections until a configuration is loaded.");
				return _engine.CategoryOptionInfo.GetCategoryById(catId).EnumSelections();
			}
			catch (Exception ex)
			{
				Log.WriteException(ex, "Failed to get selections.");
				throw;
			}
		}

		/// <summary>
		/// Gets the list of selections for the session.
		/// </summary>
		public IEnumerable<Selection> GetSelections()
		{
			try
			{
				checkCompatEngineLoaded("Cannot get selections until a configuration is loaded.");
				return _engine.CategoryOptionInfo.EnumSelections();
			}
			catch (Exception ex)
			{
				Log.WriteException(ex, "Failed to get selections.");
				throw;
			}
		}

		#endregion

		#region Property methods

		public UserProperty GetPropertyById(string catId, string propId)
		{
			try
			{
				if (string.IsNullOrEmpty(catId)) throw new ArgumentException("Category ID cannot be NULL or EMPTY.", nameof(catId));
				if (string.IsNullOrEmpty(propId)) throw new ArgumentException("Property ID cannot be NULL or EMPTY.", nameof(propId));
				checkCompatEngineLoaded("Cannot get properties until a configuration is loaded.");
				return _engine.CategoryOptionInfo.GetCategoryById(catId).GetProperty(propId);
			}
			catch (Exception ex)
			{
				Log.WriteException(ex, "Failed to get property.");
				throw;
			}
		}

		/// <summary>
		/// Gets list of properties on category
		/// </summary>
		/// <param name="catId">Category id</param>
		public IEnumerable<UserProperty> GetProperties(string catId)
		{
			try
			{
				if (string.IsNullOrEmpty(catId)) throw new ArgumentException("Category ID cannot be NULL or EMPTY.", nameof(catId));
				checkCompatEngineLoaded("Cannot get properties until a configuration is loaded.");
				return _engine.CategoryOptionInfo.GetCategoryById(catId).EnumProperties();
			}
			catch (Exception ex)
			{
				Log.WriteException(ex, "Failed to get properties.");
				throw;
			}
		}

		public static MasterPropertySet GetMasterPropertySet(string seriesId)
		{
			try
			{
				if (string.IsNullOrEmpty(seriesId)) throw new ArgumentException("Series ID cannot be NULL or EMPTY.", nameof(seriesId));
				var series = IdentifiersUtil.GetSeriesFromCache(seriesId, false, null);
				// A series resolved to SeriesIdentifier.Unspecified is treated as a lookup
				// failure.
				if (series == SeriesIdentifier.Unspecified) throw new ApplicationException("Could not resolve series identifier.");
				return MasterCacheUtil.GetProperties(series);
			}
			catch (Exception ex)
			{
				Log.WriteException(ex);
				throw;
			}
		}

		public bool PropertyHasHtmlFormat(string seriesId, string propId)
		{
			try
			{
				if (string.IsNullOrEmpty(seriesId)) throw new ArgumentException("Series ID cannot be NULL or EMPTY.", nameof(seriesId));
				if (string.IsNullOrEmpty(propId)) throw new ArgumentException("Property ID cannot be NULL or EMPTY.", nameof(propId));
				PublishSetIdentifier publishSet = IdentifiersUtil.GetSeriesFromCache(seriesId, false, null);
				// The cached series result is assigned to a publish set identifier, so Unspecified
				// is cast the same way before comparing.
				if (publishSet == (PublishSetIdentifier)SeriesIdentifier.Unspecified) throw new ApplicationException("Could not resolve publish set identifier.");
				// Reuses the cached formatter for this publish set, creating it on first use.
				PropertyXmlUtil propUtil = getPropertyXmlUtil(publishSet);
				return propUtil.HasHtmlFormat(propId);
			}
			catch (Exception ex)
			{
				Log.WriteException(ex);
				throw;
			}
		}

		public string FormatProperty(string seriesId, string propId, string value, bool allowHtmlFormats)
		{
			try
			{
				if (string.IsNullOrEmpty(seriesId)) throw new ArgumentException("Series ID cannot be NULL or EMPTY.", nameof(seriesId));
				if (string.IsNullOrEmpty(propId)) throw new ArgumentException("Property ID cannot be NULL or EMPTY.", nameof(propId));
				PublishSetIdentifier publishSet = IdentifiersUtil.GetSeriesFromCache(seriesId, false, null);
				if (publishSet == (PublishSetIdentifier)SeriesIdentifier.Unspecified) throw new ApplicationException("Could not resolve publish set identifier.");
				PropertyXmlUtil propUtil = getPropertyXmlUtil(publishSet);

				// allowHtmlFormats picks the no-escaping variant; otherwise the plain
				// FormatProperty is used.
				return allowHtmlFormats
					? propUtil.FormatPropertyNoEscaping(seriesId, propId, value)
					: propUtil.FormatProperty(seriesId, propId, value);
			}
			catch (Exception ex)
			{
				Log.WriteException(ex);
				throw;
			}
		}

		#endregion

		#region Helper methods

		private static CompatEngineGraph getCompatEngineGraph()
		{
			try
			{
				var state = MPC.Common.StateManagement.UserState.Get(true);
				// A null state means there is nothing to read the engine graph from.
				if (state == null) throw new ApplicationException("Cannot resolve the current HTTP session.");
				return state.CompatEngineGraph;
			}
			catch (Exception ex)
			{
				Log.WriteException(ex);
				throw;
			}
		}

		private void checkCompatEngineLoaded(string message)
		{
			// Shared guard for instance readers; the message passed in becomes the exception text.
			if (!IsLoadComplete) throw new ApplicationException(message);
		}

		private PropertyXmlUtil getPropertyXmlUtil(PublishSetIdentifier publishSet)
		{
			PropertyXmlUtil propUtil;
			// On a cache miss, builds the formatter with a one-entry price format map for this
			// publish set, then stores it.
			if (!_propUtil.TryGetValue(publishSet.PublishSetId, out propUtil))
			{
				propUtil = new PropertyXmlUtil(publishSet,
					new Dictionary<int, PropertyFormatBase> { { publishSet.PublishSetId, getPriceFormat() } });
				_propUtil.Add(publishSet.PublishSetId, propUtil);
			}
			return propUtil;
		}

		/// <summary>
		/// Uses the loaded engine's price format. Otherwise it reads the format for the first line
		/// item id in the graph's configuration XML, and returns null when the XML lists no line
		/// items. Example: ids {7, 9} gives line item 7's format.
		/// </summary>
		private PropertyFormatBase getPriceFormat()
		{
			// we can't use _engine.PriceFormat if _engine isn't fully loaded yet or
			// the calling convention takes the path where we don't call checkCompatEngineLoaded in getPropertyXmlUtil
			PropertyFormatBase priceFormat;
			if (IsLoadComplete)
			{
				priceFormat = _engine.PriceFormat;
			}
			else
			{
				// Throws ApplicationException when there is no graph, which propagates out through
				// getPropertyXmlUtil to the calling method's catch.
				var xml = GetConfigXml();
				var ids = ExtractLineItemIds(xml);
				priceFormat = ids.Length > 0 ? MPC.Common.Documents.Configuration.ExtractPriceFormat(xml, ids[0]) : null;
			}
			return priceFormat;
		}

		#endregion
	}
}
