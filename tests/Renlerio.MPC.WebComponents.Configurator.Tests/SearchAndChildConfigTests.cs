using System.Net;
using Xunit;

namespace Renlerio.MPC.WebComponents.Configurator.Tests
{
    /// <summary>W7 search box and W8 child configuration host, without a configuration in the session.</summary>
    [Collection("site")]
    public class SearchAndChildConfigTests : IClassFixture<SiteFixture>
    {
        private readonly SiteFixture _site;

        public SearchAndChildConfigTests(SiteFixture site) { _site = site; }

        [Fact] // W7: an inspection search ("ab" sent \u-encoded) runs the picker over no configured objects
        public void InspectionSearchWithoutConfigurationAnswersNoRows()
        {
            var res = _site.Get("renlerio/configurator/handlers/SearchBox.ashx?action=filter&type=Inspection&scope=x&val=%5Cu0061%5Cu0062");
            Assert.Equal(HttpStatusCode.OK, res.StatusCode);
            Assert.Equal("application/json", res.Content.Headers.ContentType.MediaType);
            Assert.Equal("{\"HasMoreData\":false,\"PageNumber\":0,\"Rows\":[]}", res.Content.ReadAsStringAsync().Result);
        }

        [Fact] // W8: a child configuration request without its engine id goes to the bad-child-config page
        public void ChildConfigHostWithoutEngineIdShowsBadChildConfig()
        {
            var res = _site.Get("renlerio/configurator/ui/ChildConfigHost.aspx?optionId=o1");
            string body = res.Content.ReadAsStringAsync().Result;
            Assert.True(HttpStatusCode.OK == res.StatusCode, body + _site.Log);
            Assert.Contains("Invalid child configuration", body);
        }
    }
}
