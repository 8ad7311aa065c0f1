/*
 * Exposes the webAuthenticationSettings section through static properties. Handler deserializes
 * the section with XmlSerializer into WebAuthenticationSettingsImpl, whose constructor sets the
 * defaults that absent elements keep. ImplProvider loads the section once, and Instance falls back
 * to a fresh default object when the section is missing.
 */
using System;
using System.Xml.Serialization;
using Renlerio.Common.Utility;
using Renlerio.Core.Utility;

namespace Renlerio.Common.Configuration
{
	/// <summary>
	/// Static facade over the "Renlerio/webAuthenticationSettings" section; every property reads
	/// the cached section instance or built-in defaults when the section is absent.
	/// </summary>
	public sealed class WebAuthenticationSettings
	{
		#region Constructor

		private WebAuthenticationSettings()
		{
		}

		#endregion

		#region Private Read-only Implementation

		private sealed class Handler : ConfigSectionHandlerBase
		{
			protected override Type DeserializedType
			{
				get { return typeof(WebAuthenticationSettingsImpl); }
			}
		}

		#endregion

		#region Public Properties

		public static string AuthenticationTypeValue
		{
			get { return WebAuthenticationSettingsImpl.Instance.AuthenticationTypeValue; }
		}

		public static AuthenticationType AuthenticationType
		{
			get {
				// A null or empty value yields Custom without conversion. Otherwise the text goes
				// through ToEnumValue with Custom passed as the fallback.
				if (!string.IsNullOrEmpty(AuthenticationTypeValue))
				{
					return AuthenticationTypeValue.ToEnumValue<AuthenticationType>(AuthenticationType.Custom, true);
				}

				return AuthenticationType.Custom;
			}
		}

		public static string AuthenticationModule
		{
			get { return WebAuthenticationSettingsImpl.Instance.AuthenticationModule; }
		}

		public static string STSUrl
		{
			get { return WebAuthenticationSettingsImpl.Instance.STSUrl; }
		}

		public static int TokenRefreshInterval
		{
			get { return WebAuthenticationSettingsImpl.Instance.TokenRefreshInterval; }
		}

		/// <summary>
		/// When true, the STS returns the user to the URL first requested rather than to the sign-in page.
		/// </summary>
		public static bool UseOriginalUrlForRedirect
		{
			get { return WebAuthenticationSettingsImpl.Instance.UseOriginalUrlForRedirect; }
		}

		#endregion

		#region Nested type: WebAuthenticationSettingsImpl

		[XmlRoot("webAuthenticationSettings")]
		public sealed class WebAuthenticationSettingsImpl
		{
			#region Public Properties

			/// <summary>
			/// XmlSerializer creates the object through the constructor and only assigns elements
			/// present in the XML, so an absent authenticationType stays OAuth2.
			/// </summary>
			[XmlElement("authenticationType")]
			public string AuthenticationTypeValue { get; set; }

			[XmlElement("authenticationModule")]
			public string AuthenticationModule { get; set; }

			[XmlElement("stsUrl")]
			public string STSUrl { get; set; }

			/// <summary>
			/// The constructor sets no default here, so an absent tokenRefreshInterval reads as 0.
			/// </summary>
			[XmlElement("tokenRefreshInterval")]
			public int TokenRefreshInterval { get; set; }

			[XmlElement("useOriginalUrlForRedirect")]
			public bool UseOriginalUrlForRedirect { get; set; }

			#endregion

			#region Private Read-only Member Declarations

			internal static WebAuthenticationSettingsImpl Instance
			{
				// A missing section is not cached, so each access constructs a new object with the
				// defaults below.
				get { return (ImplProvider.Instance ?? new WebAuthenticationSettingsImpl()); }
			}

			#endregion

			#region Constructor

			public WebAuthenticationSettingsImpl()
			{
				// defaults
				AuthenticationTypeValue = "OAuth2";
				// Held as an assembly-qualified type name, with the type first and the assembly
				// after the comma.
				AuthenticationModule = "Renlerio.MPC.WebComponents.Configurator.Modules.RenlerioAuthenticationModule, Renlerio.MPC.WebComponents.Configurator.Modules";
				// Set to an empty string rather than null, so callers get an empty STSUrl when
				// none is configured.
				STSUrl = string.Empty;
			}

			#endregion

			#region Private Implementation

			private class ImplProvider
			{
				#region Private Read-only Member Declaration

				internal static readonly WebAuthenticationSettingsImpl Instance;

				#endregion

				#region Constructor

				static ImplProvider()
				{
					// Runs once, on first use. A section of another type also leaves Instance null
					// through the as cast.
					Instance = System.Configuration.ConfigurationManager.GetSection("Renlerio/webAuthenticationSettings") as WebAuthenticationSettingsImpl;
				}


				#endregion
			}

			#endregion
		}

		#endregion
	}
}
