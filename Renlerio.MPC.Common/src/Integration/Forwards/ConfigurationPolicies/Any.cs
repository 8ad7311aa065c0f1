/*
 * Implements the Any forwarding policy for configurations held as XML. Its enforcement delegate
 * leaves a configuration alone when HasAllPolicyEnabledLines already holds, or, under the
 * WhenPolicyItemsPresent condition, when there are no policy-enabled lines. Otherwise it stamps
 * every lineitem that lacks a forwardstate with hold or forward, and fails if the policy is still
 * unmet. The other members render the per-line menu link and the indicator for a given forward
 * state, and decide whether a state change needs a user prompt.
 */
using Renlerio.Common.AbstractDataTypes;
using Renlerio.Common.Configuration.Settings;
using static Renlerio.Common.Configuration.Settings.SiteSettings.CPQSettings;
using Renlerio.Common.Utility;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Xml;
using Renlerio.MPC.Common.Features;
using Renlerio.MPC.Common.UI.Components;
using System;
using System.Collections.Generic;
using System.Xml;

using static Renlerio.Common.Configuration.Settings.PolicySupplemental;
using static Renlerio.MPC.Common.Features.ConfigurationForwardingFeature;
using static System.DateTime;

using Html = Renlerio.MPC.Common.UI.Components.FluentExtensions;

namespace Renlerio.MPC.Common.Integration.Forwards.ConfigurationPolicies
{
    public class Any : IConfigForwardingPolicy
    {
        /// <summary>
        /// Key under which ConfigurationForwards registers this policy.
        /// </summary>
        public ForwardingPolicy Satisfies => ForwardingPolicy.Any;

        public ConfigTransformDelegate GetPolicyEnforcementDelegate(ConfigurationForwardingSettings settings)
        {
            // The closure captures the settings object passed here; ConfigurationForwards rebuilds
            // the delegate when the settings version changes.
            return delegate (XmlNode configurationRoot, XmlNode currentItem, bool currentItemRemoved)
            {
                // Under WhenPolicyItemsPresent, a configuration with no policy-enabled lines is
                // left untouched; any other condition goes on to the satisfaction check.
                if (settings.Condition == PolicyCondition.WhenPolicyItemsPresent && !HasPolicyEnabledLines(configurationRoot)) return;

                // If no policy-enabled items are missing in the proposed transaction changes, no coercion is necessary
                if (this.IsSatisfiedWith(configurationRoot, settings)) return;

                // Get unforwarded items, if there are any
                var unforwardedNodes = configurationRoot.SelectNodes(@"//lineitem[not(@forwardstate)]");

                if (unforwardedNodes == null) return;

                // Determine the forward state that will be forced on the transaction if it is currently absent
                var forcedState = (settings.SupplementalConfigurationBehavior & CoerceRestOnHold) == CoerceRestOnHold ? "hold" : "forward";

                // Set forward state on all unforwarded items in the ConfigurationRoot, not just currentItem
                foreach (XmlNode unforwardedNode in unforwardedNodes)
                {
                    // Lines that already carry a forwardstate keep it; only the bare ones are
                    // coerced, each stamped with the current UTC time in ISO 8601.
                    unforwardedNode.SetAttributeValue("forwardstate", forcedState).SetAttributeValue("modifiedon", UtcNow.ToIso8601());
                }

                // Re-checks after coercion. The attributes set above stay on the nodes when this
                // throws, and the localized enforcement message is raised as a
                // UserNotifyException.
                if (!this.IsSatisfiedWith(configurationRoot, settings)) throw new UserNotifyException(Strings["ERROR_FORWARDPOLICY_ENFORCEMENT"]);
            };
        }

        public bool IsSatisfiedWith(XmlNode configurationRoot, ConfigurationForwardingSettings settings) => HasAllPolicyEnabledLines(configurationRoot);

        /// <summary>
        /// Yields exactly one link per call. A state of forward, or any unrecognized state
        /// including null, gives a pause link that offers hold; a state of hold gives a forward
        /// link that offers forward. The onclick handler is attached only when IsEnabled holds.
        /// </summary>
        public IEnumerable<FluentHtmlElement> GetPolicyActionMenuItems(string currentForwardState, int currentLineItemId)
        {
            switch (currentForwardState)
            {
                case "forward":
                    yield return Html.AsHtmlElement("a")
                    .Having(Html.AsAttribute("class", "xIBLink"))
                    .Having(Html.AsAttribute("onclick", $"JSUI.Features.ConfigForwarding.setConfigForwardingDirect({currentLineItemId}, '{"hold"}')").If(IsEnabled))
                    .Having(Html.AsAttribute("title", Strings["CONFIGFORWARDING_HOLDLINK"]))
                    .WithContent
                    (
                        Html.AsHtmlElement("img")
                        .Having(Html.AsAttribute("src", WebPath.GetPath(WebPathEntry.SiteStylesFolder, WebPathType.Virtual) + "/Common/pause.svg"))
                    );

                    break;

                case "hold":
                    yield return Html.AsHtmlElement("a")
                    .Having(Html.AsAttribute("class", "xIBLink"))
                    .Having(Html.AsAttribute("onclick", $"JSUI.Features.ConfigForwarding.setConfigForwardingDirect({currentLineItemId}, '{"forward"}')").If(IsEnabled))
                    .Having(Html.AsAttribute("title", string.Format(Strings["CONFIGFORWARDING_FWDLINK"], Strings["CONFIGFORWARDING_FWDLINK_EXACTLYX"])))
                    .WithContent
                    (
                        Html.AsHtmlElement("img")
                        .Having(Html.AsAttribute("src", WebPath.GetPath(WebPathEntry.SiteStylesFolder, WebPathType.Virtual) + "/Common/forward.svg"))
                    );

                    break;

                default:
                    yield return Html.AsHtmlElement("a")
                    .Having(Html.AsAttribute("class", "xIBLink"))
                    .Having(Html.AsAttribute("onclick", $"JSUI.Features.ConfigForwarding.setConfigForwardingDirect({currentLineItemId}, '{"hold"}')").If(IsEnabled))
                    .Having(Html.AsAttribute("title", Strings["CONFIGFORWARDING_HOLDLINK"]))
                    .WithContent
                    (
                        Html.AsHtmlElement("img")
                        .Having(Html.AsAttribute("src", WebPath.GetPath(WebPathEntry.SiteStylesFolder, WebPathType.Virtual) + "/Common/pause.svg"))
                    );

                    break;
            }
        }

        public FluentHtmlElement GetPolicyIndicator(string currentForwardState, int currentLineItemId)
        {
            FluentXmlAttribute title, src;
            Conditional<FluentXmlAttribute> onclick;

            // The title, onclick and src attributes are created empty and captured in locals, so
            // the switch below can fill them in on the element that is returned.
            var indicatorBase = Html.AsHtmlElement("a")
                .Having(Html.AsAttribute("id", "tb-forwarding-indicator"))
                .Having(Html.InStyle("float", "right"))
                .Having(title = Html.AsAttribute("title").UsingSeparator(" "))
                .Having(onclick = Html.AsAttribute("onclick").If(IsEnabled))
                .WithContent
                (
                    Html.AsHtmlElement("img").Having(src = Html.AsAttribute("src"))
                );

            // Every case offers the opposite action. Forward shows forward-solid and offers hold,
            // hold shows pause-solid and offers forward, and any other value, null included, shows
            // forward-dashed as an implicit forward and offers hold.
            switch (currentForwardState)
            {
                case "forward":
                    title.WithValue(Strings["GEN_MSG_EXPLICITFORWARD"] + ".  " +
                        Strings["CONFIGFORWARDING_HOLDLINK"] + ".");
                    onclick.Value.WithValue($"JSUI.Features.ConfigForwarding.setConfigForwarding({currentLineItemId}, '{"hold"}', event)");
                    src.WithValue(WebPath.GetPath(WebPathEntry.SiteStylesFolder, WebPathType.Virtual) + "/Common/forward-solid.svg");

                    break;

                case "hold":

                    title.WithValue(Strings["GEN_MSG_EXPLICITHOLD"] + ".  " +
                        string.Format(Strings["CONFIGFORWARDING_FWDLINK"], Strings["CONFIGFORWARDING_FWDLINK_DEFAULT"]) + ".");
                    onclick.Value.WithValue($"JSUI.Features.ConfigForwarding.setConfigForwarding({currentLineItemId}, '{"forward"}', event)");
                    src.WithValue(WebPath.GetPath(WebPathEntry.SiteStylesFolder, WebPathType.Virtual) + "/Common/pause-solid.svg");

                    break;

                default:

                    title.WithValue(Strings["GEN_MSG_IMPLICITFORWARD"] + ".  " +
                        Strings["CONFIGFORWARDING_HOLDLINK"] + ".");
                    onclick.Value.WithValue($"JSUI.Features.ConfigForwarding.setConfigForwarding({currentLineItemId}, '{"hold"}', event)");
                    src.WithValue(WebPath.GetPath(WebPathEntry.SiteStylesFolder, WebPathType.Virtual) + "/Common/forward-dashed.svg");

                    break;
            }

            return indicatorBase;
        }

        /// <summary>
        /// Returns whether to prompt and the prompt text, and only a move from forward to hold
        /// prompts. For example, next hold with prev forward gives (true, the
        /// CONFIGFORWARDING_PROMPT_HOLD text), and next hold with prev null gives (false, null).
        /// Next forward always gives (false, null), and any other next state, null included,
        /// throws.
        /// </summary>
        public (bool, string) GetForwardStateBehavior(XmlNode configurationRoot, string nextForwardState, string prevForwardState)
        {
            switch (nextForwardState)
            {
                case "forward":

                    return (false, null);

                case "hold":

                    switch (prevForwardState)
                    {
                        case "forward":

                            // Forward -> Hold: Emit a notification cautioning the user about setting Hold and what that will (or may) mean.
                            return (true, Strings["CONFIGFORWARDING_PROMPT_HOLD"]);

                        default:

                            // No notification when holding from any other state
                            return (false, null);
                    }

                default:

                    throw new NotImplementedException("'" + nextForwardState + "' is not a valid forward state for the Any policy.");
            }
        }
    }
}
