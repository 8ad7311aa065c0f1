/*
 * Serves the configurator client's page and category requests from one HTTP handler.
 * ProcessRequest checks the site mode, matches the query string against a pattern with named
 * groups, and on INIT resets and re-initialises the compatibility engine kept in the user state.
 * It then dispatches on the HTTP method and the matched group. GET either renders the full
 * configurator UI or a please-wait transition page. POST either returns HTML for requested
 * categories or the client ids of categories that need sorting. Full UI responses are built by
 * buildConfiguratorClientUI into a ClientUIData object of HTML fragments, an inline init script
 * and queued UI actions, which is written out as JSON.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Linq;
using Renlerio.Common.Configuration;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.Messaging;
using Renlerio.Common.Utility;
using Renlerio.Common.Web;
using Renlerio.MPC.Common;
using Renlerio.MPC.Common.Exceptions;
using Renlerio.MPC.Common.Features;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.UI;
using Renlerio.MPC.Common.Web;
using Renlerio.MPC.WebComponents.Configurator.Controls;
using Renlerio.MPC.WebComponents.Configurator.UI;
using Renlerio.MPC.WebComponents.Configurator.UI.Controls;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Newtonsoft.Json;

namespace Renlerio.MPC.WebComponents.Configurator.Handlers
{
    public partial class ClientUI : ConfigHandlerBase
    {
        /// <summary>
        /// Shared by all requests; the named groups of its match (INIT, INITCHILD, HOME, UICHANGE,
        /// SAVINGTRANSITION, GETCATEGORYHTML, SORT) choose the branch taken in ProcessRequest.
        /// </summary>
        private static readonly Renlerio.RegexLib.WebConfig.RegRequestValidator _requestValidator =
            new Renlerio.RegexLib.WebConfig.RegRequestValidator();
        /// <summary>
        /// The checks run in a fixed order: site off, then query format, then maintenance. Each
        /// failure throws before any engine work is done, and nothing here catches the exceptions.
        /// </summary>
        public override void ProcessRequest(System.Web.HttpContext context)
        {
            ConfigSettings systemSettings = ExpSettings.User;
            // The timer stays null unless diagnostics run at Debug level, and the finally block
            // logs only when it is set.
            Stopwatch requestTimer = null;
            if (systemSettings.Diagnostics.Level == DiagLevel.Debug)
            {
                requestTimer = Stopwatch.StartNew();
                // The message is passed as a lambda, so the timestamp string is built only if the
                // channel asks for it.
                DiagOutputChannel.Send(DiagLevel.Debug, () => "Begin Request: " + DateTime.UtcNow.ToString("O"));
            }

            try
            {
                UserState userState = UserState.Get(true);

                // Buffering holds the output until the handler ends, so a later exception does not
                // leave a partly sent page.
                context.Response.Buffer = true;
                context.Response.ContentType = "text/html";
                // Every response reflects current session state, so none is marked as cacheable.
                context.Response.Cache.SetCacheability(System.Web.HttpCacheability.NoCache);

                // This is checked before validation, so an offline site raises
                // ConfiguratorOfflineException even for a malformed query.
                if (systemSettings.Site.OperatingMode == SiteOperatingMode.Off)
                { throw new ConfiguratorOfflineException(); }

                var match = _requestValidator.Match(context.Request.Url.Query); // Check the requested parameter format
                var matchedGroups = match.Groups;
                // Groups are read before Success is checked, but they are only used once the match
                // has succeeded.
                if (!match.Success) throw new Exception("An invalid request string was received; invalid parameters.");

                // The maintenance message comes from the user's localised string cache rather than
                // a fixed text.
                if (ExpSettings.IsSiteUnderMaintenance) throw new Exception(StringCache.GetStrings(userState)["ERROR_NOT_AVAILABLE"]);

                CompatEngine compatEngine;

                // Only INIT rebuilds the engine; every other request depends on an engine left in
                // the user state by an earlier INIT.
                if (matchedGroups["INIT"].Success)
                {
                    // if we're doing a fresh config/reCONFIG, clear out any residual state (which shouldn't exist)
                    userState.CompatEngineGraph?.Clear();

                    var sessionSettings = userState.InitSettings;

                    // A null InitSettings means no initialisation context reached this request
                    // through session state.
                    if (sessionSettings == null) throw new Exception("Unable to resolve initialization context for request; please verify that SessionState and Cookies are properly configured for the site.");

                    // Pick up the time zone from the 'X-Exp-Browser-Time-Zone' http request header sent by the client.
                    if (sessionSettings.UserTimeZoneInfo == null)
                    {
                        // The header is read only when no time zone is set yet, so the first value
                        // received sticks for these settings. A missing header leaves it null.
                        var zoneHeader = context.Request.Headers.Get("X-Exp-Browser-Time-Zone");
                        if (zoneHeader != null)
                            sessionSettings.UserTimeZoneInfo = Globals.TimeZoneMapper.GetTimeZoneInfo(zoneHeader);
                    }

                    // The engine is read back from userState.CompatEngineGraph right after this
                    // call. If the graph or its engine is still missing, the request fails with
                    // the exception below.
                    Globals.InitializeCompatibilityEngine(sessionSettings);
                }

                compatEngine = userState.CompatEngineGraph?.CompatEngine;

                if (compatEngine == null)
                    throw new Exception("The Renlerio Compatibility Engine has not been initialized.");

                // Only exact "GET" and "POST" are handled; any other method, or a GET or POST
                // whose group is not listed, ends with no body written.
                if ("GET" == context.Request.HttpMethod)
                {
                    // Show the status bar time zone?
                    var showTimezone = systemSettings.Site.UserInterface.StatusBar.ShowCurrentTimeZone;

                    if (matchedGroups["UICHANGE"].Success)
                    {
                        // Passing true makes buildConfiguratorClientUI reset graph state when the
                        // current step is not Configure.
                        buildConfiguratorClientUI(context, userState, compatEngine, showTimezone, true);
                    }
                    else if (matchedGroups["HOME"].Success)
                    {
                        // HOME returns to the configuration selection screen. When configurations
                        // exist it is opened in Reopen mode, and one in progress is first stripped
                        // of undo history and reinitialised.
                        var graph = userState.CompatEngineGraph;

                        if (graph.ConfigurationCount > 0)
                        {
                            if (graph.IsConfigurationInProgress)
                            {
                                // get rid of any config pop sessions because we are starting over
                                graph.UndoHistory.Clear();

                                // reinit the compat engine to be sure we're not in edit-saved mode
                                graph.ReInitCompatEngine(ReinitializeAction.GoToConfigure);
                            }

                            // buildConfiguratorClientUI sets this back to Default in its finally
                            // block, so Reopen lasts for this single render.
                            graph.ConfigurationSelectionScreen = ConfigurationSelectionScreenMode.Reopen;
                        }
                        else
                        {
                            graph.ConfigurationSelectionScreen = ConfigurationSelectionScreenMode.Default;
                        }

                        buildConfiguratorClientUI(context, userState, compatEngine, showTimezone);
                    }
                    else if (matchedGroups["SAVINGTRANSITION"].Success)
                    {
                        var strings = StringCache.GetStrings(userState);
                        // The localised text is HTML-encoded here because PleaseWait receives it
                        // as plain Text.
                        buildRedirectClientUI(context, context.Server.HtmlEncode(strings["TRANS_SAVE"]));
                    }
                    else if (matchedGroups["INIT"].Success || matchedGroups["INITCHILD"].Success)
                    {
                        // INIT and INITCHILD render the same full UI; they differ only in whether
                        // the engine was rebuilt above.
                        buildConfiguratorClientUI(context, userState, compatEngine, showTimezone);
                    }
                }
                else if ("POST" == context.Request.HttpMethod)
                {
                    // Get the posted data string
                    var scriptJson = getPostedData(context.Request);

                    // The body is JSON with engineId, cats, isPop, popState, pinnedCatIds,
                    // isInitialLoad and tabId. A missing member makes the dynamic access throw.
                    if (matchedGroups["GETCATEGORYHTML"].Success)
                    {
                        dynamic scriptObj = JsonConvert.DeserializeObject<object>(scriptJson);

                        // The engine is looked up by the posted id, so it may be a child engine
                        // rather than the graph's root compatEngine.
                        CompatEngine engine = userState.CompatEngineGraph.GetCompatEngine(scriptObj.engineId.ToObject<string>());
                        string[] postedCatIds = scriptObj.cats.ToObject<string[]>();
                        // bool.Parse throws on any text other than "true" or "false"
                        // (case-insensitive), unlike isInitialLoad below, which falls back to
                        // false.
                        bool isPop = bool.Parse(scriptObj.isPop.ToObject<string>());
                        // A JSON null for popState gives a null string, which Enum.TryParse below
                        // rejects.
                        string popStateString = scriptObj.popState.Value != null ? scriptObj.popState.ToObject<string>() : null;
                        string[] pinnedCatIds = scriptObj.pinnedCatIds.ToObject<string[]>();
                        string initialLoadString = scriptObj.isInitialLoad.ToObject<string>();

                        PopOutState? currentPopOutState = null;
                        PopOutState parsedPopOutState;
                        // Parsing ignores case. A null or unknown name leaves currentPopOutState
                        // null instead of failing.
                        if (Enum.TryParse(popStateString, true, out parsedPopOutState))
                            currentPopOutState = parsedPopOutState;

                        bool isInitialLoad;
                        // Unparsable or null text leaves isInitialLoad false.
                        bool.TryParse(initialLoadString, out isInitialLoad);

                        string tabId = scriptObj.tabId.Value != null ? scriptObj.tabId.ToObject<string>() : null;

                        if (tabId != null)
                        {
                            // A posted tab replaces the posted category list with every category
                            // on that tab whose JoinBehavior is None.
                            postedCatIds = engine.CategoryOptionInfo.EnumCategoriesForTab(tabId)
                                .Where(x => x.JoinBehavior == JoinBehavior.None)
                                .Select(x => x.ClientId).ToArray();
                        }

                        if (postedCatIds != null)
                        {
                            foreach (var cat in engine.CategoryOptionInfo.EnumCategoriesByClientId(postedCatIds))
                            {
                                // SyncLast runs on each requested category before any HTML is
                                // rendered for it.
                                cat.SyncLast();
                            }
                        }

                        var result = new CategoryUpdateResponse(engine, postedCatIds, isInitialLoad, isPop, currentPopOutState, pinnedCatIds, tabId);
                        // This must run before GetJsonText and ActionStack are read, because it
                        // fills both.
                        result.BuildResponseData();

                        var templateScriptWriter = new SimpleHtmlWriter();
                        // Cached property-grid templates are appended as script, and the category
                        // HTML goes in BodyContent.
                        PropertyGridTemplateCache.RenderCachedItemsAppend(templateScriptWriter.Writer, userState, engine);

                        // BodyContent holds the id/html array already serialised to JSON text, so
                        // the client receives it as a string inside this object.
                        var respData = new ClientUIData()
                        {
                            BodyContent = result.GetJsonText(),
                            InitScripts = templateScriptWriter.GetText(),
                            FeatureActions = result.ActionStack
                        };

                        Serializer.WriteJson(context.Response.Output, respData);
                    }
                    else if (matchedGroups["SORT"].Success)
                    {
                        // for background category sorting
                        var cats = compatEngine.CategoryOptionInfo.EnumCategories(c => c.IsSortRequired())
                            .Select(c => c.ClientId).ToArray();

                        // The response is a bare JSON array of client ids, written straight to the
                        // output stream with a null encoding argument.
                        Serializer.WriteJson(context.Response.OutputStream, cats, null);
                    }
                }
            }
            finally
            {
                // Runs even when the request threw, so a started timer always produces an End
                // Request message.
                if (requestTimer != null)
                {
                    requestTimer.Stop();
                    DiagOutputChannel.Send(DiagLevel.Debug, () =>
                                                                         "End Request: " + DateTime.UtcNow.ToString("O") +
                                                                         "\r\n" +
                                                                         "Elapsed Time: " +
                                                                         requestTimer.ElapsedMilliseconds + " ms");
                }
            }

        }

        /// <summary>
        /// Reads the whole body as one string; disposing the reader also closes the request input
        /// stream.
        /// </summary>
        private static string getPostedData(System.Web.HttpRequest req)
        {
            using (var reader = new StreamReader(req.InputStream))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Renders the PleaseWait user control inside a throwaway IntermediatePage straight to the
        /// response output.
        /// </summary>
        private static void buildRedirectClientUI(System.Web.HttpContext context, string transitionPageText)
        {
            var writer = new System.Web.UI.HtmlTextWriter(context.Response.Output);
            using (var page = new IntermediatePage())
            {
                var ctl = page.LoadControl(WebPath.GetPath(WebPathEntry.ConfiguratorUI, "PleaseWait.ascx", WebPathType.Virtual));
                // Gives the loaded control a fixed ID.
                ctl.ID = "ctl";
                ((PleaseWait)ctl).Text = transitionPageText;
                page.Controls.Add(ctl);
                page.RenderControl(writer);
            }
        }

        /// <summary>
        /// Builds the full configurator UI as JSON. It collects status flags from the UI
        /// definition, writes client globals into an inline script, renders the page body, category
        /// bar, toolbar and quick action bar, and then attaches the queued UI actions.
        /// </summary>
        private static void buildConfiguratorClientUI(System.Web.HttpContext context, UserState userState, CompatEngine compatEngine, bool showTimezone, bool isUiChange = false)
        {
            var respData = new ClientUIData();
            var graph = userState.CompatEngineGraph;
            // The step is read before any reset only to decide whether the reset happens.
            var step = userState.GetCurrentStep(compatEngine);

            // On a UI change outside Configure the graph state is reset, so the step is
            // read again afterwards.
            if (isUiChange && step != ConfigStep.Configure)
            {
                graph.ResetGraphState();
            }

            var uiDefn = userState.GetUIDefn(null, true, null, false, null, null, null);
            var currentStep = userState.GetCurrentStep(compatEngine);

            // A child configuration in the Configure step also carries its parent's configuration
            // state.
            if (uiDefn.IsChildConfig && ConfigStep.Configure == currentStep)
            {
                var parentEngine = graph.CompatEngine;
                respData.ConfigResponse = graph.Postback.GetParentalConfigState(parentEngine, false);
            }

            var catBarWriter = new SimpleHtmlWriter();
            var scriptWriter = new SimpleHtmlWriter();
            try
            {
                // Errors count if the UI definition or any engine anywhere in the graph reports
                // them.
                respData.ErrorsExist = uiDefn.HasErrors || graph.EnumCompatEnginesNonOrdered().Any(e => e.HasErrors);
                // Any non-zero lock state counts as locked.
                respData.IsLocked = uiDefn.LockState != 0;
                respData.IsDraft = uiDefn.IsDraft;
                respData.CanUndo = graph.UndoHistory.Count > 0;
                respData.HasMessages = uiDefn.HasPendingMessages;
                respData.MsgResponseId = uiDefn.MsgResponseId;
                respData.StatusBarContent = uiDefn.Settings.StatusBar;
                respData.AutoFocusCategory = uiDefn.Settings.AutoFocusCategory;
                respData.LaunchPickerOnFocus = uiDefn.Settings.LaunchPickerOnFocus;
                respData.ShowFixErrorsButton = uiDefn.ShowFixErrorsButton;

                // The time zone action must be enqueued before DumpUiActionQueue below, which
                // moves the queue into FeatureActions.
                if (showTimezone)
                {
                    var actionQueue = uiDefn.UiActionQueue;
                    var timeZoneAction = StatusBarFeature.ShowTimeZone(userState.ConfigContext.UserTimeZone, ExpSettings.User.Site.UserInterface.UserTimeZoneDeviceOverride);
                    actionQueue.Enqueue((timeZoneAction.Item1, timeZoneAction.Item2));
                }

                var engine = graph.CompatEngine;
                var isRootConfig = engine.IsRootConfig;
                var timeZoneId = Globals.TimeZoneMapper.GetUnicodeTimeZoneId(userState.TimeZone);
                var surfaceHelper = new ConfigSurfaceHelper();

                // Each statement sets a client global. String values are wrapped in double quotes,
                // while numbers and flags are written bare.
                scriptWriter.Writer.Write(surfaceHelper.GetInitInlineScript());
                scriptWriter.Writer.Write("JS.DateUtil.userTimeZoneId=\"{0}\";", timeZoneId);
                scriptWriter.Writer.Write("JSUI.Configurator.engineId=\"{0}\";", engine.Id);
                scriptWriter.Writer.Write("JSUI.Configurator.psId={0};", engine.PublishSetId);
                scriptWriter.Writer.Write("JSUI.Configurator.psGuid=\"{0}\";", engine.PublishSetGuid.ToString());
                // The flag is the inverse of IsRootConfig.
                scriptWriter.Writer.Write("JSUI.Configurator.isChildConfig={0};", isRootConfig ? "false" : "true");
                // True only when a configuration is in progress and the step is Configure.
                scriptWriter.Writer.Write("JSUI.Configurator.isConfiguring={0};", graph.IsConfigurationInProgress && ConfigStep.Configure == currentStep ? "true" : "false");
                // getConfigData returns a JSON object, so it is written as a script literal.
                scriptWriter.Writer.Write("JSUI.Configurator.configData=" + getConfigData(engine) + ";");
                scriptWriter.Writer.Write("EXP_CURRENTPAGE=\"{0}\";", uiDefn.PageType);
                // The read-only flag is the inverse of CanEdit.
                scriptWriter.Writer.Write("EXP_CONFIGREADONLY={0};", uiDefn.UserAccess.CanEdit() ? "false" : "true");

                if (ConfigStep.Configure == currentStep)
                {
                    // The cast relies on the settings being ConfigureSettings whenever the step is
                    // Configure.
                    var configureSettings = (ConfigureSettings)uiDefn.Settings;
                    scriptWriter.Writer.Write("EXP_SAVEONERROR=" + (configureSettings.CanSaveOnError ? "1" : "0") + ";");
                    scriptWriter.Writer.Write("EXP_HASDEFERREDRULES=" + (engine.HasDeferredRulesInSelfOrChildren() ? "true" : "false") + ";");

                    var modelChangeBehavior = userState.ConfigContext?.ModelChangeBehavior ?? ModelChangeBehavior.None;
                    // Prompt is written as None when the series has at most one model. For
                    // example, with a model count of 1 the script gets
                    // EXP_MODELCHANGEBEHAVIOR="None".
                    if (modelChangeBehavior == ModelChangeBehavior.Prompt)
                    {
                        var modelCount = graph.Constraints.GetModelCount(graph.CompatEngine.SeriesId);
                        if (modelCount <= 1)
                            modelChangeBehavior = ModelChangeBehavior.None;
                    }

                    scriptWriter.Writer.Write(string.Format("EXP_MODELCHANGEBEHAVIOR=\"{0}\";", modelChangeBehavior));
                }

                var effectiveDate = userState.EffectiveConfigurationDate;
                if (isRootConfig && effectiveDate != null && effectiveDate.UserCanEditDate(currentStep))
                {
                    // Only the change-behaviour bits are kept. If Settings is null the result is
                    // null, and ChangeBehavior_Prompt is written instead.
                    var changeBehavior = effectiveDate.Settings?.Behavior & ConfigDateBehavior.ChangeBehaviorMask;
                    scriptWriter.Writer.Write(string.Format("EXP_ECDCHANGEBEHAVIOR=\"{0}\";", changeBehavior ?? ConfigDateBehavior.ChangeBehavior_Prompt));
                }

                respData.BodyContent = buildDocumentHtml(uiDefn);
                PropertyGridTemplateCache.RenderCachedItems(scriptWriter.Writer, userState, engine);

                var categoryBar = uiDefn.Settings.CategoryBar;
                // Without a category bar, categories are null and grouping is off.
                var categories = categoryBar?.EnumCategories();
                var groupCategories = categoryBar != null && categoryBar.GroupCategories;
                var categoryList = new CategoryList(catBarWriter.Writer, categories, uiDefn.Strings, groupCategories);
                categoryList.Render();

                respData.CategoryBarContent = catBarWriter.GetText();
                respData.ToolbarContent = ToolBar.BuildHtml(uiDefn);
                respData.QuickActionBarContent = QuickActionBar.BuildHtml(uiDefn);

                var initScripts = scriptWriter.GetText();
                // An empty script becomes null rather than an empty string.
                respData.InitScripts = string.IsNullOrEmpty(initScripts) ? null : initScripts;

                // Appending to a null InitScripts yields just the culture script. The culture name
                // is recorded only when a script was found.
                if (userState.IsFormattingCultureScriptNeeded)
                {
                    var cultureScript = WebUtil.LoadCultureScript(userState.FormattingCulture.Name);
                    if (!string.IsNullOrEmpty(cultureScript))
                    {
                        respData.InitScripts += cultureScript;
                        userState.ClientFormattingCultures.Add(userState.FormattingCulture.Name);
                    }
                }

                // Moves every queued action, including the time zone one, into the response.
                respData.FeatureActions = uiDefn.DumpUiActionQueue();
                Serializer.WriteJson(context.Response.Output, respData);
            }
            finally
            {
                // Runs even when rendering throws, so the writers are released and the Reopen
                // selection mode never outlives one render.
                catBarWriter.Dispose();
                scriptWriter.Dispose();
                graph.ConfigurationSelectionScreen = ConfigurationSelectionScreenMode.Default;
            }
        }

        /// <summary>
        /// Builds a small JSON object. It is {} when the engine is null or has no series, holds
        /// only seriesId when no model is set, and otherwise has seriesId, modelId and a categories
        /// array of {cid, id, desc} objects.
        /// </summary>
        private static string getConfigData(CompatEngine engine)
        {
            var stringWriter = new StringWriter();
            var json = new JsonTextWriter(stringWriter);
            json.WriteStartObject();
            if (engine != null && SeriesIdentifier.Unspecified != engine.Series)
            {
                json.WritePropertyName("seriesId");
                json.WriteValue(engine.SeriesId);
                if (Renlerio.Common.PriceListModelIdentifier.Unspecified != engine.Model)
                {
                    json.WritePropertyName("modelId");
                    json.WriteValue(engine.ModelId);
                    json.WritePropertyName("categories");
                    json.WriteStartArray();
                    foreach (var category in engine.CategoryOptionInfo.EnumCategories())
                    {
                        json.WriteStartObject();
                        json.WritePropertyName("cid");
                        json.WriteValue(category.ClientId);
                        json.WritePropertyName("id");
                        json.WriteValue(category.Id);
                        json.WritePropertyName("desc");
                        json.WriteValue(category.Description);
                        json.WriteEndObject();
                    }
                    json.WriteEndArray();
                }
            }
            json.WriteEndObject();
            return stringWriter.ToString();
        }

        /// <summary>
        /// Renders a PageSection for the UI definition into a string. It is shared by the full UI
        /// and the per-category responses.
        /// </summary>
        private static string buildDocumentHtml(UIDefn uiDefn)
        {
            using (var htmlWriter = new SimpleHtmlWriter())
            {
                var section = new PageSection(uiDefn);
                section.RenderControl(htmlWriter.Writer);
                return htmlWriter.GetText();
            }
        }

        /// <summary>
        /// The values equal the HTTP methods and match group names that ProcessRequest writes as
        /// literals.
        /// </summary>
        private static class Consts
        {
            internal const string GET = "GET";
            internal const string POST = "POST";
            internal const string INIT = "INIT";
            internal const string INITCHILD = "INITCHILD";
            internal const string SORT = "SORT";
            internal const string UICHANGE = "UICHANGE";
            internal const string HOME = "HOME";
            internal const string SAVINGTRANSITION = "SAVINGTRANSITION";
            internal const string GETCATEGORYHTML = "GETCATEGORYHTML";
        }
    }
}
