/*
 * Exposes the "Renlerio/webConfigurator" section as static read-only properties of
 * WebConfiguratorSettings. Every property reads through WebConfiguratorSettingsImpl.Instance. That
 * returns the object loaded once by ImplProvider's static constructor through
 * ConfigurationManager.GetSection, or a new defaults object when no such section object exists.
 * Handler names WebConfiguratorSettingsImpl as the type the shared section handler base produces
 * for this section, and the Impl constructor supplies the defaults.
 */
using System;
using System.Xml.Serialization;
using Renlerio.Common.Utility;
using Renlerio.Core.Utility;

namespace Renlerio.Common.Configuration
{
	/// <summary>
	/// Static facade over the "Renlerio/webConfigurator" section.
	/// </summary>
	public sealed class WebConfiguratorSettings
	{
		#region Constructor

		/// <summary>
		/// Private so the class is used only through its static members and is never instantiated.
		/// </summary>
		private WebConfiguratorSettings()
		{
		}

		#endregion

		#region Private Read-only Implementation

		/// <summary>
		/// Has no logic of its own; it only tells ConfigSectionHandlerBase which type to build for
		/// this section.
		/// </summary>
		private sealed class Handler : ConfigSectionHandlerBase
		{
			protected override Type DeserializedType
			{
				get { return typeof(WebConfiguratorSettingsImpl); }
			}
		}

		#endregion

		#region Public Properties

		public static bool EnableSignalR
		{
			get { return WebConfiguratorSettingsImpl.Instance.EnableSignalR; }
		}

		/// <summary>
		/// Falls back to VirtualDirectory when no section object was loaded.
		/// </summary>
		public static DeploymentModel DeploymentModel
		{
			get { return WebConfiguratorSettingsImpl.Instance.DeploymentModel; }
		}

		/// <summary>
		/// This and the header URL properties below all default to "Default".
		/// </summary>
		public static string InitialPageUrl
		{
			get { return WebConfiguratorSettingsImpl.Instance.InitialPageUrl; }
		}

		public static string SeriesHeaderUrl
		{
			get { return WebConfiguratorSettingsImpl.Instance.SeriesHeaderUrl; }
		}

		public static string ModelHeaderUrl
		{
			get { return WebConfiguratorSettingsImpl.Instance.ModelHeaderUrl; }
		}

		public static string ConfigHeaderUrl
		{
			get { return WebConfiguratorSettingsImpl.Instance.ConfigHeaderUrl; }
		}

		public static string SelectLineItemHeaderUrl
		{
			get { return WebConfiguratorSettingsImpl.Instance.SelectLineItemHeaderUrl; }
		}

		public static string CustomModelSelectorHeaderUrl
		{
			get { return WebConfiguratorSettingsImpl.Instance.CustomModelSelectorHeaderUrl; }
		}

		/// <summary>
		/// Defaults to 15 when the section is missing.
		/// </summary>
		public static int StringCacheSlidingTimeout
		{
			get { return WebConfiguratorSettingsImpl.Instance.StringCacheSlidingTimeout; }
		}

		public static bool UseCustomFunctions
		{
			get { return WebConfiguratorSettingsImpl.Instance.UseCustomFunctions; }
		}

		/// <summary>
		/// Returns an empty array rather than null, so callers can enumerate without a null check.
		/// </summary>
		public static string[] CustomFunctionLibs
		{
			get {
				// Entries are not trimmed, so "a.dll; b.dll" yields " b.dll" with a leading space,
				// and "a.dll;;b.dll" yields an empty middle entry.
				var libString = WebConfiguratorSettingsImpl.Instance.CustomFunctionLibs;
				// Library names may be separated by '|' or ';'; "a.dll;b.dll|c.dll" gives three
				// entries, and an empty or missing value gives an empty array.
				return (!String.IsNullOrEmpty(libString) ? libString.Split(new[] {'|', ';'}) : new string[0]);
			}
		}

		public static bool LogMasterCacheActivity
		{
			get { return WebConfiguratorSettingsImpl.Instance.LogMasterCacheActivity; }
		}

		public static bool PerfMeasureIsEnabled
		{
			get { return WebConfiguratorSettingsImpl.Instance.PerfMeasureIsEnabled; }
		}

		public static bool PerfMeasureForceGarbageCollection
		{
			get { return WebConfiguratorSettingsImpl.Instance.PerfMeasureForceGarbageCollection; }
		}

		public static CustomTooltipSupport CustomTooltipSupport
		{
			get { return WebConfiguratorSettingsImpl.Instance.CustomTooltipSupport; }
		}

		#endregion

		#region Nested type: WebConfiguratorSettingsImpl

		[XmlRoot("webConfigurator")]
		public sealed class WebConfiguratorSettingsImpl
		{
			public const string DefaultUrl = "Default";
			/// <summary>
			/// Both flags are set, so tooltips use data and templates unless the section says
			/// otherwise.
			/// </summary>
			public const CustomTooltipSupport DefaultCustomTooltipSupport = CustomTooltipSupport.Data | CustomTooltipSupport.Template;

			#region Public Properties

			[XmlElement("enableSignalR")]
			public bool EnableSignalR { get; set; }

			[XmlElement("deploymentModel")]
			public DeploymentModel DeploymentModel { get; set; }

			[XmlElement("initialPageUrl")]
			public string InitialPageUrl { get; set; }

			[XmlElement("seriesHeaderUrl")]
			public string SeriesHeaderUrl { get; set; }

			[XmlElement("modelHeaderUrl")]
			public string ModelHeaderUrl { get; set; }

			[XmlElement("configHeaderUrl")]
			public string ConfigHeaderUrl { get; set; }

			[XmlElement("selectLineItemHeaderUrl")]
			public string SelectLineItemHeaderUrl { get; set; }

			[XmlElement("customModelSelectorHeaderUrl")]
			public string CustomModelSelectorHeaderUrl { get; set; }

			[XmlElement("stringCacheSlidingTimeout")]
			public int StringCacheSlidingTimeout { get; set; }

			[XmlElement("useCustomFunctions")]
			public bool UseCustomFunctions { get; set; }

			[XmlElement("customFunctionLibs")]
			public string CustomFunctionLibs { get; set; }

			/// <summary>
			/// Round-trips the flags enum as text; a value that does not parse falls back to Data |
			/// Template.
			/// </summary>
			[XmlElement("customTooltipSupport")]
			public string CustomTooltipSupportString
			{
				// Reads the typed property below, so the string and enum forms always agree.
				get { return CustomTooltipSupport.ToString(); }
				// Setting this string is the only path by which the section's text reaches
				// CustomTooltipSupport.
				set { CustomTooltipSupport = value.ToEnumValue(DefaultCustomTooltipSupport); }
			}

			/// <summary>
			/// Kept out of the serializer so only the string form above is read.
			/// </summary>
			[XmlIgnore]
			public CustomTooltipSupport CustomTooltipSupport { get; set; }

			[XmlElement("logMasterCacheActivity")]
			public bool LogMasterCacheActivity { get; set; }

			[XmlElement("perfMeasureIsEnabled")]
			public bool PerfMeasureIsEnabled { get; set; }

			[XmlElement("perfMeasureForceGarbageCollection")]
			public bool PerfMeasureForceGarbageCollection { get; set; }

			#endregion

			#region Private Read-only Member Declarations

			/// <summary>
			/// Falls back to the constructor defaults when the section is missing.
			/// </summary>
			internal static WebConfiguratorSettingsImpl Instance
			{
				// In the fallback case each call builds a new object, so values set on a returned
				// instance are not seen by the next call.
				get { return (ImplProvider.Instance ?? new WebConfiguratorSettingsImpl()); }
			}

			#endregion

			#region Constructor

			public WebConfiguratorSettingsImpl()
			{
				// defaults
				EnableSignalR = true;
				// All page URLs default to "Default".
				InitialPageUrl = SeriesHeaderUrl = ModelHeaderUrl = ConfigHeaderUrl = SelectLineItemHeaderUrl = CustomModelSelectorHeaderUrl = DefaultUrl;
				// Qualified with the namespace so the name resolves to the enum type and not to
				// the property of the same name.
				DeploymentModel = Configuration.DeploymentModel.VirtualDirectory;
				CustomTooltipSupport = DefaultCustomTooltipSupport;

				// Applies whenever stringCacheSlidingTimeout is omitted.
				StringCacheSlidingTimeout = 15;
			}

			#endregion

			#region Private Implementation

			private class ImplProvider
			{
				#region Private Read-only Member Declaration

				/// <summary>
				/// Assigned once by the static constructor, which the runtime runs a single time
				/// per AppDomain, so later edits to the config file are not seen until restart.
				/// </summary>
				internal static readonly WebConfiguratorSettingsImpl Instance;

				#endregion

				#region Constructor

				static ImplProvider()
				{
					// The "as" cast gives null when the section is missing or has another type,
					// and Instance then returns defaults instead.
					Instance = System.Configuration.ConfigurationManager.GetSection("Renlerio/webConfigurator") as WebConfiguratorSettingsImpl;
				}

				#endregion
			}

			#endregion
		}

		#endregion
	}
}
