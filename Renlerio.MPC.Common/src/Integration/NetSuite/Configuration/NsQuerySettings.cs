/*
 * Reports whether nsquery is enabled, based on the "Renlerio/nsquery" configuration section. The
 * result is true only when that section enables it, which it does by default, and the NetSuite
 * integrator settings section also exists. A site without the integrator section therefore always
 * reports false.
 */
using System;
using System.Configuration;
using System.Xml.Serialization;
using Renlerio.Common.Configuration;

namespace Renlerio.MPC.Common.Integration.NetSuite.Configuration
{
    public sealed class NsQuerySettings
    {
        private sealed class Handler : ConfigSectionHandlerBase
        {
            protected override Type DeserializedType
            {
                get { return typeof (NSQuerySettingsImpl); }
            }
        }

        /// <summary>
        /// Provides implementation of the nsquery settings.
        /// </summary>
        [XmlRoot("nsquery")]
        public sealed class NSQuerySettingsImpl
        {
            public const bool DefaultEnabled = true;

            private sealed class ImplProvider
            {
                static ImplProvider()
                {
                    Instance = ConfigurationManager.GetSection("Renlerio/nsquery") as NSQuerySettingsImpl;
                }

                internal static readonly NSQuerySettingsImpl Instance;
            }

            internal static NSQuerySettingsImpl Instance
            {
                // With no nsquery section, each call builds a new default instance, and its
                // constructor looks up the integrator section again every time.
                get { return ImplProvider.Instance ?? new NSQuerySettingsImpl(); }
            }

            #region Ctor

            private readonly bool _isNsWebsite;
            private bool _enabled = DefaultEnabled;

            /// <summary>
            /// Initializes a new instance of the <see cref="NSQuerySettingsImpl"/> class.
            /// </summary>
            public NSQuerySettingsImpl()
            {
                // check if netSuiteIntegratorSettings config section exists
                try
                {
                    var configSection = ConfigurationManager.GetSection("Renlerio/netSuiteIntegratorSettings") as NetSuiteSettings.NetSuiteSettingsImpl;
                    // This is fixed at construction, including when XmlSerializer builds the
                    // object, since the property has no setter or XML element. Any exception from
                    // the lookup counts as the section being absent.
                    _isNsWebsite = configSection != null;
                }
                catch (Exception)
                {
                    _isNsWebsite = false;
                }
            }

            #endregion

            public bool IsNsWebsite
            {
                get { return _isNsWebsite; }
            }

            [XmlElement("enabled")]
            public bool Enabled
            {
                get { return _enabled; }
                set { _enabled = value; }
            }
        }

        private NsQuerySettings() { }

        public static bool IsNetSuiteWebsite
        {
            get
            {
                return NSQuerySettingsImpl.Instance.IsNsWebsite;
            }
        }

        public static bool Enabled
        {
            // Example: with the integrator section present and the nsquery section missing, this
            // gives true; an nsquery section with enabled set to false gives false either way.
            get { return IsNetSuiteWebsite && NSQuerySettingsImpl.Instance.Enabled; }
        }
    }
}
