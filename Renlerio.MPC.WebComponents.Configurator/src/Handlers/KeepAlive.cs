/*
 * Runs a server-side keep-alive. A static timer periodically POSTs to a configured base URL plus
 * this handler's path. A request to the handler starts or stops that timer, or, when the timer
 * already exists, runs cache warm-up work. The first request without ?stop calls Init, which
 * creates the timer. Later requests find it running and, if no warm-up holds the semaphore, they
 * initialize the compatibility engine, backfill caches and preload model caches. Kill disposes the
 * timer and cancels any warm-up in flight. All of this state is static and shared by every handler
 * instance in the process.
 */
using System;
using System.Globalization;
using System.Net.Http;
using System.Threading;
using System.Web;
using System.Web.SessionState;
using Renlerio.Common.Configuration;
using Renlerio.Common.Utility;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.Services.WebConfigurator;
using Renlerio.Services.WebConfigurator.Contracts;

namespace Renlerio.MPC.WebComponents.Configurator.Handlers
{
    public class KeepAlive : IHttpHandler, IRequiresSessionState
    {
        // Lock used to prevent multiple concurrent keep-alives.
        private static readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);

        // Service permissions determine whether the request is originating from the integrated dispatcher (.DISPATCH)
        // or from the Renlerio-provided keep-alive service (.KEEPALIVE), or from another user agent (usually .SESSION_WEB)
        public const string RequestAgentName = "Renlerio KeepAlive";

        /// <summary>
        /// Null means not running. Init, Stop and Kill all test or set this field, and volatile
        /// makes an assignment made by one request visible to the others.
        /// </summary>
        private static volatile Timer _keepAlive;

        // Cancellation token/source to cancel keep-alive processing.
        private static CancellationTokenSource _keepAliveCancel;

        bool IHttpHandler.IsReusable => false;


        void IHttpHandler.ProcessRequest(HttpContext context)
        {
            HttpResponse resp = context.Response;
            resp.ContentType = "text/html";
            resp.Cache.SetCacheability(HttpCacheability.Private);

            // Matches the exact suffix, ignoring case. A URL ending in ?stop or ?STOP stops the
            // keep-alive, but ?stop=1 or ?stop&x=1 falls through to the start path.
            if (context.Request.RawUrl.EndsWith("?stop", StringComparison.InvariantCultureIgnoreCase))
            {
                var ret = Stop();
                if (ret == KeepAliveStopResult.Success)
                {
                    resp.StatusCode = 200;
                    resp.Write("Success:  stopped.");
                }
                else if (ret == KeepAliveStopResult.NotRunning)
                {
                    resp.StatusCode = 200;
                    resp.Write("Success:  not running.");
                }
                else
                {
                    resp.StatusCode = 500;
                    resp.Write("Failed:  please check server logs for more detail.");
                }
            }
            else
            {
                var ret = Init();
                if (ret == KeepAliveInitResult.Success)
                {
                    resp.StatusCode = 200;
                    resp.Write("Success:  started.");
                }
                else if (ret == KeepAliveInitResult.AlreadyRunning)
                {
                    // Already running..
                    // ..check if processing is outstanding, if so, process it.
                    if (_semaphore.CurrentCount == 1)
                    {
                        // We have processing outstanding, initialize cancellation.
                        _keepAliveCancel = new CancellationTokenSource();
                        // Takes the single slot. While it is held, other requests see a count of 0
                        // and answer "currently processing" without waiting. The token source is
                        // created before this line so that Kill can cancel the run.
                        _semaphore.Wait();

                        try
                        {
                            // Init user/compat-engine.
                            _keepAliveCancel.Token.ThrowIfCancellationRequested();
                            Log.Write("Server-side keep-alive (started processing).", LogVerbosity.High);
                            // The engine is set up with an unauthenticated connection, build mode,
                            // invariant cultures and line item -1, so the warm-up uses no culture
                            // or line item from the request.
                            var settings = new WebConfiguratorInitSettings
                            {
                                ConnectParameters = ConnectionHelper.Build(new ConfigHeader(), new UnauthenticatedConnectInfo()),
                                Mode = Common.ConfiguratorMode.Build,
                                UILanguageCulture = CultureInfo.InvariantCulture,
                                FormattingCulture = CultureInfo.InvariantCulture,
                                LineItemId = -1
                            };
                            Globals.InitializeCompatibilityEngine(settings);

                            // Backfill caches.
                            _keepAliveCancel.Token.ThrowIfCancellationRequested();
                            MasterCacheUtil.BackfillCaches();

                            // Preload models.
                            _keepAliveCancel.Token.ThrowIfCancellationRequested();
                            // The token is passed in so that a Kill can interrupt preloading. The
                            // checks between steps stop the run at step boundaries, and the
                            // resulting OperationCanceledException lands in the catch below.
                            MasterCacheUtil.PreloadModelCaches(_keepAliveCancel.Token);
                            _keepAliveCancel.Token.ThrowIfCancellationRequested();
                            Log.Write("Server-side keep-alive (finished processing).", LogVerbosity.High);
                        }
                        catch (Exception ex)
                        {
                            // Errors, including cancellation, are only logged, and the response
                            // below still reports success.
                            Log.WriteException(ex, "Error during execution of server-side keep-alive.");
                        }
                        finally
                        {
                            // Released in finally, so a failed or cancelled run does not leave
                            // later requests reporting "currently processing".
                            _semaphore.Release();
                        }

                        resp.StatusCode = 200;
                        resp.Write("Success:  already running.");
                    }
                    else
                    {
                        resp.StatusCode = 200;
                        resp.Write("Success:  already running (currently processing).");
                    }
                }
                else if (ret == KeepAliveInitResult.NotConfigured)
                {
                    resp.StatusCode = 200;
                    resp.Write("Not currently configured on the server.");
                }
                else
                {
                    resp.StatusCode = 500;
                    resp.Write("Failed:  please check server logs for more detail.");
                }
            }
        }

        /// <summary>
        /// Returns AlreadyRunning if the timer exists and NotConfigured if the interval is 0 or the
        /// URL is empty. Otherwise it creates the timer. The callback is built before these checks
        /// but is used only when a timer is created.
        /// </summary>
        public KeepAliveInitResult Init()
        {
            var keepAliveCallback = new TimerCallback(state =>
            {
                // During maintenance the tick does nothing, but the timer keeps firing and pings
                // again on the next interval.
                if (Renlerio.Common.Configuration.Settings.ExpSettings.IsSiteUnderMaintenance)
                {
                    var keepAliveDeferred = "Server-side keep-alive deferred.  Site is under maintenance.";
                    Log.WriteDiagIf(LogVerbosity.Medium, () => keepAliveDeferred);
                    return;
                }

                Log.WriteDiagIf(LogVerbosity.High, () =>
                {
                    var interval = SeriesCacheSettings.KeepAliveInterval;
                    return "Server-side keep-alive (Interval: " + interval.ToString(CultureInfo.InvariantCulture) + " minute" + (interval != 1 ? "s" : string.Empty) + ").";
                }, LogVerbosity.High);

                // Call the pinger URL, and discard the response.
                try
                {
                    using (HttpClientHandler handler = new HttpClientHandler()
                    {
                        UseDefaultCredentials = false,
                        Credentials = SeriesCacheSettings.GetKeepAliveCredentials()
                    })
                    {
                        using (var client = new HttpClient(handler))
                        {
                            // No timeout is set, because the handler at this URL may run the whole
                            // warm-up before it answers.
                            client.Timeout = System.Threading.Timeout.InfiniteTimeSpan;
                            client.DefaultRequestHeaders.Add("User-Agent", RequestAgentName);
                            // Appends the handler path to the trimmed base, so a base ending in
                            // /app yields .../app/configurator/handlers/KeepAlive.ashx. No ?stop
                            // is added, so the receiving handler takes the start path.
                            var url = new Uri(SeriesCacheSettings.KeepAliveUrl.TrimSlash() + "/configurator/handlers/KeepAlive.ashx");
                            var postTask = client.PostAsync(url, new StringContent(string.Empty));
                            // Blocks this tick's thread until the response arrives. Timer ticks
                            // run on thread-pool threads, so a slow response does not delay the
                            // next tick, which may overlap it.
                            postTask.Wait();
                            if (postTask.Result.StatusCode != System.Net.HttpStatusCode.OK)
                            {
                                Log.WriteError(string.Format("Error occurred during server-side keep-alive.  Response code: {0}", postTask.Result.StatusCode));
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.WriteException(ex, "Error occurred during server-side keep-alive.  Terminating Keep-alive.");
                    // Any exception, including a connection failure, stops the timer until a later
                    // request calls Init again.
                    Kill();
                }
            });

            // Early exit.. already initialized.
            if (_keepAlive != null) return KeepAliveInitResult.AlreadyRunning;

            // Early exit.. not configured for Keep-Alive
            if (SeriesCacheSettings.KeepAliveInterval == 0 || string.IsNullOrEmpty(SeriesCacheSettings.KeepAliveUrl))
                return KeepAliveInitResult.NotConfigured;

            try
            {
                // The timer is set up to preserve consistent keep-alive, not the interval between completion of the keep-alive.
                var interval = SeriesCacheSettings.KeepAliveInterval * 60 * 1000;
                // The period equals the due time, so the first ping comes one full interval after
                // start. For example, KeepAliveInterval 5 gives 5 * 60 * 1000 = 300000 ms.
                _keepAlive = new Timer(keepAliveCallback, null, interval, interval);
                return KeepAliveInitResult.Success;
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, "Error during initialization of server-side keep-alive.");
                return KeepAliveInitResult.Failure;
            }
        }

        /// <summary>
        /// Checks only the timer. When the timer is null, Stop returns NotRunning without touching
        /// _keepAliveCancel.
        /// </summary>
        public KeepAliveStopResult Stop()
        {
            // Early exit.. not running.
            if (_keepAlive == null) return KeepAliveStopResult.NotRunning;

            try
            {
                Kill();
                return KeepAliveStopResult.Success;
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, "Error stopping server-side keep-alive.");
                return KeepAliveStopResult.Failure;
            }
        }

        /// <summary>
        /// Disposes the timer and cancels the current warm-up, setting both fields to null so Init
        /// can start fresh. It is called from Stop and from the timer callback on failure.
        /// Disposing the timer does not wait for a tick that is already running.
        /// </summary>
        public void Kill()
        {
            if (_keepAlive != null)
            {
                _keepAlive.Dispose();
                _keepAlive = null;
            }
            if (_keepAliveCancel != null)
            {
                // Cancelling makes the next ThrowIfCancellationRequested in the warm-up throw,
                // which ends that run through its catch and finally.
                _keepAliveCancel.Cancel();
                _keepAliveCancel = null;
            }
        }
    }
}
