/*
 * Resolves the web application's folders to virtual URLs or physical disk paths. The static
 * constructor fixes the application root and builds a two-column table with one row per
 * WebPathEntry index: the first column holds the folder relative to the root, and the second holds
 * the physical path mapped from the current request. GetPath picks a column or builds a virtual
 * path, inserting the cookieless session id when the session carries it in the URL. The file-name
 * overloads append a file using the separator suited to the path type.
 */
using Renlerio.Common;
using Renlerio.Common.Configuration;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.IO;
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.SessionState;

namespace Renlerio.MPC.Common.Integration
{
    public static class WebPath
    {
        #region Constructors
        static WebPath()
        {
            // getUserSpecifiedUrl returns null, so the root is /renlerio/; a configured folder
            // would be trimmed of slashes and wrapped, so "apps/x/" would become "/apps/x/".
            string specifiedWebFolder = getUserSpecifiedUrl();
            if (string.IsNullOrEmpty(specifiedWebFolder))
            {
                _rootPath = "/renlerio/";
            }
            else
            {
                _rootPath = "/" + specifiedWebFolder.Trim('/') + "/";
            }

            // Row order must match the integer values of WebPathEntry, since GetPath indexes rows
            // by casting the enum; the second column starts empty and is filled below.
            _paths = new[,]{
                { String.Empty, String.Empty },
                { "configurator", String.Empty},
                { "configurator/images", String.Empty},
                { "configurator/scripts", String.Empty},
                { "configurator/jscontrols", String.Empty},
                { "configurator/serverfiles", String.Empty},
                { "configurator/ui", String.Empty},
                { "configurator/handlers", String.Empty},
                { "site", String.Empty },
                { "site/imaging", String.Empty },
                { "site/pages", String.Empty },
                { "site/images", String.Empty },
                { "site/styles", String.Empty },
                { "site/controls", String.Empty },
                { "site/scripts", String.Empty},
                { "site/config", String.Empty},
                { "site/resources", String.Empty},
                { "site/resources/documents", String.Empty},
                { "site/resources/images", String.Empty},
                { "site/resources/pages", String.Empty},
                { "site/resources/scripts", String.Empty},
                { "site/resources/styles", String.Empty},
                { "site/resources/transforms", String.Empty},
                { "site/resources/user", String.Empty},
                { "services", String.Empty},
                { "signalr", String.Empty},
                { "configurator/ui/Picker", String.Empty},
                { String.Empty, String.Empty }
            };

            HttpContext httpContext = HttpContext.Current;
            HttpRequest request = httpContext?.Request;
            // Physical paths are mapped only if the class is first used during a request; a static
            // constructor runs once, so otherwise they stay empty for the life of the process.
            if (request != null)
            {
                for (int i = 0; i < _paths.GetLength(0); ++i)
                {
                    // Example: the row "site/pages" maps the virtual path /renlerio/site/pages
                    // through MapPath.
                    _paths[i, 1] = request.MapPath(_rootPath + _paths[i, 0]);
                }
            }
        }
        #endregion


        #region Public Static Calls

        public static bool IsWebConfiguratorServiceInstalled()
        {
            var serviceLocation = GetPath(WebPathEntry.ServicesFolder, "webconfig.svc", WebPathType.Physical);
            // Looks for webconfig.svc in the physical services folder, passing logErrorIfNotFound
            // as false.
            return serviceLocation.SafeExists(logErrorIfNotFound: false);
        }

        public static string MaintenanceUrl
        {
            get { return GetPath(WebPathEntry.ConfigUIFolder, "Maintenance.aspx"); }
        }

        #endregion

        #region Private Static Calls
        private static string getUserSpecifiedUrl()
        {
            return null; // disabled -- at least for now
        }

        public static string GetPath(WebPathEntry entry, WebPathType type = WebPathType.Virtual)
        {
            String path;
            switch (type)
            {
                // RawVirtual never adds a session id: a row holding "site/pages" gives
                // /renlerio/site/pages.
                case WebPathType.RawVirtual: path = _rootPath + _paths[(int)entry, 0]; break;
                // Returns the path cached by the static constructor, which is empty if no request
                // existed at that point.
                case WebPathType.Physical: path = _paths[(int)entry, 1]; break;
                // Absolute is the rooted virtual path (callers add the host themselves, and
                // Server.Transfer and MapPath take it as it is).
                case WebPathType.Absolute:
                case WebPathType.Virtual:
                // ReSharper disable once RedundantEmptySwitchSection
                default: path = buildVirtualPath(_paths[(int)entry, 0]); break;
            }
            return path;
        }

        public static string GetPath(WebUserPathEntry entry, WebPathType type = WebPathType.Virtual)
        {
            String virtPath;
            String path;
            switch (entry)
            {
                // The style folder depends on the current theme setting, so it is computed on each
                // call rather than stored in the table; any other entry throws ArgumentException.
                case WebUserPathEntry.StyleFolder:
                    // The path is relative to the root; _rootPath is prepended below where needed.
                    // Physical mapping below then prepends _rootPath to this same string.
                    virtPath = "site/styles/" + ExpSettings.Site.UserInterface.Theme;
                    break;
                default: throw new ArgumentException("Unspecified user path.");
            }

            switch (type)
            {
                case WebPathType.RawVirtual: path = virtPath; break;
                case WebPathType.Physical:
                    var httpRequest = HttpContext.Current?.Request;
                    // Unlike the table-based overload, this maps on each call and throws when
                    // there is no current request instead of returning an empty string.
                    if (httpRequest == null) throw new InvalidOperationException("Resolving physical paths is not currently supported without an Http Context.");
                    path = httpRequest.MapPath(_rootPath + virtPath);
                    break;
                case WebPathType.Virtual:
                // ReSharper disable once RedundantEmptySwitchSection
                default: path = buildVirtualPath(virtPath); break;
            }
            return path;
        }

        private static string buildVirtualPath(string virtPath)
        {
            string path;
            HttpSessionState session = HttpContext.Current?.Session;
            // Cookieless sessions embed the id in the URL. Distributed deployments put it after
            // the root, as in /renlerio/(S(id))/site, and others put it before, as in
            // /(S(id))/renlerio/site.
            if (session != null && session.CookieMode == HttpCookieMode.UseUri)
            {
                // Example with root /renlerio/, path site/styles and session id abc: Distributed
                // gives /renlerio/(S(abc))/site/styles, any other model gives
                // /(S(abc))/renlerio/site/styles, and a session using cookies gives
                // /renlerio/site/styles.
                path = WebConfiguratorSettings.DeploymentModel == DeploymentModel.Distributed ?
                    _rootPath + GetSessionIdForUri() + "/" + virtPath : "/" + GetSessionIdForUri() + _rootPath + virtPath;
            }
            else
            {
                path = _rootPath + virtPath;
            }
            return path;
        }

        public static string GetSessionIdForUri()
        {
            var currentSession = HttpContext.Current?.Session;
            // Null without a session; otherwise the id wrapped as (S(id)), the form cookieless
            // sessions use in URLs.
            return currentSession != null ? "(S(" + HttpContext.Current.Session.SessionID + "))" : null;
        }

        public static string GetPath(WebPathEntry entry, string fileName, WebPathType type = WebPathType.Virtual)
        {
            // Physical paths are joined with Path.Combine, which uses the platform separator;
            // other types are joined with '/'. Example: folder /renlerio/site/pages and file
            // a.aspx give /renlerio/site/pages/a.aspx.
            return (WebPathType.Physical == type)
                       ? Path.Combine(GetPath(entry, type), fileName)
                       : GetPath(entry, type) + "/" + fileName;
        }

        public static string GetPath(WebUserPathEntry entry, string fileName, WebPathType type = WebPathType.Virtual)
        {
            return (WebPathType.Physical == type)
                       ? Path.Combine(GetPath(entry, type), fileName)
                       : GetPath(entry, type) + "/" + fileName;
        }

        /// <summary>
        /// This routine will identify the name of the root application where the 'renlerio'
        /// extension is installed.  This URL can be used to formulate a fully qualified link for
        /// resources offered through the application.  This routine currently will recognize
        /// simple installations (e.g. http://server/renlerio), nested installations
        /// (e.g. http://server/site1/renlerio), and multi-site installations
        /// (e.g. http://server/site1/renlerio/(S(X3452agLLSDLf))/appname).
        /// </summary>
        public static string GetRenlerioUrl()
        {
            string result = null;
            // Returns null when there is no session.
            if (HttpContext.Current?.Session != null)
            {
                var uri = HttpContext.Current.Request.Url;
                // The match is greedy, so it takes the last "/renlerio/" segment in the path.
                Match match = Regex.Match(uri.AbsolutePath, @"(?'EXPROOT'.*/renlerio)/", RegexOptions.ExplicitCapture);

                string exproot = match.Groups["EXPROOT"].Value;
                if (match.Success && !String.IsNullOrEmpty(exproot))
                {
                    result = String.Format(uri.IsDefaultPort ? "{0}://{1}{3}" : "{0}://{1}:{2}{3}",
                        uri.Scheme, uri.Host, uri.Port, exproot);
                }
                else result = uri.OriginalString;
            }
            return result;
        }

        #endregion

        #region Private Variables

        private static readonly string _rootPath;
        static readonly string[,] _paths;

        #endregion
    }
}
