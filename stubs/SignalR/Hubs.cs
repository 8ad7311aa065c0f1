// Stands for Microsoft.AspNet.SignalR.Core's hub surface (Microsoft.AspNet.SignalR and .Hubs namespaces):
// hubs, their callers' context, groups and client proxies that queue client calls on in-memory connections.
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Threading.Tasks;
using Microsoft.AspNet.SignalR.Hubs;
using Microsoft.AspNet.SignalR.Infrastructure;

namespace Microsoft.AspNet.SignalR.Hubs
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class HubNameAttribute : Attribute
    {
        public HubNameAttribute(string hubName) { HubName = hubName; }
        public string HubName { get; }
    }

    public class HubDescriptor
    {
        public string Name { get; set; }
        public Type HubType { get; set; }

        public static HubDescriptor For(Type hubType) => new HubDescriptor
        {
            HubType = hubType,
            Name = hubType.GetCustomAttribute<HubNameAttribute>()?.HubName ?? hubType.Name
        };
    }

    public interface IHubIncomingInvokerContext
    {
        IHub Hub { get; }
        string MethodName { get; }
        IList<object> Args { get; }
    }

    public interface IAuthorizeHubConnection
    {
        bool AuthorizeHubConnection(HubDescriptor hubDescriptor, IRequest request);
    }

    public interface IAuthorizeHubMethodInvocation
    {
        bool AuthorizeHubMethodInvocation(IHubIncomingInvokerContext hubIncomingInvokerContext, bool appliesToMethod);
    }

    public interface IHub : IDisposable
    {
        HubCallerContext Context { get; set; }
        IGroupManager Groups { get; set; }
        Task OnConnected();
        Task OnReconnected();
        Task OnDisconnected(bool stopCalled);
    }

    /// <summary>Sends a client-side method call to every connection it targets: the call is serialized
    /// as SignalR's hub message ({H, M, A}) and queued on each connection.</summary>
    public sealed class ClientProxy : DynamicObject
    {
        private readonly string _hubName;
        private readonly Func<IEnumerable<Connection>> _targets;

        public ClientProxy(string hubName, Func<IEnumerable<Connection>> targets)
        {
            _hubName = hubName;
            _targets = targets;
        }

        public Task Invoke(string method, params object[] args)
        {
            // Once the message is queued, the returned task is already complete. In SignalR the
            // call goes out through the message bus, and the task completes when it has been
            // published.
            var message = Json.JsonSerializerExtensions.Stringify(GlobalHost.DependencyResolver.Resolve<Newtonsoft.Json.JsonSerializer>(),
                new Dictionary<string, object> { { "H", _hubName }, { "M", method }, { "A", args } });
            foreach (var connection in _targets().ToList())
                connection.Enqueue(message);
            return Task.FromResult(0);
        }

        public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
        {
            result = Invoke(binder.Name, args);
            return true;
        }
    }

    public interface IHubConnectionContext<out T>
    {
        T All { get; }
        T Group(string groupName, params string[] excludeConnectionIds);
        T Client(string connectionId);
    }

    public class HubConnectionContext : IHubConnectionContext<object>
    {
        protected readonly string HubName;
        protected readonly ConnectionManager Manager;

        public HubConnectionContext(ConnectionManager manager, string hubName)
        {
            Manager = manager;
            HubName = hubName;
        }

        public dynamic All => new ClientProxy(HubName, () => Manager.ConnectionsOf(HubName));

        public dynamic Group(string groupName, params string[] excludeConnectionIds) =>
            new ClientProxy(HubName, () => Manager.ConnectionsOf(HubName).Where(c => c.Groups.Contains(groupName) && !excludeConnectionIds.Contains(c.ConnectionId)));

        public dynamic Client(string connectionId) =>
            new ClientProxy(HubName, () => Manager.ConnectionsOf(HubName).Where(c => c.ConnectionId == connectionId));
    }

    public sealed class HubCallerConnectionContext : HubConnectionContext
    {
        private readonly string _connectionId;

        public HubCallerConnectionContext(ConnectionManager manager, string hubName, string connectionId) : base(manager, hubName)
        {
            _connectionId = connectionId;
        }

        public dynamic Caller => Client(_connectionId);

        public dynamic Others => new ClientProxy(HubName, () => Manager.ConnectionsOf(HubName).Where(c => c.ConnectionId != _connectionId));
    }
}

namespace Microsoft.AspNet.SignalR
{
    public class Cookie
    {
        public Cookie(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }
        public string Value { get; }
    }

    public interface IRequest
    {
        Uri Url { get; }
        string LocalPath { get; }
        IDictionary<string, Cookie> Cookies { get; }
        IDictionary<string, object> Environment { get; }
        IPrincipal User { get; }
    }

    public class HubCallerContext
    {
        public HubCallerContext(IRequest request, string connectionId)
        {
            Request = request;
            ConnectionId = connectionId;
        }

        public string ConnectionId { get; }
        public IRequest Request { get; }
        public IDictionary<string, Cookie> RequestCookies => Request.Cookies;
        public IPrincipal User => Request.User;
    }

    public interface IGroupManager
    {
        Task Add(string connectionId, string groupName);
        Task Remove(string connectionId, string groupName);
    }

    public interface IHubContext
    {
        IHubConnectionContext<dynamic> Clients { get; }
        IGroupManager Groups { get; }
    }

    public abstract class Hub : IHub
    {
        public HubCallerConnectionContext Clients { get; set; }
        public HubCallerContext Context { get; set; }
        public IGroupManager Groups { get; set; }

        public virtual Task OnConnected() => Task.FromResult(0);
        public virtual Task OnReconnected() => Task.FromResult(0);
        public virtual Task OnDisconnected(bool stopCalled) => Task.FromResult(0);

        public void Dispose() => Dispose(true);
        protected virtual void Dispose(bool disposing) { }
    }

    public class HubConfiguration
    {
        public bool EnableDetailedErrors { get; set; }
        public bool EnableJavaScriptProxies { get; set; } = true;
        public IDependencyResolver Resolver { get; set; } = GlobalHost.DependencyResolver;
    }

    public interface IDependencyResolver
    {
        object GetService(Type serviceType);
        void Register(Type serviceType, Func<object> activator);
    }

    public class DefaultDependencyResolver : IDependencyResolver
    {
        private readonly Dictionary<Type, Func<object>> _activators = new Dictionary<Type, Func<object>>();

        public DefaultDependencyResolver()
        {
            // Only the JSON serializer is registered in this stub. SignalR's
            // DefaultDependencyResolver registers its whole set of default services, such as the
            // message bus, the connection manager and the hub pipeline.
            Register(typeof(Newtonsoft.Json.JsonSerializer), () => Newtonsoft.Json.JsonSerializer.CreateDefault());
        }

        public virtual object GetService(Type serviceType)
        {
            lock (_activators)
                return _activators.TryGetValue(serviceType, out var activator) ? activator() : null;
        }

        public virtual void Register(Type serviceType, Func<object> activator)
        {
            lock (_activators)
                _activators[serviceType] = activator;
        }
    }

    public static class DependencyResolverExtensions
    {
        public static T Resolve<T>(this IDependencyResolver resolver) => (T)resolver.GetService(typeof(T));
    }

    public static class GlobalHost
    {
        /// <summary>
        /// Here the connection manager is one lazy instance kept apart from DependencyResolver, so
        /// setting another resolver does not change it. SignalR resolves
        /// GlobalHost.ConnectionManager from the current DependencyResolver.
        /// </summary>
        private static readonly Lazy<ConnectionManager> _connectionManager = new Lazy<ConnectionManager>(() => new ConnectionManager());

        public static IDependencyResolver DependencyResolver { get; set; } = new DefaultDependencyResolver();

        public static ConnectionManager ConnectionManager => _connectionManager.Value;
    }
}
