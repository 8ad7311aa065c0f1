using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Renlerio.Salesforce.Core.Framework;
using Renlerio.Salesforce.Core.Sdk.Util;
using Xunit;

namespace Renlerio.Salesforce.Core.Tests
{
    public class FrameworkTests
    {
        private interface IClock { int Now { get; } }
        private class Clock : IClock { public int Now { get; set; } }
        private class Consumer
        {
            [Inject] private IClock clock { get; set; }
            public int Read() => clock.Now;
        }

        [Fact]
        public void ContainerConfiguresAndInjectsPrivateProperties()
        {
            var container = new InjectContainer();
            container.Register<IClock>(c => new Clock());
            container.RegisterConfiguration<IClock>(new KeyValuePair<string, object>("Now", 42));
            Assert.False(container.RegisterIf<IClock>(c => new Clock { Now = 1 }));
            container.Register<Consumer>(c => new Consumer());

            Assert.Equal(42, container.GetInstance<Consumer>().Read());
        }

        [Fact]
        public void RequestQueueLimitsConcurrentRequestsOfASession()
        {
            var queue = RequestQueue.Get("session-a", 2);
            Assert.Same(queue, RequestQueue.Get("session-a", 5));
            int running = 0, peak = 0;
            var tasks = Enumerable.Range(0, 6).Select(i => queue.Execute(() => Task.Factory.StartNew(() =>
            {
                var now = Interlocked.Increment(ref running);
                lock (this) peak = System.Math.Max(peak, now);
                Thread.Sleep(30);
                Interlocked.Decrement(ref running);
                return i;
            }))).ToArray();

            Assert.Equal(Enumerable.Range(0, 6), tasks.Select(t => t.Result));
            Assert.InRange(peak, 1, 2);

            RequestQueueHelper.ClearRequestQueue("session-a");
            Assert.NotSame(queue, RequestQueue.Get("session-a", 5));
        }
    }
}
