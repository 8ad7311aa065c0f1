using Renlerio.Common.Configuration.Settings;
using Renlerio.MPC.Common.Exceptions;
using Renlerio.MPC.Common.Integration;
using Renlerio.Common.Utility;
using System;
using System.Runtime.InteropServices;
using System.Web;

namespace Renlerio.MPC.WebComponents.Configurator
{
    /// <summary>
    /// Renlerio CPQ HTTP module that handles uncaught errors in a common manner.
    /// </summary>
    public sealed class ConfiguratorErrorModule : IHttpModule
    {
        void IHttpModule.Init(HttpApplication application)
        {
            // Error fires for exceptions that escape any handler in the request pipeline, so every
            // branch below ends in the same error page.
            application.Error += new EventHandler(WebSite_Error);
        }

        void IHttpModule.Dispose() { }

        private static void WebSite_Error(object sender, EventArgs e)
        {
            HttpApplication application = (HttpApplication) sender;
            HttpServerUtility serverUtil = application.Server;
            Exception lastError = serverUtil.GetLastError();

            // If an HttpUnhandledException occurs (i.e. when .NET cannot create a new
            // session), redirect to the Expl custom error page.
            if (lastError is HttpUnhandledException)
            {
                // No logging happens on this path, unlike the HttpException branch below.
                redirect(application);
                return;
            }

            // If ADO.NET encounters an error that it is unable to identify, this
            // exception is raised to the web app.  Redirect to ErrorView.aspx that
            // pulls back a database message to inform the end user what happened.
            ExternalException externalEx = lastError as ExternalException;
            // 0x80004005 is E_FAIL. The unchecked cast turns the unsigned literal into the
            // negative int that ErrorCode returns; without it the comparison would not compile.
            if (externalEx != null && externalEx.ErrorCode == unchecked((int)0x80004005))
            {
                redirect(application);
                return;
            }

            // Log any HTTP exceptions that occur at the application layer.
            if (lastError is HttpException)
            {
                // This branch must follow the HttpUnhandledException check, because that type
                // derives from HttpException and would otherwise be logged here as well.
                Log.WriteException(lastError);
                redirect(application);
                return;
            }

            // If we get here, it might be a custom exception.  Log it and redirect.
            //
            // NOTE: This could be any number of exceptions.  For example: if the config db
            //       doesn't have a row in the CT_Configuration table with ConfigID = 0,
            //       an InvalidOperationException occurs.  The following is the code path:
            //
            //           ConfigStateStorage.ResolveRootConfigStateMgr()
            //           > GetConfigurationXml()
            //           > DataUtil.GetConfigurationXml()
            //
            //       This path is only for WebCommon.SessionCompatEngine and similar
            //       properties used by non-xstart entry points.
            //       
            redirect(application);
        }

        /// <summary>
        /// Server.Transfer keeps the original URL and runs the error page in the same request;
        /// CompleteRequest then skips the remaining pipeline events.
        /// </summary>
        private static void redirect(HttpApplication app)
        {
            // Ensure buffered output gets flushed prior to response modification
            if (app.Response.BufferOutput)
            {
                // Clear drops any partial page output already buffered, so it does not show up
                // ahead of the error view.
                app.Response.Clear();
            }
            
            app.Server.Transfer(WebPath.GetPath(WebPathEntry.WebConfiguratorPath, "ErrorView.aspx", WebPathType.Reference));
            app.CompleteRequest();
        }
    }
}
