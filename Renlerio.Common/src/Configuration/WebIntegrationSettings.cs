using System;
using System.Configuration;
using System.Xml.Serialization;

namespace Renlerio.Common.Configuration
{
	#region WebIntegrationSettings

	/// <summary>
	/// Accessor for common configuration of web integration settings (client <code>web.config</code> files).
	/// </summary>
	public sealed class WebIntegrationSettings
	{
		/// <summary>
		/// This class cannot be instantiated.
		/// </summary>
		private WebIntegrationSettings()
		{			
		}

		/// <summary>
		/// Gets the web integrator to use.
		/// </summary>
		/// <value>The web integrator to use.</value>
		/// <remarks>This is a helper accessor at the top-level settings class.
		/// Using the class-within-a-class paradigm to initially wipe out the legacy API.</remarks>
		public static String Integrator { get { return WebIntegrationSettingsImpl.Instance.Integrator; } }

		/// <summary>
		/// Gets the web integrator extension to use.
		/// </summary>
		/// <value>The web integrator extension to use.</value>
		/// <remarks>This is a helper accessor at the top-level settings class.
		/// Using the class-within-a-class paradigm to initially wipe out the legacy API.</remarks>
		public static String Extension { get { return WebIntegrationSettingsImpl.Instance.Extension; } }

		/// <summary>
		/// Implements section handling for deserializing configuration section using <see cref="WebIntegrationSettingsImpl"/>.
		/// </summary>
		private sealed class Handler : ConfigSectionHandlerBase
		{
			/// <summary>
			/// The type to be deserialized.
			/// </summary>
			/// <value>The type to be deserialized.</value>
			/// <remarks>Override this method to specify a different type to be deserialized.</remarks>
			protected override Type DeserializedType { get { return typeof(WebIntegrationSettingsImpl); } }
		}

		/// <summary>
		/// Defines common settings for Sales Configurator web integration.
		/// </summary>
		[XmlRoot("webIntegration")]
		public sealed class WebIntegrationSettingsImpl
		{
			/// <summary>
			/// Gets the singleton instance.
			/// </summary>
			/// <value>The singleton instance.</value>
			internal static WebIntegrationSettingsImpl Instance { get { return ImplProvider.Instance ?? new WebIntegrationSettingsImpl(); } }

			/// <summary>
			/// Initializes a new instance with default settings.
			/// </summary>
			public WebIntegrationSettingsImpl()
			{
                // With no configuration, Integrator reads "None".
                Integrator = "None";
			    // With no configuration, Extension reads "Default".
			    Extension = "Default";
			}

			/// <summary>
			/// Gets or sets the selected integrator.
			/// </summary>
			/// <value>The selected integrator.</value>
			[XmlElement("integrator")]
			public String Integrator { get; set; }

			/// <summary>
			/// Gets or sets the selected extension.
			/// </summary>
			/// <value>The selected extension.</value>
			[XmlElement("extension")]
			public String Extension { get; set; }

			/// <summary>
			/// Provides the singleton instance.
			/// </summary>
			/// <remarks>Using two-step approach for thread-safe singleton initialization.  When
			/// using XML serialization to instantiate a <see cref="WebIntegrationSettingsImpl"/> type, we
			/// need to store the created instance.  This allows the type to be accessed by <see cref="Instance"/>
			/// for later retrieval of settings.</remarks>
			private class ImplProvider
			{
				/// <summary>
				/// The instance created from deserializing configuration from <see cref="WebIntegrationSettings.Handler"/>.
				/// </summary>
				internal static readonly WebIntegrationSettingsImpl Instance = ConfigurationManager.GetSection("Renlerio/webIntegration") as WebIntegrationSettingsImpl;
			}
		}
	}

	#endregion WebIntegrationSettings
}
