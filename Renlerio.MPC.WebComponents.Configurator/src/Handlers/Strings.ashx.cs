using System;
using System.Globalization;
using System.Web;
using Renlerio.Common.Web;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.Web;
using Renlerio.Core.Utility.Globalization;
using Renlerio.RegexLib.WebConfig;

namespace Renlerio.MPC.WebComponents.Configurator.Handlers
{
   /// <summary>
   /// This handler returns the strings from the string XML file,
   /// based on the users requested culture.
   /// </summary>
   public class Strings : ConfigHandlerBase
   {
      public override void ProcessRequest(
         HttpContext context)
      {
         HttpResponse response = context.Response;
         HttpRequest request = context.Request;

         //parse for the culture from the query string and pass it off to the string cache
         CultureInfo desiredCulture = getRequestedCulture(request);
         StringCacheEntry stringCacheEntry = StringCache.GetStrings(desiredCulture);
         // A 304 carries no body, so the handler returns before any content headers or text are
         // written; the client keeps its cached copy for this culture.
         if (!HandlerHelper.HasResourceBeenModifiedSince(request, stringCacheEntry.LastModifiedDate)) {
            response.StatusCode = (int)System.Net.HttpStatusCode.NotModified;
            return;
         }

         response.Buffer = true;
         response.StatusCode = (int)System.Net.HttpStatusCode.OK;
         response.ContentType = "application/javascript";
         // The cache date and the 304 check above both use the entry's LastModifiedDate, so a
         // browser revalidation only succeeds while that date is unchanged.
         response.Cache.SetCacheability(HttpCacheability.Private); //private because it depends on OAUTH headers etc. per session
         response.Cache.SetLastModified(stringCacheEntry.LastModifiedDate);
         response.Write(stringCacheEntry.JavaScript);
      }

      /// <summary>
      /// Culture is taken in priority order: the user's saved UI language, then a culture named in
      /// the raw URL, then the browser's request culture. Only supported culture names are ever
      /// passed on to getCulture.
      /// </summary>
      private static CultureInfo getRequestedCulture(
         HttpRequest request)
      {
         CultureInfo culture = null;

         //first look at the culture setting made by the user if available
         string cultureName = UserState.Get(true).UILanguageCulture.Name;
         if (CultureUtil.IsSupportedCulture(cultureName))
            culture = getCulture(cultureName);

         //check the URL for culture info
         if (culture == null)
         {
            // Reset so an unsupported user setting cannot leak into the URL check below.
            cultureName = null;
            RegStringsCulture regExp = new RegStringsCulture();
            System.Text.RegularExpressions.Match match = regExp.Match(request.RawUrl);
            if (match.Success)
               cultureName = match.Groups["CULTURE"].Value;

            //we still only want to support what we have
            if (!CultureUtil.IsSupportedCulture(cultureName))
               cultureName = null;

            //use the last fallback, from the client browser
            culture = cultureName == null ? ClientBrowser.GetRequestCulture() : getCulture(cultureName);
         }

         return culture;
      }

      /// <summary>
      /// Never throws: any name that CultureInfo rejects falls back to en-US.
      /// </summary>
      private static CultureInfo getCulture(
         string desiredCulture)
      {
         // In 6.0 and earlier, some code called CultureInfo.GetCultureInfo() with invalid culture
         // names like "nl-din-1107-2009" and the method failed, causing huge issues. Since
         // a large amount of code depends upon this particular method for selecting the culture,
         // we need to guard this call from failing and instead default to "en-US" without error.
         try
         { return CultureInfo.GetCultureInfo(desiredCulture); }
         catch (Exception)
         { return CultureInfo.GetCultureInfo("en-US"); }
      }

   }
}
