using Renlerio.Common.Configurator;
using Renlerio.Common.Web;
using Renlerio.MPC.Common.Compiler;
using Renlerio.MPC.Common.Integration;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;

namespace Renlerio.MPC.Common.StateManagement
{
	/// <summary>
	/// Properties for configuring the initial state of the web configurator for Series configurations.
	/// </summary>
	public sealed class WebConfiguratorInitSettings
	{
		public WebConfiguratorInteractionMode InteractionMode { get; set; }

		public WebConfiguratorRequestProperties RequestProperties { get; set; }

		public ConfiguratorMode Mode { get; set; }

		public string ContextProperties { get; set; }

		public int LineItemId { get; set; }

		string _seriesId = null;
		public string SeriesId
		{
			get => _seriesId;
			// Blank or whitespace input is stored as null, so callers only need to check for null.
			set => _seriesId = string.IsNullOrWhiteSpace(value) ? null : value;
		}

		string _modelId = null;
		public string ModelId
		{
			get => _modelId;
			set => _modelId = string.IsNullOrWhiteSpace(value) ? null : value;
		}

		string _modelVariantId = null;
		public string ModelVariantId
		{
			get => _modelVariantId;
			set => _modelVariantId = string.IsNullOrWhiteSpace(value) ? null : value;
		}

		public SeriesModelConstraints Constraints { get; set; }

		public string Configuration { get; set; }

		public IWebIntegratorConnect ConnectParameters { get; set; }

		public CultureInfo UILanguageCulture { get; set; }

		public CultureInfo FormattingCulture { get; set; }

		public int? NextLineItemId { get; set; }

		public TimeZoneInfo UserTimeZoneInfo { get; set; }
	}

	/// <summary>
	/// Keys to property values determining the state of the configurator.
	/// </summary>
	public static class RequestProperty
	{
		/// <summary>
		/// Key for accessing the specified seriesId.
		/// </summary>
		public static string SeriesId = "seriesId";

		public static string ModelId = "modelId";

		public static string ModelVariantId = "modelVariantId";

		/// <summary>
		/// Key for accessing the specified lineItemId value.
		/// </summary>
		public static string LineItemId = "lineItemId";

		/// <summary>
		/// Key for accessing the specified seriesModelList value.
		/// </summary>
		public static string SeriesModelList = "seriesModelList";
	}

	/// <summary>
	/// Definition of parameters to the configurator.
	/// </summary>
	public sealed class WebConfiguratorRequestProperties
	{
		readonly Dictionary<string, string> _dict;

		public WebConfiguratorRequestProperties(NameValueCollection queryString)
		{
			if (queryString == null)
				throw new ArgumentNullException(nameof(queryString));

			// The two constructors differ: this one builds a new dictionary from the query string,
			// while the other keeps the caller's dictionary, so later changes the caller makes to
			// it show through.
			_dict = WebCommon.ToDictionary(queryString, null);
		}

		public WebConfiguratorRequestProperties(Dictionary<string, string> keyValuePairs)
		{
			_dict = keyValuePairs ?? throw new ArgumentNullException(nameof(keyValuePairs));
		}

		/// <summary>
		/// An absent key throws KeyNotFoundException; use TryGetValue when the key may be missing.
		/// </summary>
		public string this[string key] =>
			_dict[key];

		public int Count =>
			_dict.Count;

		public bool TryGetValue(string key, out string value) =>
			_dict.TryGetValue(key, out value);

		public IEnumerable<(string key, string value)> EnumProperties()
		{
			foreach (var keyPair in _dict)
			{
				yield return (keyPair.Key, keyPair.Value);
			}
		}
	}
}
