/*
 * Handles a client duplicate request and returns UI actions tagged with the feature name. For the
 * "DUPLINEITEM" type it checks save rights, the site's multiple-configuration setting and the host
 * lock, then asks ConfigurationMgr to copy the line item. It builds a configuration set, through
 * the forwarding feature when that feature applies and from the copied XML otherwise, and saves it
 * through the web integrator when one exists. On success it updates the graph, clears snapshots
 * for the new line item and yields a "save and refresh" action. Because the method is an iterator,
 * none of this runs until the caller enumerates the result.
 */
using Renlerio.Common;
using Renlerio.Common.Utility;
using System;
using System.Collections.Generic;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.Sdk.ConfigModel;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.UI;
using Renlerio.MPC.Common.UI.PostbackPayloads;
using Renlerio.MPC.Common.Web;
using System.Linq;
using Settings = Renlerio.Common.Configuration.Settings;

namespace Renlerio.MPC.Common.Features;

public static class ConfigurationDuplicationFeature
{
	public const string FeatureName = "CONFIG_DUPLICATION";


	internal static StringCacheEntry Strings => StringCache.GetStrings( );


    /// <summary>
    /// Action types other than "DUPLINEITEM" match no case, so they yield nothing. Because of
    /// deferred iteration, even the null-payload ArgumentException is thrown on first enumeration
    /// rather than at the call.
    /// </summary>
    public static IEnumerable<(string feature, IUIAction action)> HandleClientMessage(CompatEngineGraph graph, CompatEngine engine, UserState userState,
                                                                                        IUIAction<ConfigurationDuplicationPayload> action)
    {
        if (action.Payload == null)
            throw new ArgumentException("Payload must not be null.", nameof(action));

        var payload = action.Payload;

        switch (action.Type)
        {
            case "DUPLINEITEM":
                // Used to time how long the duplicate process takes.
				System.Diagnostics.Stopwatch saveTimer;

                // The timer starts before the checks, so when a check throws, the Stop and the
                // finish log at the end are skipped and no elapsed time is logged.
                saveTimer = System.Diagnostics.Stopwatch.StartNew();
                Log.WriteDiagIf(DiagnosticVerbosity.Normal, "Started Processing Duplicate Request.");

                // Make sure user has been granted security access to save after all source selections have been made.
                if (!userState.UserAccess.CanSave())
                    throw new Exception("Security assertion; user cannot duplicate configuration due to security restrictions.");

                // When the site setting turns off multiple configurations, the request ends with a
                // user-facing message taken from the string cache.
                if (Settings.ExpSettings.Site.CPQ.MultipleConfigurations == false)
                {
                    throw new UserNotifyException(Strings["ERROR_MULTIPLECONFIG_DISALLOWED"]);
                }

                // If we locked the database, and database is no longer locked; then we need to exit gracefully;
                if (userState.ConfigContext.HostConfigState.IsLocked && !userState.ConfigContext.HostConfigState.IsCurrentUser)
                {
                    Log.WriteDiag("Unable to duplicate configuration that is locked by another user (" + userState.ConfigContext.HostConfigState.UserId + ").");
                    throw new Exception($"Unable to duplicate configuration that is locked by another user ({userState.ConfigContext.HostConfigState.UserId}).");
                }
                // A negative LineItemId skips duplication, because the && short-circuits before
                // DuplicateConfigurationLineItem is called; a false return from that call also
                // yields no action, but the timing is still logged.
                if (payload.LineItemId > -1 && ConfigurationMgr.DuplicateConfigurationLineItem(payload.LineItemId, out var dupLineItemId, out var seriesId, out var xmlConfiguration))
                {
                    var root = graph.ConfigurationDocument.GetRootNode();
					ConfigurationSet configurationSet;
					// In the forwarding branch the action built from the root node is queued on
					// the engine, and the set comes from SetForwardState for the new line item id;
					// otherwise the set is parsed from the copied XML.
					if (ConfigurationForwardingFeature.IsApplicableTo(root))
                    {
                        var forwardState = ConfigurationForwardingFeature.GetInitialState();
                        var uiAction = ConfigurationForwardingFeature.ApplyTo(ConfigForwardingActionContext.ItemSelection, root, dupLineItemId, forwardState);
                        engine.UiActionQueue.Enqueue(uiAction);

                        (_, configurationSet) = ConfigurationForwardingFeature.SetForwardState(dupLineItemId, forwardState);
                    }
					else
					{
                        configurationSet = new ConfigurationSet(xmlConfiguration);
                    }

                    var saveContext = SaveContext.Duplicate(dupLineItemId, seriesId, Documents.Configuration.ExtractAllSeriesId(xmlConfiguration, dupLineItemId));
                    // Save is tried first and InternalFullSave only when it returns null;
                    // InternalFullSave may rewrite xmlConfiguration through its ref argument.
                    // Single throws unless the set holds exactly one item with the duplicate's id.
                    var webResult = WebIntegratorProxyFactory.HasIntegrator ? WebIntegratorProxyFactory.Save(null, saveContext, true, configurationSet, configurationSet.Single(csi => csi.Id == dupLineItemId), xmlConfiguration) : null;
                    if (WebIntegratorProxyFactory.HasIntegrator)
                        webResult = webResult ?? WebIntegratorProxyFactory.InternalFullSave(saveContext, true, ref xmlConfiguration);
                    // A null result, as when no integrator is present, counts as success; an
                    // unsuccessful result leaves the graph untouched and yields nothing.
                    if (webResult == null || webResult.IsSuccessful)
                    {
                        // We need access to these documents inside TransitionFromConfigurationPoint() after the below operations are done.
                        graph.XmlConfiguration = xmlConfiguration;

                        // Force a save refresh; no need to worry or reset flags from here.
                        graph.IsConfigurationInProgress = false;

                        // remove snapshots
                        userState.Snapshots.DeleteAll(dupLineItemId);

                        yield return (FeatureName, new UIAction("save and refresh"));
                    }
                }

                saveTimer.Stop();
                // The lambda builds the message only when the verbosity allows it; for example,
                // 1500 ms is reported as 1.5 seconds.
                Log.WriteDiagIf(DiagnosticVerbosity.Normal, () => $"Finished Processing Duplicate Request. Elapsed Time: {(saveTimer.ElapsedMilliseconds / 1000.0)} seconds.");

				break;
        }
    }
}
