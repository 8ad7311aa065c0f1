/*
 * Exposes two calc engine switches that are read once from the Renlerio/calcEngine configuration
 * section. The static properties read through CalcEngineSettingsImpl.Instance. That returns the
 * object ConfigurationManager produced, or a new default with both switches false when the section
 * is missing or is of another type. The nested Handler names CalcEngineSettingsImpl as the type to
 * deserialize into.
 */
namespace Renlerio.Common.Configuration
{
    using System;
    using System.Configuration;    
    using System.Web;
    using System.Xml;
    using System.Xml.Serialization;
      
    public sealed class CalcEngineSettings
    {
        private CalcEngineSettings()
        {
        }

        public static bool UseFirstPartyCalcEngine => CalcEngineSettingsImpl.Instance.UseFirstPartyCalcEngine;

        public static bool EnableFormulaDiagnostics => CalcEngineSettingsImpl.Instance.EnableFormulaDiagnostics;

        private sealed class Handler : ConfigSectionHandlerBase
        {
            protected override Type DeserializedType => typeof(CalcEngineSettingsImpl);
        }
        
        [XmlRoot("calcEngine")]
        public sealed class CalcEngineSettingsImpl
        {
            internal static CalcEngineSettingsImpl Instance => ImplProvider.Instance ?? new CalcEngineSettingsImpl();

            public CalcEngineSettingsImpl()
            {
                this.UseFirstPartyCalcEngine = false;
                this.EnableFormulaDiagnostics = false;
            }

            [XmlElement("useFirstPartyCalcEngine")]
            public bool UseFirstPartyCalcEngine { get; set; }

            [XmlElement("enableFormulaDiagnostics")]
            public bool EnableFormulaDiagnostics { get; set; }

            private class ImplProvider
            {
                internal static readonly CalcEngineSettingsImpl Instance;

                /// <summary>
                /// The static constructor runs once, on first use of Instance, so the section is
                /// read only one time per application domain.
                /// </summary>
                static ImplProvider()
                {
                    Instance = ConfigurationManager.GetSection("Renlerio/calcEngine") as CalcEngineSettingsImpl;
                }
            }
        }
    }
}
