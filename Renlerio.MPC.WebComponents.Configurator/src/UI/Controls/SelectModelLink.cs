/*
 * Button that reports series, model and variant ids to expModelSelectorResponse. Each id source
 * becomes a script literal or raw expression.
 */
using System;
using Renlerio.Common.Utility;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.Web;

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
    public sealed class SelectModelLink : SimpleLinkBase
    {
        public SelectModelLink()
            : base(StringCache.GetStrings()["CTL_CMSSELECT"], ButtonAppearance.Button)

        {
        }

        public string SeriesIdSource { get; set; }
        public string ModelIdSource { get; set; }
        public string VariantIdSource { get; set; }

        public override string ClientActionJSFunction
        {
            get
            {
                // With no series source the button only shows an alert. Example: series "S1",
                // model "expr:getModel()" and no variant give expModelSelectorResponse("S1",
                // getModel(), null);
                return string.IsNullOrEmpty(SeriesIdSource)
                    ? "alert('SeriesId cannot be resolved with an invalid source.');"
                    : $"expModelSelectorResponse({getIdSourceForScript(SeriesIdSource)}, {getIdSourceForScript(ModelIdSource)}, {getIdSourceForScript(VariantIdSource)});";
            }
        }

        /// <summary>
        /// Empty gives the literal null. An "expr:" prefix is stripped and the rest is used as raw
        /// script. Anything else becomes a double-quoted string escaped by
        /// JavascriptWriter.EscapeString.
        /// </summary>
        private static string getIdSourceForScript(string src)
        {
            return string.IsNullOrEmpty(src)
                ? "null"
                : (src.StartsWith("expr:")
                    ? src.Substring(5)
                    : $"\"{JavascriptWriter.EscapeString(src)}\"");
        }
    }
}
