/*
 * Exposes the erpsql configuration section through static properties. Handler deserializes the
 * section XML into ERPSQLSettingsImpl, and ImplProvider's static constructor fetches that object
 * once from ConfigurationManager. The facade properties read it through Instance.
 */
using System;
using System.Xml.Serialization;

namespace Renlerio.Common.Configuration
{
	/// <summary>
	/// Static facade over the "Renlerio/erpsql" section.
	/// </summary>
	public sealed class ERPSQLSettings
	{
		#region Constructor

		private ERPSQLSettings()
		{
		}

		#endregion

		#region Private Read-only Implementation

		private sealed class Handler : ConfigSectionHandlerBase
		{
			protected override Type DeserializedType
			{
				get { return typeof(ERPSQLSettingsImpl); }
			}
		}

		#endregion

		#region Public Properties

		public static int ConnectionTimeout
		{
			get { return ERPSQLSettingsImpl.Instance.ConnectionTimeout; }
		}

		public static bool Enabled
		{
			get { return ERPSQLSettingsImpl.Instance.Enabled; }
		}

		#endregion

		#region Nested type: ERPSQLSettingsImpl

		[XmlRoot("erpsql")]
		public sealed class ERPSQLSettingsImpl
		{
			public const bool DefaultEnabled = true;

			#region Private Read-only Member Declarations

			internal static ERPSQLSettingsImpl Instance
			{
				// A missing section is not cached. Each access builds a new default object, so
				// ConnectionTimeout is 15 and Enabled is true, and nothing assigned to that object
				// persists.
				get { return (ImplProvider.Instance ?? new ERPSQLSettingsImpl()); }
			}

			#endregion

			#region Constructor

			public ERPSQLSettingsImpl()
			{
			}

			#endregion

			#region Private Implementation

			private class ImplProvider
			{
				#region Private Read-only Member Declaration

				internal static readonly ERPSQLSettingsImpl Instance;

				#endregion

				#region Constructor

				static ImplProvider()
				{
					// Runs once, on first use of ImplProvider. A section of another type also
					// yields null through the as cast.
					Instance = System.Configuration.ConfigurationManager.GetSection("Renlerio/erpsql") as ERPSQLSettingsImpl;
				}

				#endregion
			}

			#endregion

			/// <summary>
			/// Stays 15 when the connectionTimeout element is absent, because XmlSerializer only
			/// assigns elements present in the XML.
			/// </summary>
			private int _connectionTimeout = 15;
			[XmlElement("connectionTimeout")]
			public int ConnectionTimeout
			{
				get { return _connectionTimeout; }
				set { _connectionTimeout = value; }
			}

			private bool _enabled = DefaultEnabled;
			[XmlElement("enabled")]
			public bool Enabled
			{
				get { return _enabled; }
				set { _enabled = value; }
			}
		}

		#endregion
	}
}
