// Stands for Microsoft.AspNet.SignalR.Core's Infrastructure namespace: connections and the connection manager,
// kept in memory; a connection's queued messages are what its transport would send to the browser.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.AspNet.SignalR.Hubs;

namespace Microsoft.AspNet.SignalR.Infrastructure
{
    public class Connection
    {
        private readonly ConcurrentQueue<string> _messages = new ConcurrentQueue<string>();

        public Connection(string connectionId, string hubName)
        {
            ConnectionId = connectionId;
            HubName = hubName;
        }

        public string ConnectionId { get; }
        public string HubName { get; }
        public ISet<string> Groups { get; } = new HashSet<string>(StringComparer.Ordinal);

        public void Enqueue(string message) => _messages.Enqueue(message);

        /// <summary>Takes the messages queued for this connection since the last call.</summary>
        public IList<string> Receive()
        {
            var list = new List<string>();
            while (_messages.TryDequeue(out var message))
                list.Add(message);
            return list;
        }
    }

    public class ConnectionManager
    {
        private readonly ConcurrentDictionary<string, Connection> _connections = new ConcurrentDictionary<string, Connection>();

        public IEnumerable<Connection> ConnectionsOf(string hubName) =>
            _connections.Values.Where(c => string.Equals(c.HubName, hubName, StringComparison.OrdinalIgnoreCase));

        public IHubContext GetHubContext<T>() where T : IHub => GetHubContext(HubDescriptor.For(typeof(T)).Name);

        /// <summary>
        /// A context comes back for any name, even one that no hub has. SignalR throws when it
        /// cannot resolve the named hub.
        /// </summary>
        public IHubContext GetHubContext(string hubName) => new HubContext(this, hubName);

        /// <summary>Opens a connection to hub T for a request, as a transport would: the hub's
        /// IAuthorizeHubConnection attributes decide, then OnConnected runs. Null when refused.</summary>
        public Connection Connect<T>(IRequest request) where T : Hub, new()
        {
            var descriptor = HubDescriptor.For(typeof(T));
            foreach (var authorizer in typeof(T).GetCustomAttributes(true).OfType<IAuthorizeHubConnection>())
                if (!authorizer.AuthorizeHubConnection(descriptor, request))
                    return null;
            var connection = new Connection(Guid.NewGuid().ToString("D"), descriptor.Name);
            _connections[connection.ConnectionId] = connection;
            using (var hub = CreateHub<T>(request, connection))
                hub.OnConnected().Wait();
            return connection;
        }

        public void Disconnect<T>(IRequest request, Connection connection) where T : Hub, new()
        {
            using (var hub = CreateHub<T>(request, connection))
                hub.OnDisconnected(true).Wait();
            _connections.TryRemove(connection.ConnectionId, out _);
        }

        private T CreateHub<T>(IRequest request, Connection connection) where T : Hub, new() => new T
        {
            Context = new HubCallerContext(request, connection.ConnectionId),
            Clients = new HubCallerConnectionContext(this, connection.HubName, connection.ConnectionId),
            Groups = new GroupManager(this)
        };

        internal Connection Find(string connectionId) => _connections.TryGetValue(connectionId, out var c) ? c : null;

        private sealed class HubContext : IHubContext
        {
            public HubContext(ConnectionManager manager, string hubName)
            {
                Clients = new HubConnectionContext(manager, hubName);
                Groups = new GroupManager(manager);
            }

            public IHubConnectionContext<dynamic> Clients { get; }
            public IGroupManager Groups { get; }
        }

        private sealed class GroupManager : IGroupManager
        {
            private readonly ConnectionManager _manager;

            public GroupManager(ConnectionManager manager) { _manager = manager; }

            public Task Add(string connectionId, string groupName)
            {
                var connection = _manager.Find(connectionId);
                if (connection != null)
                    lock (connection.Groups) connection.Groups.Add(groupName);
                return Task.FromResult(0);
            }

            public Task Remove(string connectionId, string groupName)
            {
                var connection = _manager.Find(connectionId);
                if (connection != null)
                    lock (connection.Groups) connection.Groups.Remove(groupName);
                return Task.FromResult(0);
            }
        }
    }
}

namespace Microsoft.AspNet.SignalR.Json
{
    public static class JsonSerializerExtensions
    {
        public static string Stringify(this Newtonsoft.Json.JsonSerializer serializer, object value)
        {
            var writer = new System.IO.StringWriter(System.Globalization.CultureInfo.InvariantCulture);
            serializer.Serialize(writer, value);
            return writer.ToString();
        }
    }
}
