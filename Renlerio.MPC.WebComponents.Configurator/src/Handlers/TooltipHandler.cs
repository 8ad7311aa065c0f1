/*
 * Returns tooltip HTML as JSON for the current user's configuration. Requests with both key and
 * cid render a cached tooltip pattern against the selection or option that cid names. Otherwise
 * the handler looks up the long description of OptionID and caches it per publish set. Both paths
 * read the engine from UserState and the publish set's tooltip cache from MasterCacheUtil. On an
 * exception, both return the localized TOOLTIP_ERROR string and log the details.
 */
using System;
using System.Runtime.Serialization.Json;
using System.Web;
using System.Web.Caching;
using System.Linq;
using Renlerio.Common.Web;
using Renlerio.MPC.Common;
using Renlerio.MPC.Common.Picker;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.Web;
using Renlerio.MPC.WebComponents.Configurator.UI.Controls;
using Renlerio.Common.Utility;

namespace Renlerio.MPC.WebComponents.Configurator.Handlers
{
    public class TooltipHandler : ConfigHandlerBase
    {
        public override void ProcessRequest(HttpContext context)
        {
            HttpRequest request = context.Request;
            HttpResponse response = context.Response;
            response.Buffer = true;
            response.Cache.SetCacheability(HttpCacheability.NoCache);
            response.ContentType = "text/html";

            var qs = request.QueryString;
            string key = qs.GetQueryStringValue("key", null);
            string cid = qs.GetQueryStringValue("cid", null);
            TooltipClientData ttcd;

            // Both values must be non-empty. If only one is given, the request falls back to the
            // OptionID lookup.
            if (!string.IsNullOrEmpty(key) && !string.IsNullOrEmpty(cid)) //Cid Driven Tooltip
                ttcd = getTooltipClientData(key, cid);
            else
            {
                //Get Directly From the Option
                string optionID = qs.GetQueryStringValue("OptionID", null);
                ttcd = getLongDescriptionDirect(optionID);
            }
            // A null result from either lookup is passed to the serializer unchanged.
            response.ContentType = "application/json"; //NOTE: Json serialization has to come last in order to have the correct ContentType.
            var serializer = new DataContractJsonSerializer(typeof(TooltipClientData));
            serializer.WriteObject(response.OutputStream, ttcd);
        }

        private TooltipClientData getLongDescriptionDirect(string optionID)
        {
            // A missing OptionID gets a plain message instead of null or an error tooltip.
            if (string.IsNullOrEmpty(optionID))
                return new TooltipClientData { InnerHtml = "No OptionID was supplied for tooltip lookup." };

            // This call sits outside the try, so a failure here is not turned into TOOLTIP_ERROR
            // and propagates out of the handler.
            var usrState = UserState.Get(requireValid: true);
            TooltipClientData ttcData = null;
            try
            {
                var engine = usrState.CompatEngineGraph.CompatEngine;
                // A null engine yields -1. Both -1 and a missing cache return null rather than an
                // error tooltip.
                var publishSetId = engine?.PublishSetId ?? -1;

                //Use this if we can't find the publish set. 
                if (publishSetId == -1)
                    return null;

                var cacheKey = IdentifiersUtil.GetPublishSetFromCache(engine.PublishSetId);
                var cache = MasterCacheUtil.GetTooltips(cacheKey);
                if (cache == null) { return null; }
                string html = string.Empty;
                // The key combines publish set and option, so publish set 42 and option ABC give
                // TT-42-ABC. On a miss, the description is built once and stored for later
                // requests.
                var key = "TT-" + engine.PublishSetId + "-" + optionID;
                var tti = cache.Get(key);
                if (tti == null)
                {
                    html = TooltipHelper.GetLongDescriptionForOption(engine.PublishSetId, optionID);
                    tti = new TooltipInfo();
                    tti.Pattern = html;

                    cache.Set(key, tti);
                }
                else
                {
                    html = tti.Pattern;
                }

                ttcData = new TooltipClientData { InnerHtml = html };
            }
            catch (Exception ex)
            {
                ttcData = new TooltipClientData
                {
                    InnerHtml = StringCache.GetStrings(usrState, null)["TOOLTIP_ERROR"]
                };

                Log.WriteDiagIf(LogVerbosity.Minimal, () =>
                {
                    return "Unable to retrieve specified tooltip.\r\nOptionID: " + optionID + "\r\nError: " +
                          ex.Message;
                });
            }
            return ttcData;

        }

        private TooltipClientData getTooltipClientData(string key, string cid)
        {
            var usrState = UserState.Get(requireValid: true);
            TooltipClientData ttcData;
            try
            {
                var engine = usrState.CompatEngineGraph.CompatEngine;
                var publishSetId = engine?.PublishSetId ?? -1;

                //Use this if we can't find the publish set. 
                if (publishSetId == -1)
                    return null;

                var cacheKey = IdentifiersUtil.GetPublishSetFromCache(engine.PublishSetId);
                var cache = MasterCacheUtil.GetTooltips(cacheKey);
                if (cache == null) { return null; }
                // This path uses the caller's key directly. A missing entry returns null, and
                // nothing is built or stored here.
                TooltipInfo tti = cache.Get(key);
                if (tti == null) { return null; }
                string html = tti.Pattern;
                // A three-character cid selects CSS mode. In that mode no option is looked up for
                // token replacement, and an empty result falls back to TOOLTIP_NONE.
                bool cssMode = cid.Length == 3 ? true : false;
                var csel = engine.CategoryOptionInfo.GetSelectionByClientId(cid);
                // A cid that finds no selection, or finds one with a different ClientId, is
                // rendered as a non-selected option.
                if (csel == null || csel.ClientId != cid)
                {
                    //Incorrect Id Passed in
                    html = TooltipHelper.BuildTooltipForNonSelectedOption(tti.Pattern, cssMode);

                    if (!string.IsNullOrEmpty(cid))
                    {
                        // The option is found by the first four characters of cid, so ABCD12 gives
                        // ABCD. Outside CSS mode, a one- or two-character cid throws here and ends
                        // in TOOLTIP_ERROR.
                        var uopt = cssMode
                            ? null
                            : engine.CategoryOptionInfo.GetOptionByClientId(cid.Substring(0, 4));
                        html = TooltipHelper.ReplaceTooltipTokens(html, uopt);
                    }
                    else
                    {
                        html = "Error retrieving tooltip from the server.";
                    }
                }
                else
                {
                    // With a matching selection, the engine fills in the template first, and then
                    // the helper replaces the custom tokens.
                    html = engine.PopulateTextTemplate(html, (Selection)csel);

                    //custom replacement strings like details
                    html = TooltipHelper.ReplaceTooltipTokens(html, csel);
                }

                // An empty result falls back as follows. With no selection, it uses TOOLTIP_NONE
                // in CSS mode or TOOLTIP_NOTSELECTED otherwise. With a selection, including a
                // mismatched one, it uses that option's description.
                if (string.IsNullOrEmpty(html)) //Fallback
                    html = csel == null
                        ? (cssMode
                            ? StringCache.GetStrings(usrState, null)["TOOLTIP_NONE"]
                            : StringCache.GetStrings(usrState, null)["TOOLTIP_NOTSELECTED"])
                        : csel.Option.Description;

                ttcData = new TooltipClientData
                {
                    InnerHtml = html
                };
            }
            catch (Exception ex)
            {
                ttcData = new TooltipClientData
                {
                    InnerHtml = StringCache.GetStrings(usrState, null)["TOOLTIP_ERROR"]
                };

                Log.WriteDiagIf(LogVerbosity.Minimal, () =>
                {
                    return "Unable to retrieve specified tooltip.\r\nKey: " + key + "\r\nCid: " + cid + "\r\nError: " +
                          ex.Message;
                });
            }
            return ttcData;
        }
    }
}
