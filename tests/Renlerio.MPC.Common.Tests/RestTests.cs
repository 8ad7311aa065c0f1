/*
 * Runs WebApiClient, ExecutionPlan, FluentUri and SafeHttpClient against an HttpListener that the
 * test class starts on a free local port. Each test instance opens its own listener and a
 * background loop that answers fixed routes, and Dispose closes the listener, which ends that
 * loop. The flaky route and ThePolicyRetriesATransientFault share the _calls counter. The
 * collection attribute keeps these tests from running in parallel with others.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Polly;
using Renlerio.MPC.Common.Network.WebClients;
using Xunit;

namespace Renlerio.MPC.Common.Tests
{
    /// <summary>
    /// The plans log through 009's Log, whose first use loads ExpSettings; that load is not safe
    /// against a concurrent one, so these tests run apart from the others.
    /// </summary>
    [CollectionDefinition(nameof(RestTests), DisableParallelization = true)]
    public class RestTestsCollection { }

    /// <summary> REST plumbing (M16) against an HttpListener on 127.0.0.1. </summary>
    [Collection(nameof(RestTests))]
    public class RestTests : IDisposable
    {
        /// <summary>
        /// _calls counts requests to the flaky route; the serve loop increments it and the retry
        /// test reads it.
        /// </summary>
        private readonly HttpListener _listener = new HttpListener();
        private readonly Uri _root;
        private int _calls;

        public RestTests()
        {
            // Binding to port 0 makes the system pick a free port, which is read and then released
            // for the HttpListener to use.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // The trailing slash after api matters, because a relative Uri such as v1/echo is
            // appended under /api/ rather than replacing its last segment.
            _root = new Uri($"http://127.0.0.1:{port}/api/");
            _listener.Prefixes.Add(_root.ToString());
            _listener.Start();
            // serve runs in the background without being awaited, and it handles one request at a
            // time.
            Task.Run(serve);
        }

        /// <summary>
        /// GET /api/v1/echo?name=x answers {"greeting":"hello x","method":"GET"}; POST echoes the body;
        /// /api/v1/slow answers after 2 s; /api/v1/flaky fails with 503 on the first call; anything else is 404.
        /// </summary>
        private async Task serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext ctx;
                // Once Dispose closes the listener, GetContextAsync throws, and the loop exits
                // quietly.
                try { ctx = await _listener.GetContextAsync(); } catch (Exception) { return; }
                var path = ctx.Request.Url.AbsolutePath;
                string body;
                // The whole request body is read before any answer is written, because the POST
                // echo sends that body back.
                using (var reader = new StreamReader(ctx.Request.InputStream))
                    body = reader.ReadToEnd();
                int status = 200;
                string answer;
                if (path == "/api/v1/echo")
                    answer = ctx.Request.HttpMethod == "POST" ? body : $"{{\"greeting\":\"hello {ctx.Request.QueryString["name"]}\",\"method\":\"{ctx.Request.HttpMethod}\"}}";
                else if (path == "/api/v1/slow")
                {
                    // Two seconds is well past the 200 ms timeout set in
                    // SafeHttpClientTimesOutASlowRequest.
                    await Task.Delay(2000);
                    answer = "\"late\"";
                }
                else if (path == "/api/v1/flaky")
                {
                    // Only the first request to this route gets 503 and every later one gets 200;
                    // the counter is incremented atomically because the test reads it from another
                    // thread.
                    status = Interlocked.Increment(ref _calls) == 1 ? 503 : 200;
                    answer = "\"ok\"";
                }
                else
                {
                    status = 404;
                    answer = "no such resource";
                }
                var bytes = Encoding.UTF8.GetBytes(answer);
                ctx.Response.StatusCode = status;
                ctx.Response.ContentType = "application/json";
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                // Closing the response sends it to the client.
                ctx.Response.Close();
            }
        }

        public void Dispose() => _listener.Close();

        /// <summary>
        /// The public lowercase fields match the greeting and method keys of the echoed JSON.
        /// </summary>
        private class Echo
        {
            public string greeting;
            public string method;
        }

        /// <summary>
        /// The client's base address is _root, and policy is passed into the options as given, even
        /// when it is null.
        /// </summary>
        private WebApiClient client(IAsyncPolicy<HttpResponseMessage> policy = null) =>
            new WebApiClient(_root, new SafeHttpClientOptions(_root, TimeSpan.FromMinutes(1), policy));

        [Fact]
        public async Task ExecutionPlansBuildTheirUriSendAndDeserialize()
        {
            // The name parameter becomes the query string, so v1/echo?name=ann resolves under
            // _root.
            Assert.Equal(new Uri(_root, "v1/echo?name=ann"), new FluentUri("v1", "echo").AddParameter("name", "ann").Build(_root));

            using (var api = client())
            {
                var get = new ExecutionPlan<Echo>(HttpMethod.Get, new FluentUri("v1", "echo").AddParameter("name", "ann"));
                await api.ExecuteAsync(get);
                // After ExecuteAsync finishes, Completion holds the response body deserialized as
                // Echo.
                var echo = await get.Completion;
                Assert.Equal(("hello ann", "GET"), (echo.greeting, echo.method));

                // The Echo object is sent as the POST body, and the echo route returns it
                // unchanged.
                var post = new ExecutionPlan<Echo>(HttpMethod.Post, new FluentUri("v1", "echo"), new Echo { greeting = "hi", method = "x" });
                await api.ExecuteAsync(post);
                Assert.Equal("hi", (await post.Completion).greeting);
            }
        }

        [Fact]
        public async Task AQueryValueWithAnAmpersandReachesTheServerWhole()
        {
            using (var api = client())
            {
                // Unless the & is escaped, the server would read name as "Smith " and take the
                // rest as another parameter.
                var get = new ExecutionPlan<Echo>(HttpMethod.Get, new FluentUri("v1", "echo").AddParameter("name", "Smith & Sons"));
                await api.ExecuteAsync(get);
                Assert.Equal("hello Smith & Sons", (await get.Completion).greeting);
            }
        }

        [Fact]
        public async Task AnUnexpectedStatusFailsThePlan()
        {
            using (var api = client())
            {
                var plan = new ExecutionPlan(HttpMethod.Get, new FluentUri("v1", "missing"));
                // Completion throws InvalidOperationException while the plan has not been
                // executed.
                Assert.Throws<InvalidOperationException>(() => { var _ = plan.Completion; });
                // A 404 fails ExecuteAsync with an HttpStatusException, and Completion then faults
                // with the same type, carrying the status code.
                await Assert.ThrowsAsync<HttpStatusException>(() => api.ExecuteAsync(plan));
                var ex = await Assert.ThrowsAsync<HttpStatusException>(() => plan.Completion);
                Assert.Equal(HttpStatusCode.NotFound, ex.StatusCode);
            }
        }

        [Fact]
        public async Task ThePolicyRetriesATransientFault()
        {
            // The policy retries a 503 up to twice; the flaky route fails once, so one retry is
            // enough and _calls ends at 2.
            var retry = Policy.HandleResult<HttpResponseMessage>(r => r.StatusCode == HttpStatusCode.ServiceUnavailable).RetryAsync(2);
            using (var api = client(retry))
            {
                var plan = new ExecutionPlan<string>(HttpMethod.Get, new FluentUri("v1", "flaky"));
                await api.ExecuteAsync(plan);
                // A string plan returns the body text as received, including its quotes.
                Assert.Equal("\"ok\"", await plan.Completion);
                Assert.Equal(2, _calls);
            }
        }

        [Fact]
        public async Task SafeHttpClientTimesOutASlowRequest()
        {
            // The 200 ms timeout is shorter than the slow route's 2 s delay, so the read is
            // expected to time out.
            var options = new SafeHttpClientOptions(_root, TimeSpan.FromMinutes(1)) { Timeout = TimeSpan.FromMilliseconds(200) };
            using (var http = new SafeHttpClient(options, new HttpClientHandler()))
            {
                // Send is given a factory rather than a request object.
                var response = http.Send(() => new HttpRequestMessage(HttpMethod.Get, _root + "v1/slow"));
                await Assert.ThrowsAsync<TimeoutException>(() => response.ReadAsync(r => { }));
                // After the timeout, ActiveRequests is back to 0, so the timed-out request is no
                // longer counted.
                Assert.Equal(0, http.ActiveRequests);
            }
        }
    }
}
