/*
 * Tests the forwarding policies chosen from the integrationConfigForwarding element of the site
 * settings. Each test scopes a settings file and reads ConfigurationForwards.CurrentPolicy. It
 * builds a forward-state setter from that policy's enforcement delegate and applies it to one line
 * of a ConfigurationDocument. The resulting forwardstate attributes are then compared line by
 * line. Without that settings element there is no policy or save transform, and setting a state
 * fails.
 */
using System;
using System.Linq;
using System.Xml;
using Renlerio.MPC.Common.Features;
using Renlerio.MPC.Common.Integration.Forwards;
using Renlerio.MPC.Common.StateManagement;
using Xunit;

namespace Renlerio.MPC.Common.Tests
{
    /// <summary> Configuration forwarding policies (M14), chosen by the site's integrationConfigForwarding settings. </summary>
    public class ForwardingTests
    {
        const string Config = @"<mpcconfiguration>
  <lineitem id=""1"" seriesid=""DESKS"" forwardstate=""forward"" />
  <lineitem id=""2"" seriesid=""CHAIRS"" />
  <lineitem id=""3"" seriesid=""LAMPS"" />
</mpcconfiguration>";

        /// <summary>
        /// Lists the forwardstate of every lineitem in document order, with an empty string for a
        /// line that has none.
        /// </summary>
        static string[] states(XmlNode root) => root.SelectNodes("//lineitem").Cast<XmlElement>().Select(e => e.GetAttribute("forwardstate")).ToArray();

        [Fact]
        public void AnyPolicyForwardsTheChosenLineAndHoldsTheRest()
        {
            using var settings = SiteSettingsFile.Use("<cpq><integrationConfigForwarding forwardPolicy='Any' supplementalConfigBehavior='Hold' /></cpq>");
            Assert.True(ConfigurationForwardingFeature.IsEnabled);
            Assert.Equal("Any", ConfigurationForwards.CurrentPolicy.GetType().Name);

            // the path of ConfigurationForwardingFeature.SetForwardState through ConfigurationMgr.TrySetConfigurationForwardState
            var doc = new ConfigurationDocument(Config);
            var setter = ConfigurationForwardingFeature.GetForwardStateSetter(ConfigurationForwards.CurrentPolicy.GetPolicyEnforcementDelegate, "forward");
            var (done, seriesId) = doc.TransformConfiguration(setter, 2);

            Assert.True(done);
            Assert.Equal("CHAIRS", seriesId);
            Assert.Equal(new[] { "forward", "forward", "hold" }, states(doc.GetRootNode()));
            Assert.NotEmpty(doc.GetLineItemNode(3).Attributes["modifiedon"].Value);
            // The policy accepts the document as it now stands.
            Assert.True(ConfigurationForwards.CurrentPolicy.IsSatisfiedWith(doc.GetRootNode(), ConfigurationForwardingFeature.Settings));
            // the save transform (no session here) enforces the same policy on a line added later
            var added = doc.GetRootNode().AppendChild(doc.GetRootNode().OwnerDocument.CreateElement("lineitem"));
            ConfigurationForwards.CurrentSaveTransform(doc.GetRootNode(), added, false);
            Assert.Equal("hold", states(doc.GetRootNode()).Last());
        }

        [Fact]
        public void ExactlyXForwardsTheNewestOtherLinesBesideTheForwardedItem()
        {
            // policyX 3 counts the forwarded item itself, so two other lines are forwarded along
            // with it.
            using var settings = SiteSettingsFile.Use("<cpq><integrationConfigForwarding forwardPolicy='ExactlyX' policyX='3' /></cpq>");
            var doc = new ConfigurationDocument(@"<mpcconfiguration>
  <lineitem id=""1"" forwardstate=""forward"" modifiedon=""2024-01-03T00:00:00Z"" />
  <lineitem id=""2"" forwardstate=""hold"" modifiedon=""2024-01-01T00:00:00Z"" />
  <lineitem id=""3"" forwardstate=""hold"" modifiedon=""2024-01-02T00:00:00Z"" />
  <lineitem id=""4"" forwardstate=""hold"" modifiedon=""2023-12-01T00:00:00Z"" />
</mpcconfiguration>");

            var setter = ConfigurationForwardingFeature.GetForwardStateSetter(ConfigurationForwards.CurrentPolicy.GetPolicyEnforcementDelegate, "forward");
            doc.TransformConfiguration(setter, 2);

            // line 2 and the two newest other lines are forwarded, the oldest stays on hold
            Assert.Equal(new[] { "forward", "forward", "forward", "hold" }, states(doc.GetRootNode()));
        }

        [Fact]
        public void PolicyRulesAndRefusals()
        {
            using (SiteSettingsFile.Use("<cpq><integrationConfigForwarding forwardPolicy='Any' /></cpq>"))
            {
                var any = ConfigurationForwards.CurrentPolicy;
                var root = new ConfigurationDocument(Config).GetRootNode();
                // hold from no state, or forward from any, asks nothing
                Assert.Equal((false, null), any.GetForwardStateBehavior(root, "hold", null));
                Assert.Equal((false, null), any.GetForwardStateBehavior(root, "forward", "hold"));
                // An unknown state such as park is refused with NotImplementedException, both when
                // asking for its behavior and when building a setter.
                Assert.Throws<NotImplementedException>(() => any.GetForwardStateBehavior(root, "park", null));
                Assert.Throws<NotImplementedException>(() => ConfigurationForwardingFeature.GetForwardStateSetter(any.GetPolicyEnforcementDelegate, "park"));
                Assert.True(ConfigurationForwardingFeature.IsApplicableTo(root));
                // Under Any, a new line starts as forward.
                Assert.Equal("forward", ConfigurationForwardingFeature.GetInitialState());
            }

            using (SiteSettingsFile.Use("<cpq />"))
            {
                // With no integrationConfigForwarding element there is neither a policy nor a save
                // transform.
                Assert.Null(ConfigurationForwards.CurrentPolicy);
                Assert.Null(ConfigurationForwards.CurrentSaveTransform);
                // Setting a state then throws instead of doing nothing.
                Assert.Throws<InvalidOperationException>(() => ConfigurationForwardingFeature.SetForwardState(2, "forward"));
            }
        }
    }
}
