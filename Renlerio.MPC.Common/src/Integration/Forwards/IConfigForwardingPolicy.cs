/*
 * Contract for one configuration forwarding policy. It names the ForwardingPolicy it satisfies and
 * builds a transform delegate from forwarding settings. It checks a configuration XML root against
 * those settings. It supplies menu items and an indicator for a line item's forward state, and
 * returns a flag-and-string pair for a move between two forward states.
 */
using System.Collections.Generic;

namespace Renlerio.MPC.Common.Integration.Forwards
{
    public interface IConfigForwardingPolicy
    {
        Renlerio.Common.Configuration.Settings.ForwardingPolicy Satisfies { get; }
        ConfigTransformDelegate GetPolicyEnforcementDelegate(Renlerio.Common.Configuration.Settings.SiteSettings.CPQSettings.ConfigurationForwardingSettings settings);
        bool IsSatisfiedWith(System.Xml.XmlNode configurationRoot, Renlerio.Common.Configuration.Settings.SiteSettings.CPQSettings.ConfigurationForwardingSettings settings);
        IEnumerable<UI.Components.FluentHtmlElement> GetPolicyActionMenuItems(string currentForwardState, int currentLineItemId);
        UI.Components.FluentHtmlElement GetPolicyIndicator(string currentForwardState, int currentLineItemId);
        (bool, string) GetForwardStateBehavior(System.Xml.XmlNode configurationRoot, string nextForwardState, string prevForwardState);
    }

}
