using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.ServiceModel;
using Renlerio.Services.WebConfigurator.Contracts;
using Xunit;

namespace Renlerio.MPC.WebComponents.Configurator.Tests
{
    /// <summary>W1–W4 against the started site (no SQL Server here: startup logs that and the site answers).</summary>
    [Collection("site")]
    public class SiteTests : IClassFixture<SiteFixture>
    {
        private const string Ui = "renlerio/configurator/ui/";
        private const string Handlers = "renlerio/configurator/handlers/";
        private readonly SiteFixture _site;

        public SiteTests(SiteFixture site) { _site = site; }

        [Fact] // W1: the modules start the application (all of AppStartup.Initialize, time zones included) and a page is served
        public void StartsAndServesTheAboutPage()
        {
            var res = _site.Get(Ui + "About.aspx");
            string body = res.Content.ReadAsStringAsync().Result;
            Assert.True(HttpStatusCode.OK == res.StatusCode, body + _site.Log);
            Assert.Contains("9.4.0", body);
            Assert.Contains("Copyright (c) 2003-2022, Renlerio, LLC", body);
            string log = _site.SiteLog;
            Assert.DoesNotContain("application startup failed", log);
            Assert.Contains("initializing series cache", log);
        }

        [Fact] // W3: a page's texts come from the string table (the message page's header and its no-messages text)
        public void MessagePageShowsItsStrings()
        {
            var res = _site.Get(Ui + "ConfigurationMsg.aspx");
            string body = res.Content.ReadAsStringAsync().Result;
            Assert.True(HttpStatusCode.OK == res.StatusCode, body + _site.Log);
            Assert.Contains("<span>Important Information</span>", body);
            Assert.Contains("There are no messages.", body);
            Assert.DoesNotContain("#MISSING", body);
        }

        [Fact] // W2: the bad-request page answers 400 with its notice
        public void BadRequestPageAnswers400()
        {
            var res = _site.Get(Ui + "BadRequest.aspx");
            Assert.Equal(HttpStatusCode.BadRequest, res.StatusCode);
            Assert.Contains("Bad Request", res.Content.ReadAsStringAsync().Result);
        }

        [Fact] // W2: the maintenance page is served outside maintenance (its strings wait for the session)
        public void MaintenancePageIsServed()
        {
            var res = _site.Get(Ui + "Maintenance.aspx");
            string body = res.Content.ReadAsStringAsync().Result;
            Assert.True(HttpStatusCode.OK == res.StatusCode, body + _site.Log);
            Assert.Contains("Maintenance", body);
        }

        [Fact] // W3: JQuery.ashx serves the jQuery build for the browser
        public void JQueryHandlerServesTheBrowsersBuild()
        {
            var modern = _site.Get(Handlers + "JQuery.ashx", "Mozilla/5.0 (X11; Linux x86_64; rv:120.0) Gecko/20100101 Firefox/120.0");
            Assert.Equal(HttpStatusCode.OK, modern.StatusCode);
            Assert.StartsWith("/*! jQuery v2.1.3", modern.Content.ReadAsStringAsync().Result);
            var ie8 = _site.Get(Handlers + "JQuery.ashx", "Mozilla/4.0 (compatible; MSIE 8.0; Windows NT 6.1; Trident/4.0)");
            Assert.StartsWith("/*! jQuery v1.11.1", ie8.Content.ReadAsStringAsync().Result);
        }

        [Fact] // W3: Strings.ashx answers the string table as JavaScript
        public void StringsHandlerServesTheStringTable()
        {
            var res = _site.Get(Handlers + "Strings.ashx?1&langId=en-US");
            Assert.Equal(HttpStatusCode.OK, res.StatusCode);
            Assert.Equal("application/javascript", res.Content.Headers.ContentType.MediaType);
            Assert.Contains("TOOLTIP_NONE", res.Content.ReadAsStringAsync().Result);
        }

        [Fact] // W3: Messages.ashx without a configuration session logs that and answers an empty message set
        public void MessagesHandlerAnswersNoMessagesWithoutAnEngine()
        {
            var res = _site.Get(Handlers + "Messages.ashx");
            Assert.Equal(HttpStatusCode.OK, res.StatusCode);
            Assert.Equal("application/json", res.Content.Headers.ContentType.MediaType);
            string body = res.Content.ReadAsStringAsync().Result;
            Assert.Contains("\"totalMessageCount\":0", body);
            Assert.Contains("\"groups\":[]", body);
        }

        [Fact] // W4: keep-alive is not configured (no keepAliveUrl), which the handler says
        public void KeepAliveAnswersNotConfigured()
        {
            var res = _site.Get(Handlers + "KeepAlive.ashx");
            Assert.Equal(HttpStatusCode.OK, res.StatusCode);
            Assert.Equal("Not currently configured on the server.", res.Content.ReadAsStringAsync().Result);
        }

        [Fact] // W4: "?stop" stops the keep-alive timer, which was never started
        public void KeepAliveStopAnswersNotRunning()
        {
            var res = _site.Get(Handlers + "KeepAlive.ashx?stop");
            Assert.Equal(HttpStatusCode.OK, res.StatusCode);
            Assert.Equal("Success:  not running.", res.Content.ReadAsStringAsync().Result);
        }

        [Fact] // W3: Imaging.ashx reads a composition posted as text/xml and renders it; here the render stops where it
               // looks up the publish set (the user's configuration, from the database), which the log names
        public void ImagingReadsAPostedComposition()
        {
            var content = new StringContent("<Composition><Canvas Width=\"40\" Height=\"30\" Background=\"#FF336699\" /></Composition>");
            content.Headers.ContentType = new MediaTypeHeaderValue("text/xml");
            var res = _site.Client.PostAsync(Handlers + "Imaging.ashx", content).Result;
            Assert.Equal(HttpStatusCode.OK, res.StatusCode);
            string log = _site.SiteLog;
            Assert.Contains("ImagingRenderer.getCompatEngine", log);
            Assert.DoesNotContain("ImagingQuery.FromHttpRequest", log);
        }

        [Fact] // W9: a WCF client on the service's own contract authenticates (the site accepts unauthenticated connections) and keeps alive
        public void WebConfigServiceAuthenticatesOverSoap()
        {
            var factory = new ChannelFactory<IWebConfig>(new BasicHttpBinding(),
                new EndpointAddress(new Uri(_site.Client.BaseAddress, "renlerio/services/webconfig.svc")));
            try
            {
                IWebConfig service = factory.CreateChannel();
                service.AuthenticateClient(new UnauthenticatedConnectInfo(), null);
                service.KeepAlive();
                Assert.Equal(CommunicationState.Opened, ((IClientChannel)service).State);
            }
            finally
            {
                factory.Abort();
            }
        }

        [Fact] // W7: Recalculate.ashx answers a line id that is no number with an Exception-status JSON object
        public void RecalculateRejectsANonNumericLineId()
        {
            var res = _site.Get(Handlers + "Recalculate.ashx?lineItemId=abc");
            Assert.Equal(HttpStatusCode.OK, res.StatusCode);
            Assert.Equal("text/html", res.Content.Headers.ContentType.MediaType); // for the iframe transport
            Assert.Equal("{\"ExceptionMsg\":\"The line item id 'abc' is not valid.\",\"LineId\":0,\"MissingOptions\":null,\"Status\":\"Exception\"}",
                res.Content.ReadAsStringAsync().Result);
        }

        [Fact] // W7: an overview without its type and id goes to the bad-overview page (a rooted path Server.Transfer takes)
        public void OverviewWithoutParametersShowsBadOverview()
        {
            var res = _site.Get(Ui + "Overview.aspx");
            string body = res.Content.ReadAsStringAsync().Result;
            Assert.True(HttpStatusCode.OK == res.StatusCode, body + _site.Log);
            Assert.Contains("Invalid Overview", body);
        }
    }

    /// <summary>W5: with OAuth sign-in configured, a configurator request without a session token goes to the STS.</summary>
    [Collection("site")]
    public class SignInTests : IClassFixture<OAuthSiteFixture>
    {
        private readonly OAuthSiteFixture _site;

        public SignInTests(OAuthSiteFixture site) { _site = site; }

        [Fact]
        public void RequestWithoutTokenIsRedirectedToSignIn()
        {
            var res = _site.Get("renlerio/configurator/ui/About.aspx?series=1");
            Assert.Equal(HttpStatusCode.Redirect, res.StatusCode);
            Assert.StartsWith(OAuthSiteFixture.StsUrl, res.Headers.Location.ToString());
        }
    }

    /// <summary>W9: with the WebConfig service disabled (enabled="false"), a SOAP call, which has no session, is refused with the string table's text.</summary>
    [Collection("site")]
    public class DisabledServiceTests : IClassFixture<DisabledServiceSiteFixture>
    {
        private readonly DisabledServiceSiteFixture _site;

        public DisabledServiceTests(DisabledServiceSiteFixture site) { _site = site; }

        [Fact]
        public void DisabledServiceAnswersItsRefusal()
        {
            var factory = new ChannelFactory<IWebConfig>(new BasicHttpBinding(),
                new EndpointAddress(new Uri(_site.Client.BaseAddress, "renlerio/services/webconfig.svc")));
            try
            {
                var fault = Assert.ThrowsAny<FaultException>(() => factory.CreateChannel().AuthenticateClient(new UnauthenticatedConnectInfo(), null));
                Assert.Equal("The web configurator service is disabled.", fault.Message);
            }
            finally
            {
                factory.Abort();
            }
        }
    }
}
