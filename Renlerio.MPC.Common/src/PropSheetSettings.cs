/*
 * Holds process-wide calc-engine choices in the single instance Current, which the private
 * constructor allows only this class to create. FarPoint is used unless the first-party engine is
 * configured. Formula diagnostics need both that engine and its diagnostics setting.
 */
using System.Configuration;

using Renlerio.Common.Configuration;

using Newtonsoft.Json;

namespace Renlerio.MPC.Common
{
    public class PropSheetSettings
    {
        private PropSheetSettings()
        {
        }
        public bool UseFarPoint
        {
            get;
            set;
        } = !Renlerio.Common.Configuration.CalcEngineSettings.UseFirstPartyCalcEngine;

        public bool EnableFormulaDiagnostics
        {
            get;
            set;
        } = Renlerio.Common.Configuration.CalcEngineSettings.UseFirstPartyCalcEngine && Renlerio.Common.Configuration.CalcEngineSettings.EnableFormulaDiagnostics;

        public static PropSheetSettings Current { get; } = new PropSheetSettings();

    }
}
