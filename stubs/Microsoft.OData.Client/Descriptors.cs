// Stands for Microsoft.OData.Client (the OData v4 client library): what the context tracks and
// what SaveChanges and failed requests report.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Microsoft.OData.Client
{
    public abstract class Descriptor
    {
        public EntityStates State { get; internal set; }
    }

    public sealed class EntityDescriptor : Descriptor
    {
        internal EntityDescriptor(object entity, string entitySetName)
        {
            Entity = entity;
            EntitySetName = entitySetName;
        }

        public object Entity { get; }

        public string EntitySetName { get; internal set; }

        /// <summary>
        /// The address of the entity on the service: its set with its key.
        /// </summary>
        public Uri EditLink { get; internal set; }

        /// <summary>
        /// Identity is always the edit link in this stub. The OData client keeps the entity's
        /// identity from the payload apart from its edit link, so there the two can differ.
        /// </summary>
        public Uri Identity => EditLink;

        public string ETag { get; internal set; }

        /// <summary>
        /// The properties set since the entity was tracked; sent alone with PostOnlySetProperties.
        /// </summary>
        internal HashSet<string> ChangedProperties { get; } = new HashSet<string>();
    }

    public sealed class LinkDescriptor : Descriptor
    {
        internal LinkDescriptor(object source, string sourceProperty, object target)
        {
            Source = source;
            SourceProperty = sourceProperty;
            Target = target;
        }

        public object Source { get; }
        public string SourceProperty { get; }
        public object Target { get; }
    }

    /// <summary>
    /// The objects and links a context tracks.
    /// </summary>
    public class EntityTracker
    {
        internal readonly List<EntityDescriptor> EntityList = new List<EntityDescriptor>();
        internal readonly List<LinkDescriptor> LinkList = new List<LinkDescriptor>();

        public ReadOnlyCollection<EntityDescriptor> Entities => EntityList.AsReadOnly();

        public ReadOnlyCollection<LinkDescriptor> Links => LinkList.AsReadOnly();

        internal EntityDescriptor Find(object entity) => EntityList.FirstOrDefault(d => ReferenceEquals(d.Entity, entity));
    }

    public class OperationResponse
    {
        public int StatusCode { get; internal set; }
        public IDictionary<string, string> Headers { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public Exception Error { get; internal set; }
    }

    public sealed class ChangeOperationResponse : OperationResponse
    {
        public Descriptor Descriptor { get; internal set; }
    }

    public sealed class DataServiceResponse : IEnumerable<OperationResponse>
    {
        private readonly List<OperationResponse> _responses;

        internal DataServiceResponse(List<OperationResponse> responses, bool isBatch)
        {
            _responses = responses;
            IsBatchResponse = isBatch;
        }

        public bool IsBatchResponse { get; }

        public IEnumerator<OperationResponse> GetEnumerator() => _responses.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class DataServiceClientException : InvalidOperationException
    {
        public DataServiceClientException(string message, int statusCode) : base(message)
        {
            StatusCode = statusCode;
        }

        public int StatusCode { get; }
    }

    public class DataServiceRequestException : InvalidOperationException
    {
        public DataServiceRequestException(string message, Exception inner, DataServiceResponse response) : base(message, inner)
        {
            Response = response;
        }

        public DataServiceResponse Response { get; }
    }

    /// <summary>
    /// This stub carries no Response, unlike the OData client's DataServiceQueryException, which
    /// exposes the response of the failed query.
    /// </summary>
    public class DataServiceQueryException : InvalidOperationException
    {
        public DataServiceQueryException(string message, Exception inner) : base(message, inner)
        {
        }
    }

    public class BuildingRequestEventArgs : EventArgs
    {
        internal BuildingRequestEventArgs(string method, Uri requestUri)
        {
            Method = method;
            RequestUri = requestUri;
        }

        public string Method { get; }
        public Uri RequestUri { get; set; }
        public IDictionary<string, string> Headers { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    }
}
