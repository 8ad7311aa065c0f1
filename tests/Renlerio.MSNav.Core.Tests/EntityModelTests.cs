using System;
using System.Net;
using System.Reflection;
using Renlerio.MPC.Common.Integration.MSNav;
using Renlerio.MSNav.Core.Sdk;
using Renlerio.MSNav.Core.Sdk.EntityModel;
using Xunit;

namespace Renlerio.MSNav.Core.Tests
{
    public class EntityModelTests
    {
        [Fact] // V1: an enum value given to a number field is stored as its number
        public void An_enum_value_converts_to_a_number_property()
        {
            Assert.Equal(2, new MSNavProperty(typeof(int), "Status", DayOfWeek.Tuesday).Value);
        }

        [Fact] // V1: a page proxy asked for with another credential override uses that override, not the first caller's
        public void A_page_proxy_uses_its_own_credential_override()
        {
            var getProxy = typeof(MSNavProxiesManager).GetMethod("getProxy", BindingFlags.Static | BindingFlags.NonPublic);
            var context = new NavContext(NavIdentifier.FromURL(MSNavVersion.BCv14, "http://127.0.0.1:7047/DynamicsNAV/WS/CRONUS"));
            var ben = new NetworkCredential("BEN", "secret2");
            getProxy.Invoke(null, new object[] { context, new NetworkCredential("ANNA", "secret1"), MSNavEntityType.Customer });
            object proxy = getProxy.Invoke(null, new object[] { context, ben, MSNavEntityType.Customer });
            Assert.Same(ben, proxy.GetType().GetProperty("Credential", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(proxy));
        }
    }
}
