/*
 * Sets a line item's forward state ("forward" or "hold") in a configuration under the current
 * forwarding policy, and emits client UI actions. The feature counts as enabled only while a
 * current policy exists. A SET message first goes through ApplyTo, which asks the policy whether
 * the change needs confirmation; if it does, a prompt action is returned carrying the same payload
 * with InteractionHeld set. Otherwise SetForwardState builds a setter that stamps the lineitem's
 * forwardstate and modifiedon attributes and runs the policy's enforcement delegate, and
 * ConfigurationMgr applies it. Depending on context, the engine and indicators are refreshed, or
 * the configuration is saved and the compat engine rebuilt.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Core.Utility.Xml;
using Renlerio.MPC.Common.Exceptions;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.Integration.Forwards;
using Renlerio.MPC.Common.Sdk.ConfigModel.IO;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.UI;
using Renlerio.MPC.Common.UI.Components;
using Renlerio.MPC.Common.UI.PostbackPayloads;
using Renlerio.MPC.Common.Web;
using static Renlerio.Common.Utility.DateTimeExt;

namespace Renlerio.MPC.Common.Features
{
	public static class ConfigurationForwardingFeature
	{
		public const string FeatureName = "CONFIG_FORWARDING";

		public static SiteSettings.CPQSettings.ConfigurationForwardingSettings Settings => Renlerio.Common.Configuration.Settings.ExpSettings.Site.CPQ.ConfigurationForwarding;

		public static bool IsEnabled => ConfigurationForwards.CurrentPolicy != null;

		internal static StringCacheEntry Strings => StringCache.GetStrings();

		/// <summary>
		/// Because &amp;&amp; binds tighter than ||, the line check applies only to ExpLines; Any
		/// matches every configuration. A null Settings gives false.
		/// </summary>
		public static bool IsApplicableTo(XmlNode rootConfigurationNode) =>
			IsEnabled && (Settings?.Condition == Renlerio.Common.Configuration.Settings.PolicyCondition.Any || Settings?.Condition == Renlerio.Common.Configuration.Settings.PolicyCondition.ExpLines && HasPolicyEnabledLines(rootConfigurationNode));

		public static bool HasPolicyEnabledLines(XmlNode rootConfig)
		{
			// The leading // matches lineitems anywhere in the document, not just under
			// rootConfig; a null root returns false.
			const string policyApplyCheckXPath = @"//lineitem[@forwardstate]";

			return rootConfig?.SelectSingleNode(policyApplyCheckXPath) != null;
		}

		public static bool HasAllPolicyEnabledLines(XmlNode rootConfig)
		{
			// A document with no lineitems returns true, while a null root returns false, because
			// null == 0 is false.
			const string exceptionCheckXPath = @"//lineitem[not(@forwardstate)]";

			return rootConfig?.SelectNodes(exceptionCheckXPath)?.Count == 0;
		}

		/// <summary>
		/// Returns null when no policy is set.
		/// </summary>
		public static FluentHtmlElement GenerateConfigurationViewIndicator(string forwardState, int lineItemId) =>
			ConfigurationForwards.CurrentPolicy?.GetPolicyIndicator(forwardState, lineItemId);

		/// <summary>
		/// IsEnabled and the policy are read when the returned delegate runs, not when it is
		/// created.
		/// </summary>
		public static Action<TextWriter> GenerateLineItemScreenIndicator(string forwardState, int lineItemId) => writer =>
			{
				// Any other state, including null, is shown as implicitly forwarded.
				switch (forwardState)
				{
					case "forward": writer.Write(Strings["GEN_MSG_EXPLICITFORWARD"]); break;
					case "hold": writer.Write(Strings["GEN_MSG_EXPLICITHOLD"]); break;
					default: writer.Write(Strings["GEN_MSG_IMPLICITFORWARD"]); break;
				}

				if (IsEnabled) writer.RenderElements(ConfigurationForwards.CurrentPolicy?.GetPolicyActionMenuItems(forwardState, lineItemId));
			};

		/// <summary>
		/// This is an iterator, so the checks and all state changes run only while the caller
		/// enumerates the result. Action types other than SET yield nothing.
		/// </summary>
		public static IEnumerable<(string FeatureName, IUIAction Action)> HandleClientMessage(CompatEngineGraph graph, CompatEngine engine, IUIAction<ConfigForwardingSetPayload> action)
		{
			if (!IsEnabled) throw new InvalidOperationException("Configuration Forwarding is not currently enabled.");

			if (action.Payload == null) throw new ArgumentException("Payload must not be null.", nameof(action));

			var payload = action.Payload;

			switch (action.Type)
			{
				case "SET":
					{
						var uiAction = ApplyTo(payload.Context, graph.ConfigurationDocument.GetRootNode(), payload.ConfigLineId, payload.ForwardState, payload.InteractionHeld);

						yield return uiAction;

						// A prompt is returned alone, and the state stays unchanged until the
						// client resends the payload.
						if (uiAction.Action.Type != "init") yield break;

						var (seriesId, configurationSet) = SetForwardState(payload.ConfigLineId, payload.ForwardState, payload.InteractionHeld);

						switch (payload.Context)
						{
							// Compatibility is updated before the status indicator is refreshed,
							// so the status reflects the new state.
							case ConfigForwardingActionContext.Item:
								engine.ForwardState = payload.ForwardState;
								engine.UpdateCompatibility();

								yield return UpdateIndicator(payload.ForwardState, payload.ConfigLineId);
								yield return StatusBarFeature.RefreshStatusIndicator(engine);

								break;

							case ConfigForwardingActionContext.ItemSelection:

								var configurationXml = configurationSet.ToXml(WriteConfigurationFlags.None);

								var saveContext = SaveContext.Update(
									lineItemId: payload.ConfigLineId,
									seriesId: seriesId,
									allSeries: ConfigurationMgr.GetAllSeries(),
									origConfigurationXml: configurationXml
								);

								// With no integrator, the save counts as done. Otherwise the
								// integrator's Save result is used; if it returns null,
								// InternalFullSave runs and may replace configurationXml through
								// ref. Single throws unless exactly one configuration in the set
								// has the line id. A failed save yields nothing further.
								if (!WebIntegratorProxyFactory.HasIntegrator
									|| (WebIntegratorProxyFactory.Save(null, saveContext, true, configurationSet, configurationSet.Single(cs => cs.Id == payload.ConfigLineId), configurationXml)
										?? WebIntegratorProxyFactory.InternalFullSave(saveContext, true, ref configurationXml)).IsSuccessful)
								{
									// The graph takes the possibly updated XML and leaves
									// in-progress mode before the engine is rebuilt with the same
									// line item active.
									graph.XmlConfiguration = configurationXml;
									graph.IsConfigurationInProgress = false;
									graph.ReInitCompatEngine(ReinitializeAction.KeepSameLineItemActive);
									yield return (FeatureName, new UIAction("SET_ITEMSEL_COMPLETE"));
								}

								break;

							default:
								throw new NotImplementedException($"The provided {nameof(payload.Context)}, {payload.Context} is not implemented.");
						}

						break;
					}
			}
		}

		internal static (string SeriesId, Sdk.ConfigModel.ConfigurationSet Configuration) SetForwardState(int lineItemId, string forwardState, bool interactionHeld = false)
		{
			if (!IsEnabled) throw new InvalidOperationException("Configuration Forwarding is not currently enabled.");

			var fwdStateSetter = GetForwardStateSetter(ConfigurationForwards.CurrentPolicy.GetPolicyEnforcementDelegate, forwardState);

			// On success, returns the series id and the configuration set that the setter was
			// applied to.
			if (ConfigurationMgr.TrySetConfigurationForwardState(lineItemId, fwdStateSetter, out var seriesId, out var submittedForwardConfiguration)) return (seriesId, submittedForwardConfiguration);

			throw new ApplicationException("Unexpected failure in code not designed to emit failure.");
		}

		/// <summary>
		/// Any other value, including a null Settings (which the var pattern matches), throws.
		/// </summary>
		internal static string GetInitialState() => Settings?.SupplementalConfigurationBehavior switch
		{
			Renlerio.Common.Configuration.Settings.SupplementalConfigurationBehavior.ImplicitForward => "forward",
			Renlerio.Common.Configuration.Settings.SupplementalConfigurationBehavior.Hold => "hold",
			var behavior => throw new InvalidOperationException($"Unable to interpret the Supplemental Configuration Behavior setting: {behavior}")
		};

		internal static (string FeatureName, UIAction Action) ApplyTo(ConfigForwardingActionContext context, XmlNode root, int lineItemId, string forwardState, bool interactionHeld = false)
		{
			try
			{
				// Null when the line item is missing or has no forwardstate attribute.
				var prevFwdState = root.SelectSingleNode($"//lineitem[@id={lineItemId}]")?.GetAttributeValue("forwardstate");

				// CurrentPolicy is dereferenced directly; the shown caller has already checked
				// IsEnabled.
				var (isInteractionHeld, policyInteractionRequired) = ConfigurationForwards.CurrentPolicy.GetForwardStateBehavior(root, forwardState, prevFwdState);

				// A client that has already confirmed (interactionHeld true) skips the prompt.
				if (!interactionHeld && isInteractionHeld) throw new InteractionRequiredException(policyInteractionRequired);

				return (FeatureName, new UIAction("init"));
			}
			catch (InteractionRequiredException ex)
			{
				// Resending this payload passes the check above, because InteractionHeld is true.
				return RequirePrompt(ex.Message, new ConfigForwardingSetPayload { ConfigLineId = lineItemId, ForwardState = forwardState, InteractionHeld = true, Context = context });
			}
		}

		/// <summary>
		/// With no policy, the null-conditional short-circuits the whole chain, so the indicator
		/// HTML is null.
		/// </summary>
		public static (string FeatureName, IndicatorUpdateAction Action) UpdateIndicator(string forwardState, int lineItemId) => 
			(FeatureName, new IndicatorUpdateAction(ConfigurationForwards.CurrentPolicy?.GetPolicyIndicator(forwardState, lineItemId).Write(RenderCompatibilityMode.Html)));

		public static (string FeatureName, RequirePromptAction Action) RequirePrompt(string promptText, ConfigForwardingSetPayload nextPayload) =>
			(FeatureName, new RequirePromptAction(promptText, nextPayload));

		/// <summary>
		/// Client action whose payload is the rendered indicator HTML.
		/// </summary>
		public class IndicatorUpdateAction: UIAction<string>
		{
			public const string ActionType = "update indicator";

			public IndicatorUpdateAction(string indicatorHtml) : base(ActionType, indicatorHtml)
			{
			}
		}

		public class RequirePromptAction : UIAction<ConfigForwardingSetPayload>
		{
			public const string ActionType = "require prompt";

			public RequirePromptAction(string promptText, ConfigForwardingSetPayload nextPayload) : base(ActionType, nextPayload)
			{
				// A null prompt text throws here rather than reaching the client.
				PromptText = promptText ?? throw new ArgumentNullException(nameof(promptText));
			}

			public string PromptText { get; set; }
		}

		/// <summary>
		/// The policy factory runs once, here, with the current settings; the returned setter
		/// reuses that enforcement delegate on every call.
		/// </summary>
		internal static Integration.ConfigTransformDelegate GetForwardStateSetter(PolicyBasedConfigTransformDelegateFactory policyEnforcementDelegateFactory, string forwardState)
		{
			var policyEnforcementDelegate = policyEnforcementDelegateFactory(Settings);

			// An unknown state throws when the setter is built, before any line item is touched.
			return forwardState switch
			{
				"forward" => (configurationRoot, currentItem, currentItemRemoved) =>
				{
					// The item is stamped with the new state and a UTC ISO 8601 time before
					// enforcement runs, so the policy sees the updated item.
					currentItem.SetAttributeValue("forwardstate", "forward").SetAttributeValue("modifiedon", DateTime.UtcNow.ToIso8601());

					policyEnforcementDelegate(configurationRoot, currentItem);
				},
				"hold" => (configurationRoot, currentItem, currentItemRemoved) =>
				{
					currentItem.SetAttributeValue("forwardstate", "hold").SetAttributeValue("modifiedon", DateTime.UtcNow.ToIso8601());

					policyEnforcementDelegate(configurationRoot, currentItem);
				},
				_ => throw new NotImplementedException($"The specified state '{forwardState}' is not implemented by the Any policy."),
			};
		}
	}
}
