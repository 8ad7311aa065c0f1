/*
 * Renders an imaging request into the HTTP response using read-only session access. An
 * ImagingQuery is built from the request and rejected when the site is off, when the site is under
 * maintenance and the query lacks a publish set ID or configuration XML, or when the query is
 * invalid. Every exception, including these rejections, is logged and rendered through
 * ImagingRenderer.RenderException. At diagnostics level 3, timing messages are sent at the start
 * and end of the request.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Web;
using System.Web.SessionState;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.Messaging;
using Renlerio.Common.Utility;
using Renlerio.MPC.Common.Exceptions;
using Renlerio.MPC.Common.Imaging;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.Web;

namespace Renlerio.MPC.WebComponents.Configurator.Handlers
{
	public class Imaging : ConfigHandlerBase, IReadOnlySessionState, IRequiresSessionState
	{
		public override void ProcessRequest(HttpContext context)
		{
			Stopwatch requestTimer = null;

			// The timer exists only at level 3; the finally block relies on it being null
			// otherwise.
			if (3 == ExpSettings.Diagnostics.Level)
			{
				requestTimer = Stopwatch.StartNew();

				DiagOutputChannel.Send(3, () => $"Begin Request: {DateTime.UtcNow:O}", MessageType.Timing);
			}

			var httpRequest = context.Request;
			var httpResponse = context.Response;

			try
			{
				httpResponse.BufferOutput = true;
				httpResponse.ContentType = "text/html";
				httpResponse.Cache.SetCacheability(HttpCacheability.NoCache);

				if (ExpSettings.Site.OperatingMode == SiteOperatingMode.Off)
				{
					throw new ConfiguratorOfflineException();
				}

				var imagingQuery = ImagingQuery.FromHttpRequest(httpRequest);

				if (ExpSettings.IsSiteUnderMaintenance)
				{
					// During maintenance, only requests that carry both a publish set ID and
					// configuration XML are served.
					if ((!imagingQuery.PublishSetId.HasValue) || (null == imagingQuery.ConfigurationXml))
						throw new Exception(StringCache.GetStrings(null, null)["ERROR_NOT_AVAILABLE"]);
				}

				string strMessages;

				if (!imagingQuery.IsValid(out strMessages))
				{
					throw new Exception("Invalid imaging request; " + strMessages);
				}

				ImagingRenderer.RenderToResponse(httpResponse, imagingQuery);

				return;
			}
			catch (Exception ex)
			{
				Log.WriteException(ex, "Error Rendering Composition");

				ImagingRenderer.RenderException(httpResponse, ex, "Error rendering imaging request.");
			}
			finally
			{
				if (null != requestTimer)
				{
					requestTimer.Stop();

					DiagOutputChannel.Send(3, () => $"End Request: {DateTime.UtcNow:O}\r\nElapsed Time: {requestTimer.ElapsedMilliseconds} ms", MessageType.Timing);
				}
			}
		}

		public override bool IsReusable
		{
			// The handler keeps all of its request state in locals, so a single instance can serve
			// successive requests.
			get { return true; }
		}
	}
}
