/*
 * Enforces a forwarding policy under which exactly X configuration line items carry forwardstate
 * "forward", and builds the matching UI pieces. The enforcement delegate reads every lineitem
 * node, ranks them newest first by modifiedon, gives unset lines a default state, then forwards or
 * holds lines toward X. If the result still fails IsSatisfiedWith, it holds every line. The same
 * check decides whether GetForwardStateBehavior prompts, while the menu and indicator methods use
 * only a line's current state. All changes are made in place on the XML nodes, and each changed
 * node gets the current UTC time in modifiedon.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.Utility;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Xml;
using Renlerio.MPC.Common.Features;
using Renlerio.MPC.Common.UI.Components;
using Renlerio.MPC.Common.Web;

namespace Renlerio.MPC.Common.Integration.Forwards.ConfigurationPolicies
{
	public class ExactlyX : IConfigForwardingPolicy
	{
		public ForwardingPolicy Satisfies => ForwardingPolicy.ExactlyX;

        /// <summary>
        /// Returns a closure over settings that changes configurationRoot in place and returns
        /// nothing; settings.X is the target count of forwarded lines.
        /// </summary>
        public ConfigTransformDelegate GetPolicyEnforcementDelegate(SiteSettings.CPQSettings.ConfigurationForwardingSettings settings)
            => (configurationRoot, currentItem, currentItemRemoved) => 
            {
                // Under the Indicated condition, nothing is changed when HasPolicyEnabledLines
                // reports none for this root.
                if (settings.Condition == PolicyCondition.Indicated && !ConfigurationForwardingFeature.HasPolicyEnabledLines(configurationRoot))
                    return;

                // A document that already satisfies the policy is left as is, so no modifiedon
                // stamps change.
                if (IsSatisfiedWith(configurationRoot, settings))
                    return;

                var lineItems = new List<XmlNode>();
                var enumerator = configurationRoot.SelectNodes("//lineitem")?.GetEnumerator();

                if (enumerator == null)
                    return;

                while (enumerator.MoveNext())
                {
                    lineItems.Add(enumerator.Current as XmlNode);
                }

                // Newest first, with DateTime.MinValue as the fallback so lines without a readable
                // stamp sort last. This order is not redone after the stamps below, so later Take
                // and Skip calls favour lines that were already recent.
                lineItems = lineItems
                    .OrderByDescending(lineItem => lineItem.GetAttributeValue("modifiedon", DateTime.MinValue))
                    .ToList();

                // A missing or empty forwardstate counts as unset.
                var unforwardedItems = lineItems
                    .Where(lineItem => lineItem.GetAttributeValue("forwardstate", "") == "")
                    .ToArray();

                // HoldNew is tested as a single flag, so other bits in
                // SupplementalConfigurationBehavior don't change the default.
                var defaultState = (settings.SupplementalConfigurationBehavior & SupplementalConfigurationBehavior.HoldNew) == SupplementalConfigurationBehavior.HoldNew
                    ? "hold"
                    : "forward";

                var cache = StringCache.GetStrings();

                // This is read before defaults are applied, so a current item that only gets
                // "forward" from the default counts as not forwarded; a null currentItem gives
                // false.
                var wasForwarded = currentItem?.GetAttributeValue("forwardstate", "") == "forward";

                unforwardedItems
                    .ForEach(lineItem =>
                        lineItem
                            .SetAttributeValue("forwardstate", defaultState)
                            .SetAttributeValue("modifiedon", DateTime.UtcNow.ToIso8601()));

                // Counts forwarded lines other than the current item, including lines just
                // defaulted to forward, still in newest-first order.
                var forwardedItems = lineItems
                    .Where(lineItem => lineItem.GetAttributeValue("forwardstate", "") == "forward" && lineItem != currentItem)
                    .ToArray();

                // Reserves one of the X slots for a current item that was already forwarded. For
                // example, with X = 3, two other lines may stay forwarded.
                var forwardPromotions = (wasForwarded ? 1 : 0);
                switch (forwardedItems.Length - settings.X)
                {
                    case var d when d >= 0:
                        // At or above the target, the newest X - forwardPromotions forwarded lines
                        // keep their state and the rest are held. For example, with X = 2, five
                        // other forwarded lines and a forwarded current item, Skip(1) keeps one
                        // line and holds four. With X = 0 and a forwarded current item the count
                        // is -1, which Skip treats as zero, so all are held.
                        forwardedItems
                            .Skip(settings.X - forwardPromotions)
                            .ForEach(unforwardedItem =>
                                unforwardedItem
                                    .SetAttributeValue("forwardstate", "hold")
                                    .SetAttributeValue("modifiedon", DateTime.UtcNow.ToIso8601()));
                        break;
                    // Below the target, the newest X - forwardPromotions lines, not counting a
                    // forwarded current item, are forwarded and the other forwarded lines are put
                    // on hold. Lines taken here may already be forwarded.
                    case var d when d < 0:
                        // Removing a forwarded current item throws a user-facing error when there
                        // are more lines than the slots left for other lines. For example, X = 2
                        // leaves one slot, so two or more lines throw. Defaults have already been
                        // written by then, but this branch has changed nothing yet.
                        if(currentItemRemoved && wasForwarded && lineItems.Count > settings.X - forwardPromotions)
                        {
                            throw new UserNotifyException(cache["ERROR_EXACTLYX_DELETEOUTOFORDER"]);
                        }
                        var takenItems = lineItems
                            .Where(lineItem => !(wasForwarded && lineItem == currentItem))
                            .Take(settings.X - forwardPromotions)
                            .ToArray();
                        // Extra forwarded lines are held before the taken lines are forwarded, so
                        // the two sets never overlap; Contains compares node references.
                        lineItems
                            .Where(lineItem => !(wasForwarded && lineItem == currentItem)
                                && !takenItems.Contains(lineItem)
                                && lineItem.GetAttributeValue("forwardstate", "") == "forward")
                            .ForEach(lineItem =>
                                lineItem
                                    .SetAttributeValue("forwardstate", "hold")
                                    .SetAttributeValue("modifiedon", DateTime.UtcNow.ToIso8601()));
                        takenItems
                            .ForEach(forwardedItem =>
                                forwardedItem
                                    .SetAttributeValue("forwardstate", "forward")
                                    .SetAttributeValue("modifiedon", DateTime.UtcNow.ToIso8601()));
                        break;
                }

                // If the count or HasAllPolicyEnabledLines still fails, every line goes on hold,
                // the current item included.
                if (!IsSatisfiedWith(configurationRoot, settings))
                    lineItems
                        .ForEach(lineItem => lineItem
                            .SetAttributeValue("forwardstate", "hold")
                            .SetAttributeValue("modifiedon", DateTime.UtcNow.ToIso8601()));
            };

		/// <summary>
		/// True only when the number of lineitem nodes whose forwardstate is exactly "forward"
		/// equals X and HasAllPolicyEnabledLines also holds. A null root yields a null count, which
		/// never equals X, so the result is false.
		/// </summary>
		public bool IsSatisfiedWith(XmlNode configurationRoot, SiteSettings.CPQSettings.ConfigurationForwardingSettings settings)
            => configurationRoot?.SelectNodes("//lineitem[@forwardstate=\"forward\"]")?.Count == settings.X
                && ConfigurationForwardingFeature.HasAllPolicyEnabledLines(configurationRoot);

		/// <summary>
		/// A forwarded line gets no items. A held line, or a line in any other state including
		/// unset, gets the same single link, which asks the client script to set this line to
		/// forward.
		/// </summary>
		public IEnumerable<FluentHtmlElement> GetPolicyActionMenuItems(string currentForwardState, int currentLineItemId)
		{
			switch (currentForwardState)
			{
				case "forward":
					yield break;
				case "hold":
                    yield return FluentExtensions.AsHtmlElement("a")
                        .Having(FluentExtensions.AsAttribute("class", "xIBLink"))
                        .Having(FluentExtensions.AsAttribute("onclick", $"JSUI.Features.ConfigForwarding.setConfigForwardingDirect({currentLineItemId}, '{"forward"}')"))
                        .Having(FluentExtensions.AsAttribute("title", string.Format(ConfigurationForwardingFeature.Strings["CONFIGFORWARDING_FWDLINK"], ConfigurationForwardingFeature.Strings["CONFIGFORWARDING_FWDLINK_EXACTLYX"])))
                        .WithContent(
                            FluentExtensions.AsHtmlElement("img")
                                .Having(FluentExtensions.AsAttribute("src", $"{WebPath.GetPath(WebPathEntry.SiteStylesFolder, WebPathType.Virtual)}/Common/forward.svg")));
                    yield break;
				default:
                    yield return FluentExtensions.AsHtmlElement("a")
                        .Having(FluentExtensions.AsAttribute("class", "xIBLink"))
                        .Having(FluentExtensions.AsAttribute("onclick", $"JSUI.Features.ConfigForwarding.setConfigForwardingDirect({currentLineItemId}, '{"forward"}')"))
                        .Having(FluentExtensions.AsAttribute("title", string.Format(ConfigurationForwardingFeature.Strings["CONFIGFORWARDING_FWDLINK"], ConfigurationForwardingFeature.Strings["CONFIGFORWARDING_FWDLINK_EXACTLYX"])))
                        .WithContent(
                            FluentExtensions.AsHtmlElement("img")
                                .Having(FluentExtensions.AsAttribute("src", $"{WebPath.GetPath(WebPathEntry.SiteStylesFolder, WebPathType.Virtual)}/Common/forward.svg")));
                    yield break;
			}

		}

		/// <summary>
		/// Explicit forward and explicit hold get their own text and solid icons; any other state
		/// is shown as an implicit forward with the dashed icon.
		/// </summary>
		public FluentHtmlElement GetPolicyIndicator(string currentForwardState, int currentLineItemId)
		{
			// These two attributes are attached to the span first and given their values by the
			// switch below.
			var indicatorTextAttribute = FluentExtensions.AsAttribute("title").UsingSeparator(" ");
			var indicatorImageAttribute = FluentExtensions.AsAttribute("src");

			var indicator =
				FluentExtensions.AsHtmlElement("span")
					.Having(FluentExtensions.AsAttribute("id", "tb-forwarding-indicator"))
					.Having(FluentExtensions.InStyle("float", "right"))
					.Having(indicatorTextAttribute)
					.WithContent(
						FluentExtensions.AsHtmlElement("img")
							.Having(indicatorImageAttribute));

			switch (currentForwardState)
			{
				case "forward":
					indicatorTextAttribute.WithValue(ConfigurationForwardingFeature.Strings["GEN_MSG_EXPLICITFORWARD"]);
					indicatorImageAttribute.WithValue(WebPath.GetPath(WebPathEntry.SiteStylesFolder, WebPathType.Virtual) + "/Common/forward-solid.svg");
					break;
				case "hold":
					indicatorTextAttribute.WithValue(ConfigurationForwardingFeature.Strings["GEN_MSG_EXPLICITHOLD"]);
					indicatorImageAttribute.WithValue(WebPath.GetPath(WebPathEntry.SiteStylesFolder, WebPathType.Virtual) + "/Common/pause-solid.svg");
					break;
				default:
					indicatorTextAttribute.WithValue(ConfigurationForwardingFeature.Strings["GEN_MSG_IMPLICITFORWARD"]);
					indicatorImageAttribute.WithValue(WebPath.GetPath(WebPathEntry.SiteStylesFolder, WebPathType.Virtual) + "/Common/forward-dashed.svg");
					break;
			}

			return indicator;
		}

		/// <summary>
		/// Returns whether to prompt and the prompt text. Only a move to forward on a document that
		/// already satisfies the policy prompts, checked against
		/// ConfigurationForwardingFeature.Settings rather than a passed-in value. Any state other
		/// than forward or hold throws.
		/// </summary>
		public (bool, string) GetForwardStateBehavior(XmlNode configurationRoot, string nextForwardState, string prevForwardState)
		{
			switch (nextForwardState)
			{
				case "forward" when IsSatisfiedWith(configurationRoot, ConfigurationForwardingFeature.Settings):
					return (true, ConfigurationForwardingFeature.Strings["CONFIGFORWARDING_PROMPT_FORWARD_EXACTLYX"]);
				case "forward":
					return (false, null);
				case "hold":
					return (false, null);
				default:
					throw new NotImplementedException($"'{nextForwardState}' is not a valid forward state for the Any policy.");
			}
		}
	}
}
