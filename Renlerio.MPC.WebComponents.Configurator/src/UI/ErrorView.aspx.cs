/*
 * Builds the error page shown after a request fails. Page_Load reads the server's last error,
 * unwraps HTTP wrapper exceptions, logs the result and then picks one outcome. The outcome is an
 * empty page for picker requests, a transfer to the bad-request page for not-found cases, a full
 * diagnostic report when the diagnostics setting allows it, or a short standard or
 * unsupported-browser notice. The diagnostic path fills private lists of ErrorInfo and InfoItem
 * rows, HTML-encoded as they are built, and binds each list to its repeater. State set in
 * Page_Load (_lastException, _strings, _isSessionAvailable, IsCompatibilityEngineInitialized) must
 * be in place before the populate methods run.
 */
using System;
using System.Collections.Generic;
using System.IdentityModel.Configuration;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Web;
using System.Web.Compilation;
using System.Web.Configuration;
using System.Web.Services.Protocols;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Xml.XPath;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.Configurator;
using Renlerio.Common.Diagnostics;
using Renlerio.Common.Identity;
using Renlerio.Common.IO;
using Renlerio.Common.Utility;
using Renlerio.Common.Web;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Collections;
using Renlerio.Core.Utility.Globalization;
using Renlerio.Core.Utility.Xml;
using Renlerio.MPC.Common.Exceptions;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.Network.Services;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.Utility;
using Renlerio.MPC.Common.Web;
using Renlerio.MPC.WebComponents.Configurator.Handlers;

namespace Renlerio.MPC.WebComponents.Configurator.UI
{
   public partial class ErrorView : ConfigPageBase
   {
      /// <summary>
      /// True only when a session exists and the compatibility engine reports itself initialized.
      /// It is set in the diagnostic branch of Page_Load before the populate methods read it, and
      /// stays false on every other path.
      /// </summary>
      public bool IsCompatibilityEngineInitialized { get; private set; }

      /// <summary>
      /// One row per exception in the chain, outermost first, bound to rptErrorStack.
      /// </summary>
      private readonly List<ErrorInfo> _errorStack = new List<ErrorInfo>();

      /// <summary>
      /// Each InfoItem list below feeds the repeater of the same topic and is filled once per
      /// request.
      /// </summary>
      private readonly List<InfoItem> _serverInfo = new List<InfoItem>();

      private readonly List<InfoItem> _clientInfo = new List<InfoItem>();

      private readonly List<InfoItem> _userInfo = new List<InfoItem>();

      private readonly List<InfoItem> _contextProperties = new List<InfoItem>();

      private readonly List<InfoItem> _serverVariables = new List<InfoItem>();

      private readonly List<InfoItem> _assemblies = new List<InfoItem>();

      /// <summary>
      /// The deepest relevant exception after Page_Load unwraps HTTP wrappers; it may be null if
      /// the server has no last error.
      /// </summary>
      private Exception _lastException;

      /// <summary>
      /// Localized strings, in the session's culture when a session exists and in the default
      /// culture otherwise.
      /// </summary>
      private StringCacheEntry _strings;

      private bool _isSessionAvailable;

      /// <summary>
      /// Written in place of the error page for picker requests, so nothing visible is shown.
      /// </summary>
      private const string SuppressedErrorMessageHtml = "<!DOCTYPE html><html></html>";

      /// <summary>
      /// Placeholders {0} (system web path) and {1} (theme name) together form the stylesheet URL;
      /// {2} is the localized standard error message.
      /// </summary>
      private const string StandardErrorMessageHtml = @"<!DOCTYPE html>
            <html>
               <head>
                  <title>Renlerio CPQ</title>
                  <link type='text/css' rel='Stylesheet' href='{0}/{1}/Theme.css' />
               </head>
               <body>
                  <div id='bodyContent' class='xCfg'>
                     <div class='xERNotice'>{2}</div>
                  </div>
               </body>
            </html>";

      private const string LogViewLinkHtml =
         @"<div style='margin:15px; padding:15px; background-color:CornSilk; color:SaddleBrown; border:solid 1px saddlebrown; width:400px;'>
              {1}<br /><br />
              <a href='{0}' target='_blank' style='color:saddlebrown; font-weight:bold; border:solid 1px tan; background-color:wheat; text-decoration:none; padding:5px;'>Click here to view the application logs</a>
           </div>";

      /// <summary>
      /// {0} and {1} build the themed stylesheet URL, {2} is the localized browser notice and {3}
      /// is the encoded user-agent text.
      /// </summary>
      private const string UnsupportedBrowser_NonIE_ErrorMessageHtml = @"<!DOCTYPE html PUBLIC ""-//W3C//DTD XHTML 1.0 Transitional//EN"" ""http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd"">
            <html>
               <head>
                  <link type='text/css' rel='Stylesheet' href='{0}/{1}/Theme.css' />
               </head>
               <body>
                  <div id='bodyContent' class='xCfg'>
                     <div class='xERNotice'>
                       {2}
                       <br /><br />
                       {3}
                     </div>
                  </div>
               </body>
            </html>";

      /// <summary>
      /// Used for Internet Explorer clients. Styles are inline instead of coming from a theme
      /// stylesheet, and the CSS braces are doubled so String.Format keeps them literal. {0} is the
      /// browser notice and {1} the user-agent text.
      /// </summary>
      private const string UnsupportedBrowser_OldIE_ErrorMessageHtml = @"<!DOCTYPE html PUBLIC>
            <html>
               <head>
                  <style type='text/css'>
                     body {{
                        background-color: white;
                        font-family: Tahoma, Verdana, Arial, sans-serif;
                        font-size: 11px;
                     }}
                     .xERTitle {{
                        font-weight: bold;
                        font-size: 13px;
                        padding-bottom: 5px;
                     }}
                  </style>
               </head>
               <body>
                  <div>
                     <div class='xERNotice'>
                       {0}
                       <br><br>
                       {1}
                     </div>
                  </div>
               </body>
            </html>";

      /// <summary>
      /// Wraps one exception of the chain for display, with the message and stack trace already
      /// HTML-encoded.
      /// </summary>
      private class ErrorInfo
      {
         private readonly Exception _er;

         private readonly string _message;

         public ErrorInfo(Exception er)
         {
            _er = er;

            // A SOAP fault carries structured error data in its detail element. When that data is
            // present, the message is built from its type, code and description nodes, each with
            // its own fallback text when missing.
            if (er is SoapException ex)
            {
               var detail = ex.Detail?.OuterXml;

               if (!String.IsNullOrEmpty(detail))
               {
                  var xNav = XmlCommon.GetNavigator(detail);

                  // For example, detail nodes with type Server, code 42 and description Timeout
                  // give "(Server 42) Timeout", which is then encoded.
                  _message = HttpUtility.HtmlEncode(String.Format("({0} {1}) {2}",
                     XmlCommon.GetNodeValue(xNav, "//detail/error/type", "Unknown"),
                     XmlCommon.GetNodeValue(xNav, "//detail/error/code", "0x00000000"),
                     XmlCommon.GetNodeValue(xNav, "//detail/error/description", "No description provided")));
               }
            }

            // Reached for non-SOAP exceptions and for SOAP faults whose detail is empty.
            if (_message is null)
               _message = HttpUtility.HtmlEncode(er.Message);
         }

         public string Message
         {
            get
            {
               return _message;
            }
         }

         public string Type
         {
            get
            {
               // The assembly-qualified type name, returned without encoding.
               return _er.GetType().AssemblyQualifiedName;
            }
         }

         public string StackTrace
         {
            get
            {
               return HttpUtility.HtmlEncode(_er.StackTrace);
            }
         }
      }

      /// <summary>
      /// One display row: either a name/value pair or a group heading whose value is null. Both
      /// parts are HTML-encoded when the row is made, so Name and Value always return encoded text.
      /// </summary>
      private class InfoItem
      {
         /// <summary>
         /// Private, so rows are made only through Item and Group, which fix the ItemType.
         /// </summary>
         private InfoItem(string name, string value, InfoItemType type)
         {
            Name = HttpUtility.HtmlEncode(name);
            Value = HttpUtility.HtmlEncode(value);
            ItemType = type;
         }

         public static InfoItem Item(string name, string value)
         {
            return new InfoItem(name, value, InfoItemType.Item);
         }

         public static InfoItem Group(string name)
         {
            return new InfoItem(name, null, InfoItemType.GroupItem);
         }

         public string Name { get; private set; }

         public string Value { get; private set; }

         public InfoItemType ItemType { get; private set; }
      }

      /// <summary>
      /// Lets a consumer of the rows tell a section heading from an ordinary name/value row.
      /// </summary>
      private enum InfoItemType
      {
         GroupItem,

         Item
      }

      /// <summary>
      /// Controls declared in the page markup; each repeater below is bound to the list field of
      /// the same topic.
      /// </summary>
      protected HtmlForm form1;

      protected Literal litBanner;

      protected Literal litErrorMessage;

      protected Repeater rptErrorStack;

      protected Literal litRequestUrl;

      protected Repeater rptServerInfo;

      protected Repeater rptClientInfo;

      protected Repeater rptUserInfo;

      protected Repeater rptContextProperties;

      protected Repeater rptServerVariables;

      protected Repeater rptAssemblies;

      /// <summary>
      /// Response headers are set first so they apply whichever branch below writes the output.
      /// </summary>
      protected void Page_Load(object sender, EventArgs e)
      {
         Response.ContentType = "text/html";

         // Set max age to 0 and Cache-control value to prevent client caching.
         Response.Cache.SetCacheability(HttpCacheability.NoCache);

         // Set this to an error response because we want the global.asax to have be able to debug redirect
         // to this url
         Response.StatusCode = 500;

         // In Iis 7 Custom errors will be used otherwise, so ignore it.
         Response.TrySkipIisCustomErrors = true;

         try
         {
            _lastException = Server.GetLastError();

            // Extract the deepest inner exception if possible
            Exception innerMostException = _lastException;

            // Stops at the first exception that is not an HTTP wrapper, or at a wrapper that has
            // no inner exception. Example: an HttpUnhandledException wrapping an HttpException
            // that wraps an ArgumentException ends on the ArgumentException, even if that
            // exception has an inner exception of its own.
            while ((innerMostException is HttpUnhandledException || innerMostException is HttpException) && innerMostException.InnerException != null)
            {
               innerMostException = innerMostException.InnerException;
            }

            // Keeps the original reference when there was no last error at all.
            if (innerMostException != null)
               _lastException = innerMostException;

            // Write the exception to the log
            Log.WriteException(_lastException);

            // Error pages can run without session state, so later steps check this flag before
            // touching Session.
            _isSessionAvailable = HttpContext.Current.Session != null;

            _strings = _isSessionAvailable ? StringCache.GetStrings() : StringCache.GetStrings(CultureUtil.DefaultCulture);

            // See if we should suppress the error page and instead show an empty page
            // when the raw URL indicates Error.aspx is driving Picker
            if (StringExt.StartsWith(HttpContext.Current.Request.RawUrl, WebPath.GetPath(WebPathEntry.Picker)))
            {
               showSuppressedPage();
               return;
            }

            // The banner is set only on the branches that continue past the picker check.
            litBanner.Text = _strings["ERROR_DIAGERROR_BANNER"];
            // Report 404 Page Not Found if the exception is an HttpException with the
            // matching ErrorCode and HttpCode.
            var webException = _lastException as ExternalException;

            // HttpException derives from ExternalException, so an HttpException also sets
            // webException and can match the error-code test.
            var httpException = _lastException as HttpException;
            // The error code is compared against one fixed value; a match alone selects the
            // not-found page unless the HTTP code is 500.
            var isNotTargetedEx = webException != null && webException.ErrorCode == -2147467259;

            // Some cases its HttpUnhandledException exception with an "HttpCode" of  404
            var isNotFoundEx = httpException != null && httpException.GetHttpCode() == 404;

            // INTERR. BadRequest page also is handling below case initially it had http status code 500 now it is getting handled properly.
            var isInternalErr = httpException != null && httpException.GetHttpCode() == 500;

            // Branch order matters: not-found wins over diagnostics, and the unsupported-browser
            // notice is reached only when diagnostics are off. Example: an HttpException with HTTP
            // code 404 transfers to the bad-request page even when ShowErrorPage is on.
            if ((isNotTargetedEx && !isInternalErr) || isNotFoundEx)
            {
               showFileNotFound();
            }
            else if (ExpSettings.Diagnostics.Web.ShowErrorPage)
            {
               IsCompatibilityEngineInitialized = _isSessionAvailable && Globals.IsCompatibilityEngineInitialized();

               // Each populate method catches its own exceptions, so a failure in one section
               // leaves the other sections filled.
               populateExceptionDetail();

               populateServerDetail();

               populateUserDetail();

               populateMiscDetail();
            }
            else if (_lastException.GetType() != typeof(UnsupportedBrowserException))
            {
               // The type test above is exact, so a subclass of UnsupportedBrowserException gets
               // this standard notice rather than the browser notice.
               showDefaultException();
            }
            else
            {
               showUnsupportedBrowser();
            }
         }
         catch (Exception ex)
         {
            // Failures while building the page are only logged; nothing further is written here.
            Log.WriteException(ex, "Unexpected error displaying the error page.");
         }
      }

      /// <summary>
      /// Writes a complete browser-notice page and ends the response.
      /// </summary>
      private void showUnsupportedBrowser()
      {
         // These local names shadow the page's Request and Response properties with the current
         // context's objects.
         HttpRequest Request = HttpContext.Current.Request;
         HttpResponse Response = HttpContext.Current.Response;

         // Buffered output is discarded so the notice is the whole body; when buffering is off,
         // whatever was already sent stays.
         if (Response.BufferOutput)
         {
            Response.Clear();
         }

         // The user agent is formatted into the localized template, and the result is HTML-encoded
         // as a whole.
         var agentTmplt = HttpUtility.HtmlEncode(String.Format(_strings["ER_BROWSER_AGENT"], Request.UserAgent));

         // IE gets the self-contained template; other browsers get the themed one built from the
         // system path and the configured theme.
         var errMsg = (ClientBrowser.IsIE(ClientBrowser.GetCurrentRequestBrowser()))
            ? String.Format(UnsupportedBrowser_OldIE_ErrorMessageHtml, _strings["ER_BROWSER"], agentTmplt)
            : String.Format(UnsupportedBrowser_NonIE_ErrorMessageHtml, WebPath.GetPath(WebPathEntry.System),
               ExpSettings.Site.UserInterface.Theme, _strings["ER_BROWSER"], agentTmplt);

         Response.Write(errMsg);
         // Ends the response so the page's own markup is not rendered after the notice.
         Response.End();
      }

      /// <summary>
      /// Clears buffered output, then hands the request to BadRequest.aspx under the error path
      /// without preserving form data.
      /// </summary>
      private void showFileNotFound()
      {
         HttpResponse res = HttpContext.Current.Response;

         if (res.BufferOutput)
         {
            res.Clear();
         }

         HttpContext.Current.Server.Transfer(WebPath.GetPath(WebPathEntry.Error, "BadRequest.aspx"), false);

         res.End();
      }

      /// <summary>
      /// Shows only the localized standard message inside the themed shell, with no exception
      /// details.
      /// </summary>
      private void showDefaultException()
      {
         HttpResponse res = HttpContext.Current.Response;

         if (res.BufferOutput)
         {
            res.Clear();
         }

         res.Write(String.Format(StandardErrorMessageHtml, WebPath.GetPath(WebPathEntry.System), ExpSettings.Site.UserInterface.Theme, _strings["ER_STANDARD"]));

         res.End();
      }

      /// <summary>
      /// Replaces the output with the empty page used for picker requests.
      /// </summary>
      private void showSuppressedPage()
      {
         HttpResponse res = HttpContext.Current.Response;

         if (res.BufferOutput)
         {
            res.Clear();
         }

         res.Write(SuppressedErrorMessageHtml);

         res.End();
      }

      /// <summary>
      /// Fills the error message literal, the exception-chain repeater and the request URL.
      /// </summary>
      private void populateExceptionDetail()
      {
         try
         {
            if (_lastException != null)
            {
               var httpEx = _lastException as HttpException;

               if (httpEx != null)
               {
                  // For HTTP exceptions, the status code is placed in front of the message.
                  litErrorMessage.Text = "HTTP Status Code: " + httpEx.GetHttpCode() + "\r\n";
               }

               // Appended, so the status prefix above, when set, stays in front.
               litErrorMessage.Text += HttpUtility.HtmlEncode(_lastException.Message);

               // Walks InnerException from the already unwrapped exception downward, so the outer
               // HTTP wrappers removed in Page_Load are not listed.
               var er = _lastException;

               while (er != null)
               {
                  _errorStack.Add(new ErrorInfo(er));
                  er = er.InnerException;
               }

               rptErrorStack.DataSource = _errorStack;

               rptErrorStack.DataBind();
            }
            else
            {
               // Without a last error, a placeholder row keeps the table from being empty.
               litErrorMessage.Text = "N/A";

               _errorStack.Add(new ErrorInfo(new Exception("N/A")));
            }

            rptErrorStack.DataSource = _errorStack;
            rptErrorStack.DataBind();

            // The URL is encoded because it comes from the client.
            litRequestUrl.Text = Server.HtmlEncode(Request.Url.AbsoluteUri);
         }
         catch (Exception)
         {
         }
      }

      /// <summary>
      /// Server (machine, runtime, application, session) and client (address, browser, languages)
      /// details of the failed request.
      /// </summary>
      private void populateServerDetail()
      {
         try
         {
            _serverInfo.Add(InfoItem.Item("Machine Name", Environment.MachineName));
            _serverInfo.Add(InfoItem.Item("Operating System", Environment.OSVersion.ToString()));
            _serverInfo.Add(InfoItem.Item("CLR Version", Environment.Version.ToString()));
            // Round-trip ISO 8601 format, so the time reads unambiguously in reports.
            _serverInfo.Add(InfoItem.Item("Server Time (UTC)", DateTime.UtcNow.ToString("O")));
            _serverInfo.Add(InfoItem.Item("Application Path", Request.ApplicationPath));
            _serverInfo.Add(InfoItem.Item("Physical Path", Request.PhysicalApplicationPath));
            // Session is read only when Page_Load found one.
            _serverInfo.Add(InfoItem.Item("Session Id", _isSessionAvailable ? HttpContext.Current.Session.SessionID : "N/A"));
            // Relies on Page_Load having set the flag before this call.
            _serverInfo.Add(InfoItem.Item("Compatibility Engine Initialized", IsCompatibilityEngineInitialized.ToString()));

            rptServerInfo.DataSource = _serverInfo;
            rptServerInfo.DataBind();

            _clientInfo.Add(InfoItem.Item("Address", Request.UserHostAddress));
            _clientInfo.Add(InfoItem.Item("User Agent", Request.UserAgent));
            _clientInfo.Add(InfoItem.Item("Browser", Request.Browser.Browser + " " + Request.Browser.Version));
            // UserLanguages is null when the client sends no Accept-Language header; an empty
            // string is shown in that case.
            _clientInfo.Add(InfoItem.Item("Languages", Request.UserLanguages == null ? "" : String.Join(", ", Request.UserLanguages)));
            _clientInfo.Add(InfoItem.Item("HTTP Method", Request.HttpMethod));

            rptClientInfo.DataSource = _clientInfo;
            rptClientInfo.DataBind();
         }
         catch (Exception)
         {
         }
      }

      /// <summary>
      /// Describes the requesting identity and, where possible, its security memberships.
      /// </summary>
      private void populateUserDetail()
      {
         try
         {
            var configPrincipal = HttpContext.Current.User as ConfiguratorPrincipal;

            ConfiguratorIdentity configIdentity = configPrincipal is not null ? (ConfiguratorIdentity)configPrincipal.Identity : null;

            // The configurator's wrapped inner identity is preferred; without a
            // ConfiguratorPrincipal, the request's Windows logon identity is used.
            var identity = (configIdentity is not null) ? configIdentity.InnerIdentity : Request.LogonUserIdentity;

            var winIdentity = identity as WindowsIdentity;

            _userInfo.Add(InfoItem.Item("Name", identity.Name));

            // Reports the wrapper's type when a ConfiguratorIdentity exists, and the identity's
            // own type otherwise.
            _userInfo.Add(InfoItem.Item("Type Name", (configIdentity is null) ? identity.GetType().AssemblyQualifiedName : configIdentity.GetType().AssemblyQualifiedName));

            _userInfo.Add(InfoItem.Item("Authentication Type", identity.AuthenticationType));

            // These flags exist only on Windows identities.
            if (winIdentity is not null)
            {
               _userInfo.Add(InfoItem.Item("Impersonation Level", winIdentity.ImpersonationLevel.ToString()));
               _userInfo.Add(InfoItem.Item("Anonymous", winIdentity.IsAnonymous.ToString()));
               _userInfo.Add(InfoItem.Item("Guest", winIdentity.IsGuest.ToString()));
               _userInfo.Add(InfoItem.Item("System", winIdentity.IsSystem.ToString()));
            }

            // Heading row; the membership rows added below appear under it.
            _userInfo.Add(InfoItem.Group("Security Information"));

            // Resolves a SID to an account name, falling back to the raw SID text when translation
            // fails.
            Func<IdentityReference, string> fnTranslateIdRef = (idRef) =>
               {
                  try
                  {
                     return idRef.Translate(typeof(NTAccount)).Value;
                  }
                  catch (Exception)
                  {
                     return idRef.Value;
                  }
               };

            // Parses the string as a SID first; a string that is not a valid SID is shown as
            // given.
            Func<string, string> fnStrSidLookup = (sid) =>
               {
                  try
                  {
                     return fnTranslateIdRef(new SecurityIdentifier(sid));
                  }
                  catch (Exception)
                  {
                     return sid;
                  }
               };

            // With the engine running, memberships come from the configuration context's
            // securables; otherwise Windows groups are listed when available.
            if (IsCompatibilityEngineInitialized)
            {
               // One row per securable type, labelled by that type, with its members joined by
               // line breaks.
               foreach (var grp in UserState.Get().ConfigContext.EnumSecurables().GroupBy(sec => sec.TypeId))
               {
                  var strVal = new DelimitedString("<br />");

                  foreach (var sec in grp)
                  {
                     switch (sec.TypeId)
                     {
                        // These types show the object id unchanged.
                        case SecurableTypeId.None:
                        case SecurableTypeId.DefaultUser:
                        case SecurableTypeId.CustomUser:
                        case SecurableTypeId.CustomGroup:
                           strVal.Append(sec.ObjectId);
                           break;

                        case SecurableTypeId.WindowsUser:
                        case SecurableTypeId.WindowsGroup:
                           strVal.Append(fnStrSidLookup(sec.ObjectId));
                           break;

                        case SecurableTypeId.MSCrmBusinessUnit:
                        case SecurableTypeId.MSCrmRole:
                        case SecurableTypeId.MSCrmTeam:
                        case SecurableTypeId.MSCrmUser:
                        case SecurableTypeId.MSCrmContact:
                        case SecurableTypeId.MSCrmAccount:
                        case SecurableTypeId.MSCrmTerritory:
                        case SecurableTypeId.MSCrmSite:
                        case SecurableTypeId.MSCrmOrganization:
                        case SecurableTypeId.MSCrmRootRole:
                           // CRM ids are parsed as GUIDs and shown in braces format, with the
                           // object name appended when known. Example: a name of Sales gives the
                           // braced GUID followed by ": Sales".
                           strVal.Append(
                                         (sec.ObjectName is null)
                                            ? new Guid(sec.ObjectId).ToString("B")
                                            : new Guid(sec.ObjectId).ToString("B") + ": " + sec.ObjectName);
                           break;
                     }
                  }

                  // A type not named in the switch still gets a row, but nothing is appended to
                  // its value.
                  _userInfo.Add(InfoItem.Item(grp.First().TypeId.ToStringValue(), strVal.ToString()));
               }
            }
            else if (winIdentity is not null && winIdentity.Groups is not null)
            {
               var strVal = new DelimitedString("<br />");

               // Group SIDs are translated to names and then sorted alphabetically by those names.
               var grpNames = winIdentity.Groups.Select(grp => new { grp, name = fnTranslateIdRef(grp) }).OrderBy(a => a.name).Select(a => a.name);

               strVal.AppendRange(grpNames);

               _userInfo.Add(InfoItem.Item("Windows Groups", strVal.ToString()));
            }

            rptUserInfo.DataSource = _userInfo;
            rptUserInfo.DataBind();
         }
         catch (Exception)
         {
         }
      }

      /// <summary>
      /// Fills the context-property, server-variable and loaded-assembly sections.
      /// </summary>
      private void populateMiscDetail()
      {
         try
         {
            if (IsCompatibilityEngineInitialized)
            {
               foreach (var item in UserState.Get().ConfigContext.EnumContextVariables())
               {
                  // Each context variable is a pair whose first part is the name and whose second
                  // part is the value.
                  _contextProperties.Add(InfoItem.Item(HttpUtility.HtmlEncode(item.Item1), HttpUtility.HtmlEncode(item.Item2)));
               }
            }
            else
            {
               // A single placeholder row with an empty name stands in when no context is
               // available.
               _contextProperties.Add(InfoItem.Item("", "Inbound properties not available; Compatibility engine has not yet been initialized."));
            }

            rptContextProperties.DataSource = _contextProperties;
            rptContextProperties.DataBind();

            // Lists every server variable of the request.
            foreach (string key in Request.ServerVariables.AllKeys)
            {
               _serverVariables.Add(InfoItem.Item(key, Request.ServerVariables[key]));
            }

            rptServerVariables.DataSource = _serverVariables;
            rptServerVariables.DataBind();

            var assemblies = AppDomain.CurrentDomain.GetAssemblies();

            // Sorted by simple name; each value is the full display name, which includes version
            // and culture.
            foreach (var assmly in assemblies.OrderBy(a => a.GetName().Name))
            {
               _assemblies.Add(InfoItem.Item(assmly.GetName().Name, assmly.FullName));
            }

            rptAssemblies.DataSource = _assemblies;
            rptAssemblies.DataBind();
         }
         catch (Exception)
         {
         }
      }
   }
}
