/*
 * Reads a line item id and two optional flags from the query string, runs
 * RecalculateHelper.RecalculateConfig with them, and writes the returned RecalculateResponse as
 * JSON straight into the response stream. Errors are not thrown to the caller. An unparseable line
 * id, or any exception from the recalculation, is logged and becomes a response whose Status is
 * RecalculateStatus.Exception, with a localized message. The body is JSON, but the content type
 * stays text/html.
 */
using System;
using System.Collections.Specialized;
using System.Runtime.Serialization.Json;
using System.Web;
using System.Web.SessionState;
using Renlerio.Common.Utility;
using Renlerio.Common.Web;
using Renlerio.MPC.Common.Web;
using Renlerio.MPC.WebComponents.Configurator.UI.RecalculateLogic;

namespace Renlerio.MPC.WebComponents.Configurator.Handlers
{
   public class RecalculateHandler : IHttpHandler, IRequiresSessionState
   {
      public void ProcessRequest(
         HttpContext context)
      {
         HttpRequest request = context.Request;
         HttpResponse response = context.Response;
         response.Buffer = true;
         response.Cache.SetCacheability(HttpCacheability.NoCache);
         // This content type is kept when the body is written, so iframe transport receives the
         // JSON as text/html.
         response.ContentType = "text/html"; // NOTE: setting to text/html to simulate async form post
         // NOTE: setting to text/html to support iframe transport for cross-domain Contextual Configurator

         NameValueCollection queryString = request.QueryString;
         string lineIdParam = WebCommon.GetQueryStringValue(queryString, "lineItemId");
         // Let Reapply Compatibility Rules remain default at "true", so all other Recalculate usage in Configurator doesn't change
         string fixCompatErrsParam = WebCommon.GetQueryStringValue(queryString, "fixCompatErrs",
                                                                                "default");
         bool fixCompatErrs;
         // A missing parameter falls back to "default", which bool.TryParse rejects, so
         // compatibility fixing stays on. Any other unrecognized value, such as fixCompatErrs=yes,
         // also gives true.
         if (!bool.TryParse(fixCompatErrsParam, out fixCompatErrs))
         {
            fixCompatErrs = true;
         }
         // Default of "false" will recalculate questions as it always has.
         string ignoreMissingAttributesParam = WebCommon.GetQueryStringValue(queryString, "ignoreMissingOpts",
                                                                                "default");
         bool ignoreMissingAttributes;
         // A missing or unrecognized ignoreMissingOpts likewise becomes false, so only a value
         // TryParse reads as true, such as "True", turns it on.
         if (!bool.TryParse(ignoreMissingAttributesParam, out ignoreMissingAttributes))
         {
            ignoreMissingAttributes = false;
         }

         RecalculateResponse responseObj = recalculate(lineIdParam, fixCompatErrs, ignoreMissingAttributes);

         response.ContentType = "text/html";
         DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(RecalculateResponse));
         serializer.WriteObject(response.OutputStream, responseObj);
      }

      /// <summary>
      /// Returning false makes ASP.NET create a new handler instance for each request instead of
      /// reusing this one.
      /// </summary>
      public bool IsReusable
      {
         get { return false; }
      }

      private RecalculateResponse recalculate(
         string lineId,
         bool fixCompatErrs,
         bool ignoreMissingOpts)

      {
         int lineItemId;
         // A missing or non-numeric id fails here and leaves lineItemId at 0. For example,
         // lineItemId=abc yields LineId 0 and the RC_ERR_LINE_ID text formatted with "abc".
         if (!int.TryParse(lineId, out lineItemId))
         {
            Log.WriteException(new ArgumentException(
               string.Format(StringCache.GetString("RC_ERR_LINE_ID"), lineId)));
            return new RecalculateResponse
                      {LineId = lineItemId,
                       Status = RecalculateStatus.Exception.ToString(),
                       ExceptionMsg = string.Format(StringCache.GetString("RC_ERR_LINE_ID"), lineId)};
         }

         try
         {
            RecalculateHelper recalcHelper = new RecalculateHelper();
            return recalcHelper.RecalculateConfig(lineItemId, fixCompatErrs, ignoreMissingOpts);
         }
         catch(Exception ex)
         {
            // The client sees only the general RC_ERR_REQUEST_GENERAL text, while the exception
            // details go to the log.
            Log.WriteException(ex);
            return new RecalculateResponse
                      {LineId = lineItemId,
                       Status = RecalculateStatus.Exception.ToString(),
                       ExceptionMsg = StringCache.GetString("RC_ERR_REQUEST_GENERAL")};
         }
      }
   }
}
