/*
 * Serves the configurator's client postbacks and writes a JSON reply for each. ProcessRequest
 * reads the raw XML body and has PostBackXmlObj turn its first element into a ClientPostBackType,
 * an engine id and a value. It then resolves the session's UserState and the addressed
 * CompatEngine, and dispatches to one handle* method per action. Each handler changes state
 * through the CompatEngineGraph, its Postback object, ConfigurationMgr or the snapshot store, then
 * calls writeResponse. Replies are built from the nested ClientUpdateResponseBase subclasses or
 * from configurator responses, both serialized with the same JSON writer. Errors thrown by a
 * handler and not caught there reach ProcessRequest and become message responses.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Web;
using System.Web.Caching;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Xml;
using Renlerio.Common;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.Configurator;
using Renlerio.Common.Messaging;
using Renlerio.Common.Utility;
using Renlerio.MPC.Common;
using Renlerio.MPC.Common.Documents;
using Renlerio.MPC.Common.Features;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.Sdk.ConfigModel;
using Renlerio.MPC.Common.Configurator;
using Configuration = Renlerio.MPC.Common.Documents.Configuration;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.StateManagement.Undo;
using Renlerio.MPC.Common.UI;
using Renlerio.MPC.Common.UI.PostbackPayloads;
using Renlerio.MPC.Common.Web;
using Renlerio.RegexLib;
using Renlerio.RegexLib.WebConfig;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Renlerio.MPC.WebComponents.Configurator.Handlers
{
    public partial class ClientUpdate : ConfigHandlerBase
    {
        /// <summary>
        /// ASP.NET may serve several requests with one instance; per-request data here travels
        /// through parameters and locals.
        /// </summary>
        public override bool IsReusable => true;

        /// <summary>
        /// Entry point for every postback, covering guard checks, dispatch, error mapping and
        /// optional timing. An empty body is dropped before the try, so it never reaches the
        /// finally that logs the end of the request.
        /// </summary>
        public override void ProcessRequest(HttpContext context)
        {
            var webSettings = ExpSettings.User;

            // Stays null unless diagnostics level is 3; the finally block tests for null before
            // stopping and logging it.
            Stopwatch requestTimer = null;
            if (webSettings.Diagnostics.Level == 3)
            {
                requestTimer = Stopwatch.StartNew();
                DiagOutputChannel.Send(3,
                    () => "Begin Request: " + DateTime.UtcNow.ToString("O"),
                    MessageType.Debug);
            }

            var response = context.Response;
            // No-cache plus an already expired date keeps browsers and proxies from reusing an
            // earlier reply to the same URL.
            response.Cache.SetCacheability(HttpCacheability.NoCache);
            response.Expires = -1;

            string requestXml;
            try
            {
                // A read failure is logged and treated like an empty body, so the request ends
                // silently instead of throwing.
                requestXml = getRequestXml(context.Request);
            }
            catch (Exception er)
            {
                Log.WriteException(er, "Error reading ClientUpdate request.");
                requestXml = null;
            }

            if (string.IsNullOrWhiteSpace(requestXml))
            {
                DiagOutputChannel.Send(2, () => "Ignored postback; no content", MessageType.Information);
                return;
            }

            //Can be null if there was a cross-site request
            UserState userState = null;
            try
            {
                // The parser never throws; on bad XML it returns an object with Type None and a
                // null EngineId, which the next check turns into a silent return.
                var pb = new PostBackXmlObj(requestXml);

                if (pb.EngineId == null || pb.Type == ClientPostBackType.None) return;

                // The argument false is passed on as-is; a null result means no session state
                // could be found for this request.
                userState = UserState.Get(false);

                if (userState == null)
                {
                    Log.WriteError("Please verify that SessionState and Cookies are properly configured for the site.", "UserState Not Found for Request");

                    // Passes null for the strings because there is no user state to pick a string
                    // set from; the response is marked error and fatal.
                    writeResponse(response, new MessageClientUpdateResponse(StringCache.GetStrings(null)["ERROR_INVALID_STATE"], null, true, true));
                    return;
                }

                var graph = userState.CompatEngineGraph;
                // A missing graph or an unknown engine id both yield null here and end the request
                // without any reply body.
                var compatEngine = graph?.GetCompatEngine(pb.EngineId);

                if (compatEngine == null)
                {
                    //Engine not found for client post back.
                    DiagOutputChannel.Send(2, () => "Ignored postback: " + pb.Type, MessageType.Information);
                    return;
                }

                // Checked only after the engine lookup, so postbacks for unknown engines are
                // ignored even during maintenance.
                if (ExpSettings.IsSiteUnderMaintenance)
                {
                    writeResponse(response, new MessageClientUpdateResponse(StringCache.GetStrings(userState)["ERROR_NOT_AVAILABLE"], userState, true, true));
                    return;
                }

                DiagOutputChannel.Send(2, () => "Postback: " + pb.Type, MessageType.Information);

                // The client's message id is stored on the engine before dispatch, which lets the
                // handlers that follow read it back from the engine.
                compatEngine.MsgResponseId = pb.MsgResponseId;

                // Keep-alive, cancel, cancel-close, server-value reads and config switching leave
                // the postback counter unchanged; every other type, including ones the switch has
                // no case for, advances it before the handler runs.
                if (pb.Type != ClientPostBackType.KeepAlive
                    && pb.Type != ClientPostBackType.ActionCancel
                    && pb.Type != ClientPostBackType.ActionCancelClose
                    && pb.Type != ClientPostBackType.GetServerValue
                    && pb.Type != ClientPostBackType.ActionSwitchConfig)
                {
                    graph.Postback.IncrementPostbackId();
                }

                // Each case hands off to one handler. ActionSwitchConfig writes no reply body.
                // ActionFix runs only when the toolbar setting shows the fix button; otherwise
                // nothing is written.
                switch (pb.Type)
                {
                    case ClientPostBackType.KeepAlive:
                        handleKeepAlive(response, userState.ConfigContext, compatEngine);
                        break;
                    case ClientPostBackType.ConfigChange:
                    case ClientPostBackType.SelectSeries:
                    case ClientPostBackType.SelectModel:
                    case ClientPostBackType.UploadOptions:
                        handleConfigurationChange(response, pb, graph, compatEngine);
                        break;
                    case ClientPostBackType.GetServerValue:
                        handleGetServerValue(response, pb, compatEngine);
                        break;
                    case ClientPostBackType.ActionSave:
                    case ClientPostBackType.ActionSaveAndClose:
                    case ClientPostBackType.ActionSaveAndHome:
                    case ClientPostBackType.ActionSaveAndDuplicate:
                        handleSave(response, pb.Type, userState, graph, pb);
                        break;
                    case ClientPostBackType.ActionCancel:
                    case ClientPostBackType.ActionCancelClose:
                        handleCancel(response, pb.Type, userState);
                        break;
                    case ClientPostBackType.ActionSwitchConfig:
                        graph?.ApplyCompatEngine(pb.Value);
                        break;
                    case ClientPostBackType.ActionDeleteConfig:
                        handleDeleteConfig(response, userState, graph, compatEngine, pb.Value);
                        break;
                    case ClientPostBackType.ActionReset:
                        handleReset(response, userState, graph, compatEngine);
                        break;
                    case ClientPostBackType.ActionFix:
                        if (ExpSettings.Site.UserInterface.ToolBar.ShowFixErrorsButton) handleFix(response, userState, graph, compatEngine, pb.Value);
                        break;
                    case ClientPostBackType.ActionAddLineItem:
                        handleAddLineItem(response, userState, graph);
                        break;
                    case ClientPostBackType.ActionSelectLineItem:
                        handleSelectLineItem(response, userState, graph, pb.Value);
                        break;
                    case ClientPostBackType.ActionDeleteLineItem:
                        handleDeleteLineItem(response, userState, graph, pb.Value);
                        break;
                    case ClientPostBackType.ActionEditDuplicateLineItem:
                        handleEditDuplicateLineItem(response, userState, graph, pb.Value); break;
                    case ClientPostBackType.ActionBack:
                        handleBack(response, userState, graph, compatEngine);
                        break;
                    case ClientPostBackType.ActionBackToModel:
                        handleBackModel(response, userState, graph, compatEngine);
                        break;
                    case ClientPostBackType.ActionBackToLineItem:
                        handleBackToLineItem(response, graph);
                        break;
                    case ClientPostBackType.ActionValidateConfig:
                        handleValidateConfig(response, userState, pb.Value);
                        break;
                    case ClientPostBackType.ActionToggleDraftMode:
                        handleToggleDraftMode(response, userState, graph, compatEngine);
                        break;
                    case ClientPostBackType.ActionUndo:
                        handleUndo(response, pb, userState, graph, compatEngine);
                        break;
                    case ClientPostBackType.GoToCatPage:
                        handleGoToCatPage(response, graph, compatEngine, requestXml); break;
                    case ClientPostBackType.SortCat:
                        handleSortCat(response, graph, compatEngine, requestXml); break;
                    case ClientPostBackType.ActionConfigImport:
                        handleConfigImport(response, userState, graph, pb.Value);
                        break;
                    case ClientPostBackType.ActionLoadSnapshot:
                        handleLoadSnapshot(response, userState, pb.Value);
                        break;
                    case ClientPostBackType.ActionDiscardSnapshot:
                        handleDiscardSnapshot(response, userState, compatEngine, pb.Value);
                        break;
                    case ClientPostBackType.ActionChangeDate:
                        handleChangeDate(response, userState, compatEngine, pb.Value);
                        break;
                    case ClientPostBackType.ActionUIFeature:
                        handleFeatureMessaging(response, graph, compatEngine, userState, pb.Value, pb.Content);
                        break;
                }
            }
            catch (UserNotifyException usrEr)
            {
                // A UserNotifyException carries text for the user, so its message is shown as an
                // error without the fatal flag.
                writeResponse(response, new MessageClientUpdateResponse(usrEr.Message, userState, true));
            }
            catch (Exception er)
            {
                Log.WriteException(er, "An unexpected exception has been thrown in during a client postback: " + requestXml);
                // Any other failure is logged with the full request XML, and the client gets only
                // a generic message.
                writeResponse(response, new MessageClientUpdateResponse("Unable to process request.", userState, true));
            }
            finally
            {
                // Runs for every exit inside the try, early returns included, so the elapsed time
                // covers the whole dispatch.
                if (requestTimer != null)
                {
                    requestTimer.Stop();
                    DiagOutputChannel.Send(3,
                        () => "End Request: " + DateTime.UtcNow.ToString("O") + "\r\nElapsed Time: " + requestTimer.ElapsedMilliseconds + " ms",
                        MessageType.Debug);
                }
            }
        }
        /// <summary>
        /// Routes a "feature" postback by its value attribute. The element text is deserialized as
        /// a UIAction with that feature's payload type and passed to the feature's
        /// HandleClientMessage. Its result is wrapped by graph.Postback.SetFeatureResponse and
        /// written out. An unrecognized value throws NotSupportedException, which ProcessRequest
        /// reports as "Unable to process request.".
        /// </summary>
        private void handleFeatureMessaging(HttpResponse res, CompatEngineGraph graph, CompatEngine eng, UserState userState, string value, string content)
        {
            DiagOutputChannel.Send(2, () => $"handleFeatureMessaging: {value}", MessageType.Information);
            switch (value)
            {
            case "OPTION_REORDERING":
                var optionReorderingUIAction = JsonConvert.DeserializeObject<UIAction<ExplicitOptionSortAction>>(content);
                var optionReorderingResult = OptionReorderingFeature.HandleClientMessage(eng, optionReorderingUIAction);
                writeResponse(res, graph.Postback.SetFeatureResponse(optionReorderingResult));
                break;
            case "CONFIG_FORWARDING":
                var configForwardingUIAction = JsonConvert.DeserializeObject<UIAction<ConfigForwardingSetPayload>>(content);
                var configForwardingResult = ConfigurationForwardingFeature.HandleClientMessage(graph, eng, configForwardingUIAction);
                writeResponse(res, graph.Postback.SetFeatureResponse(configForwardingResult));
                break;
            case "CONFIG_DUPLICATION":
                var configDuplicationUIAction = JsonConvert.DeserializeObject<UIAction<ConfigurationDuplicationPayload>>(content);
                // Only runs when the payload carries the proxy value; without it LineItemId keeps
                // whatever the JSON supplied.
                if (configDuplicationUIAction.Payload?.LineItemIdProxy != null)
                {
                    //  The ConfigurationDuplicationPayload returns the line item as an int. However
                    //  if the client supplies the a Cube GUID (as the sourceLineItemId parameter of
                    //  the Configurator.Duplicate(), then the client will mistakenly base 26 encode
                    //  it before supplying it to the postback. Here we assume that this has happened
                    //  and we apologize for it and try to fix it.
                    configDuplicationUIAction.Payload.LineItemId = WebUtil.GetLineItemIdFromPostBackValue(
                        configDuplicationUIAction.Payload.LineItemIdProxy);
                }

                var configDuplicationResult = ConfigurationDuplicationFeature.HandleClientMessage(graph, eng, userState, configDuplicationUIAction);
                writeResponse(res, graph.Postback.SetFeatureResponse(configDuplicationResult));
                break;
            default:
                throw new NotSupportedException($"{value} does not match a known feature.");
            }
        }

        /// <summary>
        /// Keeps locks alive. The host state and the engine state are each re-synced only when all
        /// three hold: locked, locked by this user, and persisted. The ack is written in every
        /// case.
        /// </summary>
        private static void handleKeepAlive(HttpResponse res, WebConfiguratorContext context, CompatEngine compatEngine)
        {
            if (context.HostConfigState.IsLocked && context.HostConfigState.IsCurrentUser && context.HostConfigState.IsPersisted)
            {
                context.SyncHostConfigState(true);
            }

            if (compatEngine.ConfigState.IsLocked && compatEngine.ConfigState.IsCurrentUser && compatEngine.ConfigState.IsPersisted)
            {
                compatEngine.SyncConfigState(true);
            }

            writeResponse(res, new ActionClientUpdateResponse("KEEPALIVEACK", compatEngine.UserState));
        }

        /// <summary>
        /// Config, series, model and upload-option changes all go through the same
        /// Postback.UpdateConfiguration call, passing every engine id from the request. The source
        /// window and replay flag are copied onto the result so the client can tell which window
        /// sent the request and whether changes were replayed.
        /// </summary>
        private static void handleConfigurationChange(HttpResponse res, PostBackXmlObj pb, CompatEngineGraph graph, CompatEngine eng)
        {
            var result = graph.Postback.UpdateConfiguration(eng, pb.AllEngineIds, pb.ReplayChanges, pb.RequestXml);
            result.SourceWindow = pb.SourceWindow;
            result.ReplayChanges = pb.ReplayChanges;
            writeResponse(res, result);
        }

        /// <summary>
        /// Answers a synchronous value lookup. The request's second-level element, the first child
        /// of the root element, carries the attributes. When that element is missing, nothing is
        /// written.
        /// </summary>
        private static void handleGetServerValue(HttpResponse res, PostBackXmlObj pb, CompatEngine eng)
        {
            var nav = XmlCommon.GetNavigator(pb.RequestXml);
            nav.MoveToRoot();
            if (!nav.MoveToFirstChild() || !nav.MoveToFirstChild())
            {
                return;
            }

            var valueType = XmlCommon.GetAttributeValue(nav, "type", null);
            if (string.IsNullOrWhiteSpace(valueType))
            {
                throw new Exception("Unable to resolve server valueType; invalid parameter.");
            }

            // For "propertyRange" the id must match RegConfigPostback, whose named groups give a
            // property client id and a selection client id. The range for that property on that
            // selection is returned as JSON. An unknown property writes nothing; an id that does
            // not match throws.
            if (valueType.IsEqualTo("propertyRange"))
            {
                var valueId = XmlCommon.GetAttributeValue(nav, "id", null);
                if (string.IsNullOrWhiteSpace(valueId))
                {
                    throw new Exception("Unable to resolve server valueId; invalid parameter.");
                }

                var m = new RegConfigPostback().Match(valueId);
                if (m.Success)
                {
                    var propId = m.Groups["propId"].Value;
                    var prop = eng.CategoryOptionInfo.GetPropertyByClientId(propId);

                    if (prop != null)
                    {
                        var clientId = m.Groups["clientId"].Value;
                        var sel = eng.CategoryOptionInfo.GetSelectionByClientId(clientId);
                        var range = sel.Category.GetRange(prop, sel);
                        writeResponse(res, new ServerValueClientUpdateResponse(Serializer.ToJson(range), eng.UserState));
                        return;
                    }

                    return;
                }

                throw new Exception("Unable to resolve server value request; invalid property identifier (" + valueId + ").");
            }

            // For "objectLink", the option is looked up by its plain id, not by client id. The
            // link data comes from the model's cached object links and is returned as-is.
            if (valueType.IsEqualTo("objectLink"))
            {
                var linkId = XmlCommon.GetAttributeValue(nav, "linkId", null);
                var optionId = XmlCommon.GetAttributeValue(nav, "optionId", null);
                var option = eng.CategoryOptionInfo.GetOptionById(optionId);
                var objectLinks = MasterCacheUtil.GetObjectLinks(eng.Model);
                var data = objectLinks.GetObjectLinkData(eng, linkId, option);
                writeResponse(res, new ServerValueClientUpdateResponse(data, eng.UserState));
                return;
            }

            throw new Exception("Unexpected server value request.");
        }

        /// <summary>
        /// Saves the root configuration and picks the client's next step. Checks run in order:
        /// lock, then error state (draft or rule override lets an erroring config through), then
        /// user permission. Any throw, these checks included, is caught below and shown through
        /// notifyFailedSave with exception details.
        /// </summary>
        private static void handleSave(HttpResponse res, ClientPostBackType postBackType, UserState userState, CompatEngineGraph graph, PostBackXmlObj pb)
        {
            try
            {
                var saveTimer = new Stopwatch();
                saveTimer.Start();

                Log.WriteDiagIf(1, "Started Processing Save Request.");

                var rootEngine = graph.GetRootCompatEngine();
                if (rootEngine.LockState == ConfigLockState.Locked)
                {
                    throw new Exception("Unable to save configuration that is locked.");
                }

                if (rootEngine.HasErrors && !rootEngine.IsDraft && !rootEngine.SeriesInfo.AllowRuleOverride)
                {
                    throw new Exception("Unable to save configuration in an error state.");
                }

                if (!userState.UserAccess.CanSave())
                {
                    throw new Exception("Security assertion; user cannot save configuration due to security restrictions.");
                }

                // Read before Save, since the snapshot cleanup below needs to know if this was a
                // first save.
                var wasNewConfig = rootEngine.IsNewConfiguration;

                // Save-and-close passes false for validateXml; every other save type passes null.
                bool? validateXml = postBackType == ClientPostBackType.ActionSaveAndClose ? (bool?)false : null;
                var saveResult = ConfigurationMgr.Save(null, pb.AllEngineIds, userState, validateXml);
                if (saveResult.IsSuccessful)
                {

                    /* Check to see whether we should notify the user that the config was saved or if they will just close. */
                    var lockState = rootEngine.LockState != ConfigLockState.None || ExpSettings.Site.CPQ.AllowConfigLock == AllowConfigLock.Always && !rootEngine.IsDraft;

                    if (postBackType == ClientPostBackType.ActionSaveAndHome || (postBackType == ClientPostBackType.ActionSave && lockState))
                    {
                        // On this path the return value is ignored; the graph is moved to the root
                        // engine and reinitialized at line-item selection whether or not the
                        // integrator changed the XML.
                        updateInternalConfigurationAfterIntegrationSave(saveResult, userState, rootEngine);

                        graph.ApplyCompatEngine(rootEngine.Id);
                        graph.ReInitCompatEngine(ReinitializeAction.GoToLineItemSelection);

                        writeResponse(res, new ActionClientUpdateResponse("SAVEHOME", userState));
                    }
                    else if (postBackType == ClientPostBackType.ActionSaveAndDuplicate)
                    {
                        writeResponse(res, new ActionClientUpdateResponse("SAVEDUP", userState));
                    }
                    else if (postBackType == ClientPostBackType.ActionSave)
                    {
                        // True means the integrator returned different line-item XML and the
                        // configuration was restarted on it (SAVEUPD). Otherwise the reply is SAVE
                        // with any configured auto-redirect and the save's config response.
                        if (updateInternalConfigurationAfterIntegrationSave(saveResult, userState, rootEngine, true))
                        {
                            writeResponse(res, new ActionClientUpdateResponse("SAVEUPD", userState));
                        }
                        else
                        {
                            var redirectUri = getAutoConfigRedirect();
                            writeResponse(res, new ActionClientUpdateResponse("SAVE", userState, redirectUri, saveResult.ConfigResponse));
                        }
                    }
                    else
                    {
                        // Reached only by SaveAndClose, since the other three save types are
                        // handled above.
                        writeResponse(res, new ActionClientUpdateResponse("SAVECLOSE", userState, null, saveResult.ConfigResponse));
                    }

                    /* Cleanup stale configuration snapshosts */
                    if (!ExpSettings.Site.CPQ.MultipleConfigurations)
                    {
                        userState.Snapshots.DeleteAllForHeader();
                    }
                    else if (wasNewConfig)
                    {
                        userState.Snapshots.DeleteNew();
                    }
                    else
                    {
                        userState.Snapshots.DeleteAll(rootEngine.LineItemId);
                    }

                    // State is reset only after the reply has been written, so the reply's globals
                    // and step reflect the state before the reset.
                    if (postBackType == ClientPostBackType.ActionSaveAndClose && !ExpSettings.Site.CPQ.RetainConfigStateOnClose)
                    {
                        userState.ResetState();
                    }
                }
                else
                {
                    // A failed save result carries no exception, so the user sees only the generic
                    // save-failed text.
                    notifyFailedSave(res, userState);
                }

                saveTimer.Stop();
                Log.WriteDiagIf(1,
                    () => "Finished Processing Save Request. Elapsed Time: " +
                          ((double)saveTimer.ElapsedMilliseconds / 1000).ToString() + " seconds.");
            }
            catch (Exception er)
            {
                Log.WriteException(er);
                notifyFailedSave(res, userState, er);
            }
        }

        /// <summary>
        /// Updates the internal configuration state based on the save result from an integrator.
        /// </summary>
        private static bool updateInternalConfigurationAfterIntegrationSave(
            SaveResult saveResult, UserState userState, CompatEngine rootEngine, bool saveAndContinue = false)
        {
            // A lineitem root is returned whole. Otherwise the line item whose id equals the save
            // result's LineItemId is searched among the direct children of the mpcconfiguration
            // element (or of any other root). It returns null for empty input or no match.
            string extractLineItemXml(string configXml)
            {
                if (string.IsNullOrEmpty(configXml)) return null;
                var configDocument = XDocument.Parse(configXml);

                //If this is a plain lineitem don't bother with the XPath
                if (configDocument.Root?.Name == "lineitem")
                    return configDocument.Root.ToString();

                //If this is an mpcconfiguration (or anything else), we need to go through line items
                var mpcConfigRoot = configDocument.Element("mpcconfiguration") ?? configDocument.Root;
                if (mpcConfigRoot == null) return null;
                var resultLineItem = mpcConfigRoot.XPathSelectElement($"./lineitem[@id='{saveResult.LineItemId}']");
                return resultLineItem?.ToString();
            }

            // An object-model result supplies its raw configuration text; any other result
            // supplies ConfigurationXml.
            var objectModelSaveResult = saveResult as ObjectModelSaveResult;
            var configurationXml = objectModelSaveResult != null
                ? objectModelSaveResult.Configuration.ConfigRaw
                : saveResult.ConfigurationXml;
            var resultLineItemXml = extractLineItemXml(configurationXml);

            var persistedLineItemXml = extractLineItemXml(rootEngine.SavedConfigurationXml);

            // A null extraction from the returned XML means there is nothing to apply, even when
            // the persisted copy differs.
            if (resultLineItemXml != null && persistedLineItemXml != resultLineItemXml)
            {
                userState.CompatEngineGraph.XmlConfiguration = configurationXml;

                if (saveAndContinue)
                {
                    ConfigurationMgr.Begin(resultLineItemXml, false, userState, false);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the "AutoConfigRedirectUri" property when the property cache is initialized and
        /// the value is non-blank; otherwise null, which leaves the SAVE reply without a redirect.
        /// </summary>
        private static string getAutoConfigRedirect()
        {
            if (PropertyCache.IsInitialized() && PropertyCache.Current.TryGetValue("AutoConfigRedirectUri", out string value) &&
                !string.IsNullOrWhiteSpace(value))
            {
                return value;
            }

            return null;
        }

        /// <summary>
        /// Resets the session state first. Only plain Cancel gets a CANCEL reply; CancelClose
        /// writes nothing.
        /// </summary>
        private static void handleCancel(HttpResponse res, ClientPostBackType postBackType, UserState userState)
        {
            userState?.ResetState();

            if (postBackType == ClientPostBackType.ActionCancel)
            {
                writeResponse(res, new ActionClientUpdateResponse("CANCEL", userState));
            }
        }

        /// <summary>
        /// Blocks deletion only when the selection is a ConfigurableSelection with AllowDelete off.
        /// Any other selection, or none, goes on to Postback.DeleteChildConfiguration. An auto
        /// snapshot is written before the reply goes out.
        /// </summary>
        private void handleDeleteConfig(HttpResponse res, UserState state, CompatEngineGraph graph, CompatEngine eng, string selectionId)
        {
            var selection = eng.CategoryOptionInfo.GetSelectionByClientId(selectionId);
            if (selection is ConfigurableSelection csel && !csel.AllowDelete)
            {
                DiagOutputChannel.Send(1, () => "Deleting this child configuration is not allowed (" + csel.ClientId + ").", MessageType.Error);
                return;
            }

            var response = graph.Postback.DeleteChildConfiguration(eng, selectionId);
            state.Snapshots.Write(SnapshotType.Auto);
            writeResponse(res, response);
        }

        /// <summary>
        /// A child configuration can be reset only if its parent selection allows it. The engine is
        /// then reset to the configure step. A child reply is CHILDLAYOUT and carries the
        /// configuration response; a root reply is LAYOUT and also drops the root's -1 snapshot.
        /// </summary>
        private void handleReset(HttpResponse res, UserState userState, CompatEngineGraph graph, CompatEngine eng)
        {
            var childConfig = graph.IsChildConfig();
            if (childConfig)
            {
                var csel = graph.GetParentSelection(eng);
                if (!csel.AllowReset)
                {
                    DiagOutputChannel.Send(1, () => "Resetting this child configuration is not allowed (" + csel.ClientId + ").", MessageType.Error);
                    return;
                }
            }

            var configResponse = graph.Postback.ResetConfiguration(eng, ReinitializeAction.GoToConfigure);
            var cuResponse = new ActionClientUpdateResponse(childConfig ? "CHILDLAYOUT" : "LAYOUT", userState);
            if (childConfig) cuResponse.ConfigResponse = configResponse;
            else userState.Snapshots.Delete(-1);
            writeResponse(res, cuResponse);
        }

        /// <summary>
        /// Runs Postback.FixCompatibilityErrors for the given selection, writes the result, then
        /// records an auto snapshot.
        /// </summary>
        private static void handleFix(HttpResponse res, UserState state, CompatEngineGraph graph, CompatEngine eng, string selectionId)
        {
            var result = graph.Postback.FixCompatibilityErrors(eng, true, selectionId);
            writeResponse(res, result);
            state.Snapshots.Write(SnapshotType.Auto);
        }

        /// <summary>
        /// Does nothing while a configuration is in progress. A new line item may start when
        /// multiple configurations are allowed or none exist yet. Otherwise the user gets a
        /// non-fatal error.
        /// </summary>
        private static void handleAddLineItem(HttpResponse res, UserState userState, CompatEngineGraph graph)
        {
            if (graph.IsConfigurationInProgress)
            {
                return;
            }

            if (ExpSettings.Site.CPQ.MultipleConfigurations || graph.ConfigurationCount == 0)
            {
                ConfigurationMgr.Begin(userState);
                writeResponse(res, new ActionClientUpdateResponse("LAYOUT", userState));
            }
            else
            {
                writeResponse(res, new MessageClientUpdateResponse(StringCache.GetStrings(userState)["ERROR_CANNOT_ADD_LINEITEM"], userState, true));
            }
        }

        /// <summary>
        /// Ignored while a configuration is in progress. Loading needs a parsed id of 0 or more and
        /// a successful ConfigurationMgr.Begin; a failure in either gives the fatal load error.
        /// </summary>
        private static void handleSelectLineItem(HttpResponse res, UserState userState, CompatEngineGraph graph, string postBackValue)
        {
            if (graph.IsConfigurationInProgress)
            {
                return;
            }

            var lineItemId = WebUtil.GetLineItemIdFromPostBackValue(postBackValue);
            if (lineItemId > -1 && ConfigurationMgr.Begin(lineItemId, false, userState))
            {
                writeResponse(res, new ActionClientUpdateResponse("LAYOUT", userState));
            }
            else
            {
                writeResponse(res, new MessageClientUpdateResponse(StringCache.GetStrings(userState)["ERROR_FAIL_LOADCONFIG"], userState, true, true));
            }
        }

        /// <summary>
        /// Removes a saved line item and, when an integrator is registered, saves the change
        /// through it. Without an integrator the removal counts as saved at once. Ignored while a
        /// configuration is in progress.
        /// </summary>
        private static void handleDeleteLineItem(HttpResponse res, UserState userState, CompatEngineGraph graph, string postBackValue)
        {
            if (graph.IsConfigurationInProgress)
            {
                return;
            }

            // Set once ConfigurationMgr has removed the item, so the catch below can force a
            // client refresh if a later step fails.
            var hasRemoved = false;

            try
            {
                var saveTimer = Stopwatch.StartNew();
                Log.WriteDiagIf(1, "Started Processing Remove Request.");

                if (!userState.UserAccess.CanSave())
                {
                    throw new Exception("Security assertion; user cannot delete configuration due to security restrictions.");
                }

                var lineItemId = WebUtil.GetLineItemIdFromPostBackValue(postBackValue);
                if (lineItemId > -1)
                {
                    var allSeries = ConfigurationMgr.GetAllSeries(null);
                    hasRemoved = ConfigurationMgr.RemoveConfigurationLineItem(lineItemId, out var parentLineItemGuid, out var xml);
                    if (hasRemoved)
                    {
                        var sc = SaveContext.Remove(lineItemId, parentLineItemGuid, allSeries);

                        // No integrator means nothing more to persist; otherwise the integrator
                        // decides success.
                        var saveSuccessful = !WebIntegratorProxyFactory.HasIntegrator;
                        if (!saveSuccessful)
                        {
                            var generatedSet = new ConfigurationSet(xml, false);
                            var setItem = new ConfigurationSetItemPtr(null, lineItemId);

                            // The newer Save is tried first; LegacySave runs only when Save
                            // returns null, and it may rewrite xml by reference.
                            var saveResult = WebIntegratorProxyFactory.Save(null, sc, true, generatedSet, setItem, xml) ??
                                    WebIntegratorProxyFactory.LegacySave(sc, true, ref xml);
                            saveSuccessful = saveResult.IsSuccessful;
                        }

                        if (saveSuccessful)
                        {
                            // The graph takes the XML with the item removed and leaves any
                            // in-progress state before being reinitialized on the same active line
                            // item.
                            graph.XmlConfiguration = xml;
                            graph.IsConfigurationInProgress = false;
                            graph.ReInitCompatEngine(ReinitializeAction.KeepSameLineItemActive);

                            userState.Snapshots.DeleteAll(lineItemId);
                            // If the root engine ends up with line item id -1, the client goes
                            // home (LAYOUTHOME); otherwise it refreshes (SAVEREFRESH).
                            var resultAction = -1 == graph.GetRootCompatEngine().LineItemId ? "LAYOUTHOME" : "SAVEREFRESH";
                            writeResponse(res, new ActionClientUpdateResponse(resultAction, userState));
                        }
                        else
                        {
                            // The item was already removed locally, so the client is told to
                            // refresh even though the integrator save failed.
                            notifyFailedSave(res, userState, null, true);
                        }
                    }
                    else
                    {
                        notifyFailedSave(res, userState);
                    }
                }
                else
                {
                    notifyFailedSave(res, userState);
                }

                saveTimer.Stop();
                Log.WriteDiagIf(1,
                    () => "Finished Processing Remove Request. Elapsed Time: " +
                          ((double)saveTimer.ElapsedMilliseconds / 1000).ToString() + " seconds.");
            }
            catch (UserNotifyException)
            {
                // Rethrown so ProcessRequest shows its message instead of the generic save
                // failure.
                throw;
            }
            catch (Exception er)
            {
                Log.WriteException(er);
                notifyFailedSave(res, userState, er, hasRemoved);
            }
        }

        /// <summary>
        /// Starts a new configuration copied from an existing line item. Needs save permission and
        /// a site allowing multiple configurations. With no posted value the active engine's line
        /// item is copied, and it must already be saved. Other failures are caught and shown as a
        /// failed save.
        /// </summary>
        private static void handleEditDuplicateLineItem(HttpResponse res, UserState userState, CompatEngineGraph graph, string postBackValue)
        {
            if (graph.IsConfigurationInProgress)
            {
                return;
            }

            try
            {
                if (!userState.UserAccess.CanSave())
                {
                    throw new Exception("Security assertion; user cannot duplicate configuration due to security restrictions.");
                }

                if (!ExpSettings.Site.CPQ.MultipleConfigurations)
                {
                    notifyFailedSave(res, userState);
                    return;
                }

                int lineItemId;
                if (string.IsNullOrWhiteSpace(postBackValue))
                {
                    var saveEngine = graph.CompatEngine;
                    if (saveEngine == null || saveEngine.IsNewConfiguration)
                    {
                        throw new Exception("Unable to duplicate configuration; a configuration must be in progress and it must have been saved.");
                    }

                    lineItemId = saveEngine.LineItemId;
                }
                else
                {
                    lineItemId = WebUtil.GetLineItemIdFromPostBackValue(postBackValue);
                }

                // Removes the attribute only when the node and attribute exist, so a missing
                // attribute is skipped quietly.
                void removeAttribute(XmlNode node, string attributeName)
                {
                    var attribute = node?.Attributes?[attributeName];
                    if (attribute != null)
                    {
                        node.Attributes.Remove(attribute);
                    }
                }

                // An id of -1 skips the copy, and no reply is written. A copy that Begin rejects
                // also writes nothing.
                if (lineItemId > -1)
                {
                    var newLineItem = Configuration.ExtractLineItemXml(graph.XmlConfiguration, lineItemId, false);

                    var lineItemDoc = new XmlDocument();
                    lineItemDoc.LoadXml(newLineItem);
                    // The "//lineitem" search covers nested line items too. Each loses its id,
                    // timestamps, revision, lock flag and forward state, so the copy starts
                    // without the source's identifying attributes.
                    var lineItemNodes = lineItemDoc.SelectNodes("//lineitem");
                    if (lineItemNodes != null)
                    {
                        foreach (XmlNode lineItemNode in lineItemNodes)
                        {
                            removeAttribute(lineItemNode, "id");
                            removeAttribute(lineItemNode, "createdon");
                            removeAttribute(lineItemNode, "modifiedon");
                            removeAttribute(lineItemNode, "revision");
                            removeAttribute(lineItemNode, "islocked");
                            removeAttribute(lineItemNode, "forwardstate");
                        }
                    }

                    if (ConfigurationMgr.Begin(lineItemDoc.OuterXml, true, userState, true))
                    {
                        writeResponse(res, new ActionClientUpdateResponse("LAYOUT", userState));
                    }
                }
            }
            catch (Exception er)
            {
                Log.WriteException(er);
                notifyFailedSave(res, userState, er);
            }
        }

        /// <summary>
        /// Steps back from the current engine to model, series or line-item selection, depending on
        /// how many choices exist. Any failure, including a lock refusal, is logged and shown as a
        /// generic message.
        /// </summary>
        private static void handleBack(HttpResponse res, UserState userState, CompatEngineGraph graph, CompatEngine eng)
        {
            try
            {
                checkIsBackAllowed(eng);

                // Set before the reset below runs and stays set for the rest of the session's
                // flow.
                userState.ConfigRestartBehavior = ConfigRestartBehavior.RefreshState;
                // Undo history is left intact during a model change. Otherwise a root clears all
                // history and its -1 snapshot, and a child clears only its own engine's history.
                if (!eng.IsModelChangeInProgress)
                {
                    if (graph.IsRootConfig())
                    {
                        graph.UndoHistory.Clear();
                        userState.Snapshots.Delete(-1);
                    }
                    else
                    {
                        graph.UndoHistory.Clear(eng);
                    }
                }

                var childConfig = eng.IsChildConfig;

                ConfiguratorResponseBase configResponse;
                if (eng.SeriesId != null)
                {
                    var modelCount = graph.Constraints.GetModelCount(eng.SeriesId);
                    // Variant count is 0 when no model is chosen, so only the model count and the
                    // forced-selection rule decide.
                    var modelVariantCount = eng.ModelId == null
                        ? 0
                        : graph.Constraints.GetModelVariantCount(eng.PublishSetId, eng.SeriesId, eng.ModelId,
                            userState.EffectiveConfigurationDate.EffectiveConfigDate);
                    
                    // Return to model selection when a model is set and there is a real choice:
                    // several models, any variants, or a single model on a root with forced model
                    // selection. Example: modelCount 1, no variants, child engine leads to series
                    // or line-item selection instead.
                    if (eng.ModelId != null && (
                            modelCount > 1 || modelVariantCount > 0 || 
                            (modelCount == 1 && eng.IsRootConfig && ExpSettings.Site.CPQ.ForceModelSelection)
                    ))
                    {
                        // Pressing back during a model change clears the flag and sends an empty
                        // new-page response without resetting the engine.
                        if (eng.IsModelChangeInProgress)
                        {
                            eng.IsModelChangeInProgress = false;
                            var emptyModelResponse = new ActionClientUpdateResponse("LAYOUT", userState);
                            emptyModelResponse.ConfigResponse = new NewPageConfiguratorResponse();
                            writeResponse(res, emptyModelResponse);
                            return;
                        }

                        configResponse = graph.Postback.ResetConfiguration(eng, ReinitializeAction.GoToModel);
                    }
                    else if (graph.Constraints.GetSeriesCount() > 1)
                    {
                        configResponse = graph.Postback.ResetConfiguration(eng, ReinitializeAction.GoToSeries);
                    }
                    else
                    {
                        configResponse = graph.Postback.ResetConfiguration(eng, ReinitializeAction.GoToLineItemSelection);
                    }
                }
                else
                {
                    configResponse = graph.Postback.ResetConfiguration(eng, ReinitializeAction.GoToLineItemSelection);
                }

                var clientUpdateResponse = new ActionClientUpdateResponse("LAYOUT", userState);

                //add configResponse in only if it is a child configuration
                if (configResponse != null && childConfig)
                {
                    clientUpdateResponse.ConfigResponse = configResponse;
                }

                writeResponse(res, clientUpdateResponse);
            }
            catch (Exception er)
            {
                Log.WriteException(er);
                writeResponse(res, new MessageClientUpdateResponse("Unable to process request.", userState, true));
            }
        }

        /// <summary>
        /// Offers a model change when the series has several models and the behavior is one of the
        /// two series-model-list modes. Otherwise it falls back to handleBack, which checks the
        /// lock again and sets the restart behavior to RefreshState, overwriting the value set
        /// here.
        /// </summary>
        private static void handleBackModel(HttpResponse res, UserState userState, CompatEngineGraph graph, CompatEngine eng)
        {
            checkIsBackAllowed(eng);

            if (!string.IsNullOrEmpty(eng.SeriesId))
            {
                userState.ConfigRestartBehavior = ConfigRestartBehavior.RefreshStateWithUserModelSelection;
                var modelCount = graph.Constraints.GetModelCount(eng.SeriesId);
                var modelBehavior = userState.ConfigContext.ModelChangeBehavior;

                if (modelCount > 1 &&
                    (modelBehavior == ModelChangeBehavior.SeriesModelList ||
                    modelBehavior == ModelChangeBehavior.SeriesModelListDefaultOnly))
                {
                    var configResponse = graph.Postback.ChangeModelForConfiguration(eng);
                    var clientUpdateResponse = new ActionClientUpdateResponse("LAYOUT", userState) { ConfigResponse = configResponse };

                    writeResponse(res, clientUpdateResponse);

                    return;
                }
            }

            handleBack(res, userState, graph, eng);
        }

        /// <summary>
        /// Reinitializes the graph at line-item selection and sends the client home, with no lock
        /// or progress checks.
        /// </summary>
        private static void handleBackToLineItem(HttpResponse res, CompatEngineGraph graph)
        {
            graph.ReInitCompatEngine(ReinitializeAction.GoToLineItemSelection);
            writeResponse(res, new ActionClientUpdateResponse("LAYOUTHOME", graph.UserState));
        }

        /// <summary>
        /// Missing required values are reported first; deferred OnSave rules run only when none are
        /// missing. The value "OnSave" marks validation for a save. Only non-save validation
        /// records an auto snapshot.
        /// </summary>
        private void handleValidateConfig(HttpResponse res, UserState state, string postBackValue)
        {
            var graph = state.CompatEngineGraph;
            var compatEngine = graph.CompatEngine;

            ConfiguratorResponseBase response;

            var validateForSave = (postBackValue == "OnSave");
            var requiredValidationResponse = graph.Postback.CheckMissingRequiredValues(compatEngine);
            if (requiredValidationResponse.Props.Count > 0)
            {
                response = requiredValidationResponse;
                foreach (var prop in requiredValidationResponse.Props)
                {
                    // One diagnostic line per missing value, naming the category, property and
                    // option ids with their client ids.
                    DiagOutputChannel.Send(1,
                        () => "Validation: Missing Required Value\r\nProp:   [" + prop.Selection.Category.Id + "." + prop.Property.Id + "] (" +
                              prop.Property.ClientId + ")\r\nOption: " + prop.Selection.Id + " (" +
                              prop.Selection.ClientId + ")",
                        MessageType.Error);
                }
            }
            else
            {
                response = graph.Postback.ExecuteDeferredRules(compatEngine, RuleBehavior.OnSave, validateForSave);
                if (!validateForSave)
                {
                    state.Snapshots.Write(SnapshotType.Auto);
                }
            }

            writeResponse(res, response);
        }

        /// <summary>
        /// Only the root engine of an existing graph may toggle draft mode; any other engine
        /// throws.
        /// </summary>
        private static void handleToggleDraftMode(HttpResponse res, UserState userState, CompatEngineGraph graph, CompatEngine eng)
        {
            if (graph == null || !graph.IsRootConfig(eng))
            {
                throw new Exception("Unable to change the draft state of non-root configuration.");
            }

            var response = graph.Postback.ToggleDraftMode(eng);
            userState.Snapshots.Write(SnapshotType.Auto);
            writeResponse(res, response);
        }

        /// <summary>
        /// Undo applies to all engines named in the request, and an auto snapshot records the state
        /// afterwards.
        /// </summary>
        private static void handleUndo(HttpResponse res, PostBackXmlObj pb, UserState state, CompatEngineGraph graph, CompatEngine eng)
        {
            var result = graph.Postback.Undo(eng, pb.AllEngineIds);
            state.Snapshots.Write(SnapshotType.Auto);
            writeResponse(res, result);
        }

        /// <summary>
        /// Engine state is reset before the request is read, so even an ignored request clears it.
        /// The page index defaults to 0 when the attribute is missing. A reply is written only if
        /// the category accepts the page index.
        /// </summary>
        private static void handleGoToCatPage(HttpResponse res, CompatEngineGraph graph, CompatEngine eng, string clientXml)
        {
            graph?.Postback.ResetEngineState();

            var navigator = XmlCommon.GetNavigator(clientXml);
            navigator.MoveToRoot();

            if (!navigator.MoveToFirstChild() || !navigator.MoveToFirstChild())
            {
                return;
            }

            var catId = XmlCommon.GetAttributeValue(navigator, "catId", null);
            var category = eng.CategoryOptionInfo.GetCategoryByClientId(catId);
            var page = XmlCommon.GetAttributeValue(navigator, "pageIndex", 0);

            if (graph == null || category == null)
            {
                throw new Exception("Unable to navigate to category page; invalid parameter.");
            }

            if (category.SetCurrentPageIndex(page))
            {
                writeResponse(res, new ActionClientUpdateResponse("GOTOCATPAGE", graph.UserState));
            }
        }

        /// <summary>
        /// Applies a user-chosen sort to a category and returns to its first page. A null graph
        /// throws. The reply SORTCAT is written even when the category is not found or the property
        /// id is blank.
        /// </summary>
        private static void handleSortCat(HttpResponse res, CompatEngineGraph graph, CompatEngine eng, string clientXml)
        {
            HandlerMessageGenerator.WriteHandlerMessage(10, () => "handleSortCat - ClientXml: " + clientXml);
            
            if (graph != null)
            {
                graph.Postback.ResetEngineState();

                var navigator = XmlCommon.GetNavigator(clientXml);
                navigator.MoveToRoot();

                if (!navigator.MoveToFirstChild() || !navigator.MoveToFirstChild())
                {
                    return;
                }

                var catId = XmlCommon.GetAttributeValue(navigator, "catId", null);
                var propId = XmlCommon.GetAttributeValue(navigator, "propId", null);
                var direction = XmlCommon.GetAttributeValue(navigator, "direction", 1.ToString());

                HandlerMessageGenerator.WriteHandlerMessage(10, () => "Attributes in clientXml - catId: " + catId + ", propId: " + propId + ", direction: " + direction);
                
                var category = eng.CategoryOptionInfo.GetCategoryByClientId(catId);
                if (category != null)
                {
                    // Non-numeric direction falls back to 1; a numeric one is passed through
                    // MiscUtil.ToRange with bounds 0 and 2 before the cast.
                    var dir = int.TryParse(direction, out var d) ? MiscUtil.ToRange(d, 0, 2) : 1;
                    var dirEnum = (OptionSortDirection)dir;

                    if (!string.IsNullOrWhiteSpace(propId))
                    {
                        // A "$" prefix names a built-in sort property; an unknown name falls back
                        // to OptionDesc. Example: "$OptionDesc" sorts by description.
                        if (propId.StartsWith("$"))
                        {
                            var prop = StringExt.ToEnumValue<OptionSortOrderProperty>(
                                propId.Substring(1),
                                OptionSortOrderProperty.OptionDesc,
                                false);
                            category.ActiveSortOrder = CategorySortOrder.UserDefined(category, prop, dirEnum);

                        }
                        else if (propId.Length == 4)
                        {
                            var prop = category.GetProperty(MathUtil.FromBase36(propId));
                            category.ActiveSortOrder = CategorySortOrder.UserDefined(category, prop, dirEnum);
                        }

                        category.ClearDraftSortIndexes();
                        category.SetCurrentPageIndex(0);
                    }
                }

                writeResponse(res, new ActionClientUpdateResponse("SORTCAT", graph.UserState));

                return;
            }

            throw new Exception("Unable to sort category; invalid parameter.");
        }

        /// <summary>
        /// Imports a configuration from a URL-encoded JSON token. A root import is refused
        /// silently, with nothing written, when only one configuration is allowed and one already
        /// exists.
        /// </summary>
        private static void handleConfigImport(HttpResponse res, UserState userState, CompatEngineGraph graph, string configSelectionToken)
        {
            var configSelectionTokenStr = HttpUtility.UrlDecode(configSelectionToken);

            var token = JsonConvert.DeserializeObject<ConfigSelectionToken>(configSelectionTokenStr);

            // A token that fails to deserialize has a null ImportType, which differs from Root, so
            // it passes this check and is then rejected as invalid below.
            if (ExpSettings.Site.CPQ.MultipleConfigurations ||
                graph.ConfigurationCount == 0 ||
                token?.ImportType != ImportType.Root)
            {
                if (token == null || string.IsNullOrEmpty(token.Key) || string.IsNullOrEmpty(token.ImportPath))
                {
                    Log.WriteDiagIf(1, "Failed to import a configuration due to an invalid config selection token: " + configSelectionToken);
                    writeResponse(res, new MessageClientUpdateResponse(StringCache.GetStrings(userState)["ERROR_FAIL_IMPORTCONFIG"], userState, true, true));
                    return;
                }

                if (token.ImportType != ImportType.Root)
                {
                    var childConfigResponse = importChildConfiguration(userState, configSelectionToken, graph, token);
                    writeResponse(res, childConfigResponse);
                }
                else
                {
                    if (ConfigurationMgr.Begin(token, userState))
                    {
                        writeResponse(res, new ActionClientUpdateResponse("LAYOUT", userState));
                    }
                    else
                    {
                        writeResponse(res, new MessageClientUpdateResponse(StringCache.GetStrings(userState)["ERROR_FAIL_IMPORTCONFIG"], userState, true, true));
                    }
                }
            }
        }

        /// <summary>
        /// Validates a child import token and applies it to the target selection. Both kinds need
        /// an engine id, and plain Child imports also need an option id. Plain Child imports are
        /// refused at or beyond the configured maximum depth. ChildInProgress targets the engine's
        /// parent selection instead of a posted option. Each failure returns a fatal message
        /// response rather than throwing.
        /// </summary>
        private static ClientUpdateResponseBase importChildConfiguration(UserState userState, string configSelectionToken, CompatEngineGraph graph, ConfigSelectionToken configToken)
        {
            if (string.IsNullOrEmpty(configToken.ImportEngineId))
            {
                Log.WriteDiagIf(1, "Failed to import a child configuration due to an invalid config selection token. Missing importEngineId: " + configSelectionToken);
                return new MessageClientUpdateResponse(StringCache.GetStrings(userState)["ERROR_FAIL_IMPORTCONFIG"], userState, true, true);
            }

            if (configToken.ImportType == ImportType.Child && string.IsNullOrEmpty(configToken.ImportOptionId))
            {
                Log.WriteDiagIf(1, "Failed to import a child configuration due to an invalid config selection token. Missing importOptionId: " + configSelectionToken);
                return new MessageClientUpdateResponse(StringCache.GetStrings(userState)["ERROR_FAIL_IMPORTCONFIG"], userState, true, true);
            }

            var eng = graph.GetCompatEngine(configToken.ImportEngineId);

            if (configToken.ImportType == ImportType.Child && graph.CalcCompatEngineDepth(eng) >= ExpSettings.Site.CPQ.MaxConfigDepth)
            {
                // Example: MaxConfigDepth 3 and an engine at depth 3 gives the too-deep text
                // followed by " 3".
                var msg = StringCache.GetStrings(userState)["ERROR_IMPORT_TOO_DEEP"] + " " + ExpSettings.Site.CPQ.MaxConfigDepth;
                return new MessageClientUpdateResponse(msg, userState, true, true);
            }

            ConfigurableSelection sel;
            if (configToken.ImportType == ImportType.ChildInProgress)
            {
                sel = graph.GetParentSelection(eng);
            }
            else
            {
                sel = eng.CategoryOptionInfo.GetSelectionByClientId(configToken.ImportOptionId) as ConfigurableSelection;
            }

            if (sel == null)
            {
                Log.WriteDiagIf(1, "Failed to import a child configuration. Could not retrieve selection to import to.");
                return new MessageClientUpdateResponse(StringCache.GetStrings(userState)["ERROR_FAIL_IMPORTCONFIG"], userState, true, true);
            }

            var xmlStr = ConfigurationMgr.GetImportXml(configToken, graph);

            if (string.IsNullOrEmpty(xmlStr))
            {
                Log.WriteDiagIf(1, "Failed to import a child configuration. Could not retrieve xml to import. Config selection token: " + configSelectionToken);
                return new MessageClientUpdateResponse(StringCache.GetStrings(userState)["ERROR_FAIL_IMPORTCONFIG"], userState, true, true);
            }

            var result = graph.Postback.ImportChildConfiguration(configToken.ImportType, sel, xmlStr);

            // An error response from the postback layer becomes a fatal message showing its
            // description.
            var postbackErrorResponse = result as ErrorConfiguratorResponse;
            if (postbackErrorResponse != null)
            {
                return new MessageClientUpdateResponse(postbackErrorResponse.Description, userState, true, true);
            }

            // Importing into an in-progress child redraws the layout in place; a new child import
            // instead tells the client to open the target selection.
            if (configToken.ImportType == ImportType.ChildInProgress)
            {
                return new ActionClientUpdateResponse("LAYOUT", userState, null, result);
            }

            return new NavigateToChildClientUpdateResponse(sel.ClientId, userState, result);
        }

        /// <summary>
        /// Restores an auto snapshot. "-1" names the snapshot of a not-yet-saved configuration;
        /// after loading it, the root engine is reset to new. Any other value is parsed as a
        /// line-item id and needs to be 0 or more.
        /// </summary>
        private static void handleLoadSnapshot(HttpResponse res, UserState userState, string postBackValue)
        {
            // Succeeds only when a snapshot exists for the id and ConfigurationMgr.Begin accepts
            // its XML.
            bool isValid(int lineItemId)
            {
                return userState.Snapshots.TryRetrieveXml(lineItemId, out var xml) &&
                    ConfigurationMgr.Begin(xml, false, userState, true);
            }

            bool success;
            // If the -1 snapshot is missing or fails to load, the value falls through to the
            // general path below.
            if (StringExt.AreEqual(postBackValue, (-1).ToString()) && isValid(-1))
            {
                success = true;
                userState.CompatEngineGraph.GetRootCompatEngine().ResetToNew();
            }
            else
            {
                var lineItemId = WebUtil.GetLineItemIdFromPostBackValue(postBackValue);
                success = (lineItemId > -1 && isValid(lineItemId));
            }

            if (success)
            {
                writeResponse(res, new ActionClientUpdateResponse("LAYOUT", userState));
            }
            else
            {
                writeResponse(res, new MessageClientUpdateResponse(StringCache.GetStrings(userState)["ERROR_FAIL_LOADCONFIG"], userState, true, true));
            }
        }

        /// <summary>
        /// Drops a snapshot and redraws. The step is read before anything is deleted. "-1" removes
        /// the unsaved snapshot and keeps lineItemId at -1, so no reload follows.
        /// </summary>
        private static void handleDiscardSnapshot(HttpResponse res, UserState userState, CompatEngine compatEngine, string postBackValue)
        {

            var step = userState.GetCurrentStep(compatEngine);
            var lineItemId = -1;

            if (postBackValue == (-1).ToString())
            {
                userState.Snapshots.DeleteNew();
            }
            else
            {
                lineItemId = WebUtil.GetLineItemIdFromPostBackValue(postBackValue);
                if (lineItemId != -1)
                {
                    userState.Snapshots.Delete(lineItemId);
                }
            }

            //immediately reload the configuration if user discards changes on a configuration that's in progress
            if (!ExpSettings.Site.CPQ.MultipleConfigurations && userState.CompatEngineGraph.ConfigurationCount == 1 && 
                lineItemId > -1 && ConfigurationMgr.Begin(lineItemId, false, userState))
            {
                writeResponse(res, new ActionClientUpdateResponse("LAYOUT", userState));
            }
            else
            {
                writeResponse(res, new ActionClientUpdateResponse((step == ConfigStep.SelectLineItem) ? "LAYOUTHOME" : "LAYOUT", userState));
            }
        }

        /// <summary>
        /// Sets or clears the user's effective configuration date. The value is a date or "CLEAR",
        /// optionally followed by "?" and a ConfigRestartBehavior name. What happens next depends
        /// on the current config step.
        /// </summary>
        private static void handleChangeDate(HttpResponse res, UserState userState, CompatEngine compatEngine, string postBackValue)
        {
            var config = userState.EffectiveConfigurationDate;

            bool isClear = postBackValue.Equals("CLEAR");

            // Example: "2020-01-31?RefreshState" splits into a date part and a behavior name; the
            // date part replaces postBackValue for parsing below.
            var stateRefreshParts = postBackValue.Split('?');
            if (stateRefreshParts.Length > 1)
            {
                postBackValue = stateRefreshParts[0];
                
                var behavior = config.Settings?.Behavior ?? ConfigDateBehavior.PreserveConfigOnAllChanges;
                // With the RestartDate flag, the client's suffix is parsed as the restart
                // behavior, and an unknown name makes Enum.Parse throw. Otherwise the behavior
                // comes from the masked flags.
                if ((behavior & ConfigDateBehavior.RestartDate) > 0)
                {
                    userState.ConfigRestartBehavior =
                        (ConfigRestartBehavior)Enum.Parse(typeof(ConfigRestartBehavior), stateRefreshParts[1]);
                }
                else
                {
                    // Matches the masked value exactly; only RetainUnverifiedData on its own maps
                    // to RefreshState, and every combination takes the default.
                    switch (behavior & (ConfigDateBehavior.PreserveConfigOnAllChanges | ConfigDateBehavior.RetainUnverifiedData |
                                        ConfigDateBehavior.RefreshDate | ConfigDateBehavior.RestartDate))
                    {
                        case ConfigDateBehavior.RetainUnverifiedData:
                            userState.ConfigRestartBehavior = ConfigRestartBehavior.RefreshState;
                            break;
                        case ConfigDateBehavior.PreserveConfigOnAllChanges:
                        case ConfigDateBehavior.RefreshDate:
                        default:
                            userState.ConfigRestartBehavior = ConfigRestartBehavior.RefreshStateWithUserModelSelection;
                            break;
                    }
                }
            }
            else
            {
                userState.ConfigRestartBehavior = ConfigRestartBehavior.RefreshStateWithUserModelSelection;
            }

            var step = userState.GetCurrentStep(compatEngine);

            // Permission is checked against the step after the restart behavior has already been
            // set above.
            if (!config.UserCanEditDate(step))
            {
                Log.WriteError("Attempt to set effective configuration date failed: user is not authorized to change the effective configuration date.");
                writeResponse(res, new MessageClientUpdateResponse(StringCache.GetStrings(userState)["ERROR_CANNOT_CHANGE_DATE"], userState, true));
                return;
            }

            switch (step)
            {
                case ConfigStep.Invalid:
                case ConfigStep.SelectLineItem:
                    Log.WriteError($"Attempt to set effective configuration date failed; invalid config step: {step}.");
                    writeResponse(res, new MessageClientUpdateResponse(StringCache.GetStrings(userState)["ERROR_CANNOT_CHANGE_DATE"], userState, true));
                    return;

                // Before configuring starts, the date is stored or cleared with no range check.
                // The root engine is then reset to the same series or model step so lists are
                // rebuilt for the new date.
                case ConfigStep.SelectSeries:
                case ConfigStep.SelectModel:
                    if (!isClear)
                    {
                        DateTime date;
                        if (!DateTime.TryParse(postBackValue, out date))
                        {
                            Log.WriteError("Attempt to set effective configuration date failed; could not parse date from: "
                                + postBackValue + ".");
                            writeResponse(res, new MessageClientUpdateResponse(StringCache.GetStrings(userState)["ERROR_CANNOT_CHANGE_DATE"], userState, true));
                            return;
                        }

                        config.UserDate = date;
                    }
                    else
                    {
                        config.UserDate = null;
                    }

                    var graph = userState.CompatEngineGraph;
                    var reinitAction = step == ConfigStep.SelectModel
                        ? ReinitializeAction.GoToModel
                        : ReinitializeAction.GoToSeries;

                    var configResponse = graph.Postback.ResetConfiguration(graph.GetRootCompatEngine(), reinitAction);
                    writeResponse(res, configResponse);
                    break;

                // While configuring, the date must fall within the model's start and end dates for
                // the current effective date. Clearing checks CalcDate against that range but
                // stores null.
                case ConfigStep.Configure:
                    {
                        var root = userState.CompatEngineGraph.GetRootCompatEngine();

                        (DateTime minDate, DateTime maxDate) = MasterCacheUtil.GetModelStartEndDates(root.Model, config.EffectiveConfigDate);

                        DateTime date;
                        if (!isClear)
                        {
                            if (!DateTime.TryParse(postBackValue, out date))
                            {
                                Log.WriteError("Attempt to set effective configuration date failed; could not parse date from: "
                                    + postBackValue + ".");
                                writeResponse(res, new MessageClientUpdateResponse(StringCache.GetStrings(userState)["ERROR_CANNOT_CHANGE_DATE"], userState, true));
                                return;
                            }
                        }
                        else
                        {
                            date = config.CalcDate;
                        }

                        if (minDate > date || maxDate < date)
                        {
                            Log.WriteError($"Attempt to set effective configuration date failed; date {date} was outside of valid range ({minDate} - {maxDate}) for model.");
                            writeResponse(res, new MessageClientUpdateResponse(StringCache.GetStrings(userState)["ERROR_CANNOT_CHANGE_DATE"], userState, true));
                            return;
                        }

                        // Skips the reload when the date is unchanged, unless a clear removes an
                        // existing override.
                        if (date != config.UserDate || (isClear && config.HasOverrideDate))
                        {
                            DateTime? newDate = isClear ? (DateTime?)null : date;

                            // An undo entry is recorded with the line item XML from before the
                            // change, so undo can restore both the configuration and the old date.
                            using (new UndoContext(root))
                            {
                                var undoCtx = UndoContext.Current;
                                if (undoCtx != null)
                                {
                                    var xml = new Configuration(root).GetLineItemXml(ConfigurationOptions.PreserveNewState);
                                    undoCtx.Add(() => new EffectiveDateChange(xml, newDate));
                                }
                            }

                            config.UserDate = newDate;

                            // The second argument is true only when the restart behavior is
                            // RefreshState.
                            EffectiveConfigurationDate.ReloadConfig(root, userState.ConfigRestartBehavior == ConfigRestartBehavior.RefreshState);
                        }

                        writeResponse(res, new NewPageConfiguratorResponse());
                        break;
                    }
            }
        }

        /// <summary>
        /// Back navigation is refused when the engine is hard-locked, or locked by another user.
        /// </summary>
        private static void checkIsBackAllowed(CompatEngine eng)
        {
            if (eng.LockState == ConfigLockState.Locked || eng.ConfigState.IsLocked && !eng.ConfigState.IsCurrentUser)
            {
                throw new Exception("Configuration is locked; navigating 'Back' within the configuration is disallowed.");
            }
        }
        /// <summary>
        /// Sends the save-failed message. Unless error reporting is Generic and when an exception
        /// is given, messages from the exception chain are appended as HTML. Simple level shows
        /// only the outer exception; other levels walk every InnerException. The last paragraph is
        /// marked "last". Example: one outer and one inner exception at full level gives
        /// "&lt;p&gt;outer&lt;/p&gt;&lt;p last&gt;inner&lt;/p&gt;".
        /// </summary>
        private static void notifyFailedSave(HttpResponse response, UserState userState, Exception er = null, bool forceClientRefresh = false)
        {
            var strs = StringCache.GetStrings(userState);

            var msg = strs["ERROR_FAIL_SAVE"];
            var settings = ExpSettings.Diagnostics.Web;
            if (settings.ErrorReportingLevel != ErrorReportingLevel.Generic && er != null)
            {
                var sb = new StringBuilder();
                sb.Append("<div class=xExceptionDetails>");
                sb.Append("<span>");
                sb.Append(strs["GEN_CAP_ERRORDESC"]);
                sb.Append("</span>");

                var iter = 0;
                var max = settings.ErrorReportingLevel == ErrorReportingLevel.Simple ? 1 : int.MaxValue;
                Exception ier = er;
                do
                {
                    ++iter;
                    var innerEx = ier.InnerException;
                    sb.Append("<p" + (innerEx == null || iter == max ? " last>" : ">"));
                    sb.Append(ier.Message);
                    sb.Append("</p>");
                    ier = innerEx;
                } while (ier != null && iter < max);

                sb.Append("</div>");
                msg += sb.ToString();
            }

            writeResponse(response, new MessageClientUpdateResponse(msg, userState, true, forceClientRefresh));
        }

        /// <summary>
        /// A null configurator response still gets a JSON body, {"type":"none"}, so the client
        /// always has something to parse.
        /// </summary>
        private static void writeResponse(HttpResponse response, ConfiguratorResponseBase result)
        {
            if (result != null)
            {
                response.ContentType = "application/json; charset=utf-8";
                Serializer.WriteJson(response.OutputStream, result, Encoding.UTF8);
            }
            else
            {
                response.ContentType = "application/json; charset=utf-8";
                response.Write("{\"type\":\"none\"}");
            }
        }

        /// <summary>
        /// Client-update responses are always non-null at the call sites and are serialized
        /// directly.
        /// </summary>
        private static void writeResponse(HttpResponse response, ClientUpdateResponseBase result)
        {
            response.ContentType = "application/json; charset=utf-8";
            Serializer.WriteJson(response.OutputStream, result, Encoding.UTF8);
        }

        /// <summary>
        /// Reads the whole body as text; the using block disposes the reader, which also closes the
        /// request input stream.
        /// </summary>
        private static string getRequestXml(HttpRequest req)
        {
            using (var sr = new StreamReader(req.InputStream))
            {
                return sr.ReadToEnd();
            }
        }


        /// <summary>
        /// Common shape for client-update replies: a type tag, a result, and globals built from the
        /// session's graph. The user state is kept for subclasses and is not serialized.
        /// </summary>
        internal abstract class ClientUpdateResponseBase
        {
            protected ClientUpdateResponseBase(string type, UserState userState)
            {
                Type = type;
                UserState = userState;
                // With no user state, the globals are built from a null graph.
                ConfigGlobals = new ConfigGlobalsResponse(userState?.CompatEngineGraph);
            }

            protected UserState UserState { get; }

            [JsonProperty("type")]
            public string Type { get; }

            /// <summary>
            /// Filled in by each subclass constructor; the base leaves it null.
            /// </summary>
            [JsonProperty("result")]
            public IServerResponse Result;

            [JsonProperty("globals")]
            public ConfigGlobalsResponse ConfigGlobals { get; set; }
        }


        /// <summary>
        /// Tells the client to perform a named action such as LAYOUT or SAVE. The result also
        /// carries the current config step, and Invalid when there is no user state.
        /// </summary>
        internal sealed class ActionClientUpdateResponse : ClientUpdateResponseBase
        {
            public ActionClientUpdateResponse(string action, UserState userState, string redirectUri = null, ConfiguratorResponseBase configResponse = null)
                : base("action", userState)
            {
                var step = UserState?.GetCurrentStep() ?? ConfigStep.Invalid;
                Result = new ClientUpdateResponseResult(action, step.ToString(), false, redirectUri: redirectUri);
                ConfigResponse = configResponse;
            }

            [JsonProperty("configResponse")]
            public ConfiguratorResponseBase ConfigResponse;
        }


        /// <summary>
        /// Shows text to the user; the error and fatal flags are passed through to the result.
        /// </summary>
        internal sealed class MessageClientUpdateResponse : ClientUpdateResponseBase
        {
            public MessageClientUpdateResponse(string message, UserState userState, bool isError = false, bool isFatal = false)
                : base("message", userState)
            {
                Result = new ClientUpdateResponseResult(message, isError: isError, isFatal: isFatal);
            }
        }


        /// <summary>
        /// Returns a looked-up value as the result's data string.
        /// </summary>
        internal sealed class ServerValueClientUpdateResponse : ClientUpdateResponseBase
        {
            public ServerValueClientUpdateResponse(string data, UserState userState)
                : base("serverValue", userState)
            {
                Result = new ClientUpdateResponseResult(data);
            }
        }


        /// <summary>
        /// Tells the client to open the child configuration under the given selection client id,
        /// optionally with its configurator response.
        /// </summary>
        internal sealed class NavigateToChildClientUpdateResponse : ClientUpdateResponseBase
        {
            public NavigateToChildClientUpdateResponse(string configurableSelectionClientId, UserState userState,
                ConfiguratorResponseBase configResponse = null)
                : base("navigateToChild", userState)
            {
                Result = new ClientUpdateResponseResult(configurableSelectionClientId);
                ConfigResponse = configResponse;
            }

            [JsonProperty("configResponse")]
            public ConfiguratorResponseBase ConfigResponse;
        }

        /// <summary>
        /// Payload under "result". The error, fatal and redirect fields are left out of the JSON
        /// while they hold their defaults.
        /// </summary>
        internal sealed class ClientUpdateResponseResult : IServerResponse
        {
            public ClientUpdateResponseResult(string data, string configStep = null, bool isError = false, bool isFatal = false, string redirectUri = null, CompatEngine engine = null)
            {
                Data = data;

                // The quick action bar HTML is built only when an engine is given.
                if (engine != null)
                    QuickActionBar = engine.BuildQuickActionBarHTML();

                ConfigStep = configStep;
                IsError = isError;
                IsFatal = isFatal;
                RedirectUri = redirectUri;
            }

            [JsonProperty("data")]
            public string Data;

            [JsonProperty("quickActionBar")]
            public string QuickActionBar;

            [JsonProperty("configStep")]
            public string ConfigStep;

            [JsonProperty("isError", DefaultValueHandling = DefaultValueHandling.Ignore)]
            public bool IsError;

            [JsonProperty("isFatal", DefaultValueHandling = DefaultValueHandling.Ignore)]
            public bool IsFatal;

            [JsonProperty("redirect", DefaultValueHandling = DefaultValueHandling.Ignore)]
            public string RedirectUri;
        }

        /// <summary>
        /// Parses the postback envelope. The root element's attributes give the window, replay
        /// flag, engine ids and message id. Its first child's name, plus its text for "action" and
        /// "catAction", picks the postback type. Every field is assigned in finally, so a parse
        /// failure still yields an object with Type None.
        /// </summary>
        private class PostBackXmlObj
        {
            public PostBackXmlObj(string xml)
            {
                string sourceWindow = null;
                var replayChanges = false;
                string engineId = null;
                string[] arrAllEngineIds = null;
                string value = null;
                string content = null;

                var retVal = ClientPostBackType.None;
                string msgResponseId = null;
                try
                {
                    var nav = XmlCommon.GetNavigator(xml);
                    nav.MoveToRoot();
                    if (nav.MoveToFirstChild())
                    {
                        sourceWindow = XmlCommon.GetAttributeValue(nav, "sourceWindow", null);
                        replayChanges = XmlCommon.GetAttributeValue(nav, "replayChanges", false);
                        engineId = XmlCommon.GetAttributeValue(nav, "engineId", null);
                        msgResponseId = XmlCommon.GetAttributeValue(nav, "msgId", null);
                        // A missing attribute splits the empty string into an array with one empty
                        // entry, not an empty array.
                        arrAllEngineIds = XmlCommon.GetAttributeValue(nav, "allEngineIds", string.Empty).Split(',');

                        if (nav.MoveToFirstChild())
                        {
                            value = XmlCommon.GetAttributeValue(nav, "value", null);
                            // The element's text serves as the action keyword for "action" and
                            // "catAction", and as the JSON payload for "feature".
                            content = nav.Value;

                            switch (nav.Name)
                            {
                                case "changes":
                                case "options":
                                case "updateConfig":
                                    retVal = ClientPostBackType.ConfigChange;
                                    break;
                                case "selectSeries":
                                    retVal = ClientPostBackType.SelectSeries;
                                    break;
                                case "selectModel":
                                    retVal = ClientPostBackType.SelectModel;
                                    break;
                                case "uploadOptions":
                                    retVal = ClientPostBackType.UploadOptions;
                                    break;
                                case "getServerValue":
                                    retVal = ClientPostBackType.GetServerValue;
                                    break;
                                case "action":
                                    // Keywords must match exactly and are case-sensitive; unknown
                                    // ones give None, which ProcessRequest ignores.
                                    switch (content)
                                    {
                                        case "KEEPALIVE":
                                            retVal = ClientPostBackType.KeepAlive;
                                            break;
                                        case "SAVE":
                                            retVal = ClientPostBackType.ActionSave;
                                            break;
                                        case "CANCEL":
                                            retVal = ClientPostBackType.ActionCancel;
                                            break;
                                        case "CANCELCLOSE":
                                            retVal = ClientPostBackType.ActionCancelClose;
                                            break;
                                        case "SWITCHCONFIG":
                                            retVal = ClientPostBackType.ActionSwitchConfig;
                                            break;
                                        case "DELETECONFIG":
                                            retVal = ClientPostBackType.ActionDeleteConfig;
                                            break;
                                        case "RESET":
                                            retVal = ClientPostBackType.ActionReset;
                                            break;
                                        case "FIX":
                                            retVal = ClientPostBackType.ActionFix;
                                            break;
                                        case "ADD":
                                            retVal = ClientPostBackType.ActionAddLineItem;
                                            break;
                                        case "SELLINEITEM":
                                            retVal = ClientPostBackType.ActionSelectLineItem;
                                            break;
                                        case "DELLINEITEM":
                                            retVal = ClientPostBackType.ActionDeleteLineItem;
                                            break;
                                        case "EDITDUPLINEITEM":
                                            retVal = ClientPostBackType.ActionEditDuplicateLineItem;
                                            break;
                                        case "SAVECLOSE":
                                            retVal = ClientPostBackType.ActionSaveAndClose;
                                            break;
                                        case "BACK":
                                            retVal = ClientPostBackType.ActionBack;
                                            break;
                                        case "BACKMODEL":
                                            retVal = ClientPostBackType.ActionBackToModel;
                                            break;
                                        case "BACKLINEITEM":
                                            retVal = ClientPostBackType.ActionBackToLineItem;
                                            break;
                                        case "VALIDATECONFIG":
                                            retVal = ClientPostBackType.ActionValidateConfig;
                                            break;
                                        case "TOGGLEDRAFTMODE":
                                            retVal = ClientPostBackType.ActionToggleDraftMode;
                                            break;
                                        case "UNDO":
                                            retVal = ClientPostBackType.ActionUndo;
                                            break;
                                        case "CONFIGIMPORT":
                                            retVal = ClientPostBackType.ActionConfigImport;
                                            break;
                                        case "SAVEHOME":
                                            retVal = ClientPostBackType.ActionSaveAndHome;
                                            break;
                                        case "SAVEDUP":
                                            retVal = ClientPostBackType.ActionSaveAndDuplicate;
                                            break;
                                        case "LOADSNAPSHOT":
                                            retVal = ClientPostBackType.ActionLoadSnapshot;
                                            break;
                                        case "DISCARDSNAPSHOT":
                                            retVal = ClientPostBackType.ActionDiscardSnapshot;
                                            break;
                                        case "CHANGEDATE":
                                            retVal = ClientPostBackType.ActionChangeDate;
                                            break;
                                        default:
                                            retVal = ClientPostBackType.None;
                                            break;
                                    }
                                    break;
                                case "catAction":
                                    switch (content)
                                    {
                                        case "GOTOPAGE":
                                            retVal = ClientPostBackType.GoToCatPage;
                                            break;
                                        case "SORT":
                                            retVal = ClientPostBackType.SortCat;
                                            break;
                                        default:
                                            retVal = ClientPostBackType.None;
                                            break;
                                    }
                                    break;

                                case "feature":
                                    retVal = ClientPostBackType.ActionUIFeature;
                                    break;

                                default:
                                    retVal = ClientPostBackType.None;
                                    break;
                            }
                        }
                    }
                }
                catch (Exception er)
                {
                    // Logged and swallowed; the fields collected so far are still assigned below.
                    Log.WriteException(er, "Unable to process postback XML: " + xml);
                }
                finally
                {
                    RequestXml = xml;
                    SourceWindow = sourceWindow;
                    ReplayChanges = replayChanges;
                    EngineId = engineId;
                    AllEngineIds = arrAllEngineIds;
                    Value = value;
                    Content = content;
                    Type = retVal;
                    MsgResponseId = msgResponseId;
                }
            }

            public string RequestXml { get; }
            public string SourceWindow { get; }

            public bool ReplayChanges { get; }

            public string EngineId { get; }

            public ClientPostBackType Type { get; }

            public string Value { get; }
            public string Content { get; }

            public string MsgResponseId { get; }
            public string[] AllEngineIds { get; }
        }
    }
}
