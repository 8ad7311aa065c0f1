// Stands for Microsoft.OData.Client (the OData v4 client library): the context that queries an
// OData service and sends the objects it tracks back, over HTTP with JSON.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace Microsoft.OData.Client
{
    public class DataServiceContext
    {
        private static readonly JsonSerializer _serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            Converters = { new StringEnumConverter() },
            DateParseHandling = DateParseHandling.DateTimeOffset,
            FloatParseHandling = FloatParseHandling.Decimal
        });

        public DataServiceContext(Uri serviceRoot) : this(serviceRoot, ODataProtocolVersion.V4)
        {
        }

        public DataServiceContext(Uri serviceRoot, ODataProtocolVersion maxProtocolVersion)
        {
            BaseUri = serviceRoot;
            MaxProtocolVersion = maxProtocolVersion;
        }

        public Uri BaseUri { get; set; }

        public ODataProtocolVersion MaxProtocolVersion { get; }

        public ICredentials Credentials { get; set; }

        public MergeOption MergeOption { get; set; } = MergeOption.AppendOnly;

        /// <summary>
        /// Seconds before a request gives up; 0 keeps the default.
        /// </summary>
        public int Timeout { get; set; }

        public event EventHandler<BuildingRequestEventArgs> BuildingRequest;

        protected internal EntityTracker EntityTracker { get; } = new EntityTracker();

        public ReadOnlyCollection<EntityDescriptor> Entities => EntityTracker.Entities;

        public ReadOnlyCollection<LinkDescriptor> Links => EntityTracker.Links;

        public DataServiceQuery<T> CreateQuery<T>(string entitySetName)
        {
            return new DataServiceQuery<T>(this, entitySetName, new List<KeyValuePair<string, string>>());
        }

        public EntityDescriptor GetEntityDescriptor(object entity) => EntityTracker.Find(entity);

        public void AddObject(string entitySetName, object entity)
        {
            if (entity == null)
                throw new ArgumentNullException(nameof(entity));
            if (EntityTracker.Find(entity) != null)
                throw new InvalidOperationException("The context is already tracking the entity.");
            EntityTracker.EntityList.Add(new EntityDescriptor(entity, entitySetName) { State = EntityStates.Added });
        }

        public void AttachTo(string entitySetName, object entity)
        {
            // Unlike the library's AttachTo, which throws ArgumentNullException, this stub does
            // not check the entity for null.
            if (EntityTracker.Find(entity) != null)
                throw new InvalidOperationException("The context is already tracking the entity.");
            EntityTracker.EntityList.Add(new EntityDescriptor(entity, entitySetName)
            {
                State = EntityStates.Unchanged,
                EditLink = EntityUri(entitySetName, entity)
            });
        }

        public void UpdateObject(object entity)
        {
            var descriptor = tracked(entity);
            if (descriptor.State == EntityStates.Unchanged)
                descriptor.State = EntityStates.Modified;
        }

        /// <summary>
        /// An added object is simply forgotten; a stored one is deleted on the next SaveChanges.
        /// </summary>
        public void DeleteObject(object entity)
        {
            var descriptor = tracked(entity);
            if (descriptor.State == EntityStates.Added)
                Detach(entity);
            else
                descriptor.State = EntityStates.Deleted;
        }

        public bool Detach(object entity)
        {
            var descriptor = EntityTracker.Find(entity);
            if (descriptor == null)
                return false;
            EntityTracker.EntityList.Remove(descriptor);
            EntityTracker.LinkList.RemoveAll(l => ReferenceEquals(l.Source, entity) || ReferenceEquals(l.Target, entity));
            descriptor.State = EntityStates.Detached;
            return true;
        }

        public void AddLink(object source, string sourceProperty, object target)
        {
            EntityTracker.LinkList.Add(new LinkDescriptor(source, sourceProperty, target) { State = EntityStates.Added });
        }

        public bool DetachLink(object source, string sourceProperty, object target)
        {
            return EntityTracker.LinkList.RemoveAll(l => ReferenceEquals(l.Source, source) && l.SourceProperty == sourceProperty && ReferenceEquals(l.Target, target)) > 0;
        }

        internal void OnTrackedPropertyChanged(object entity, string propertyName)
        {
            var descriptor = EntityTracker.Find(entity);
            if (descriptor == null)
                return;
            descriptor.ChangedProperties.Add(propertyName);
            if (descriptor.State == EntityStates.Unchanged)
                descriptor.State = EntityStates.Modified;
        }

        public DataServiceResponse SaveChanges() => SaveChanges(SaveChangesOptions.None);

        /// <summary>
        /// Sends the tracked changes in the order they were made: POST for added objects (the
        /// reply's values, such as keys the service numbers, are written back), PATCH (PUT with
        /// ReplaceOnUpdate) for modified ones, DELETE for deleted ones. A failure stops the save
        /// unless ContinueOnError is given, and throws DataServiceRequestException.
        /// </summary>
        public DataServiceResponse SaveChanges(SaveChangesOptions options)
        {
            var responses = new List<OperationResponse>();
            Exception firstError = null;
            // Only entity descriptors are sent here. Links recorded by AddLink are never sent,
            // unlike the library, which sends link changes as requests of their own.
            foreach (var descriptor in EntityTracker.EntityList.Where(d => d.State == EntityStates.Added || d.State == EntityStates.Modified || d.State == EntityStates.Deleted).ToList())
            {
                var response = new ChangeOperationResponse { Descriptor = descriptor };
                responses.Add(response);
                try
                {
                    switch (descriptor.State)
                    {
                        case EntityStates.Added:
                        {
                            var body = serialize(descriptor, options.HasFlag(SaveChangesOptions.PostOnlySetProperties));
                            var reply = send("POST", new Uri(BaseUri.AbsoluteUri.TrimEnd('/') + "/" + descriptor.EntitySetName), body, response);
                            if (!string.IsNullOrEmpty(reply))
                                populate(descriptor.Entity, JObject.Parse(reply));
                            descriptor.EditLink = EntityUri(descriptor.EntitySetName, descriptor.Entity);
                            descriptor.State = EntityStates.Unchanged;
                            break;
                        }
                        case EntityStates.Modified:
                        {
                            var replace = options.HasFlag(SaveChangesOptions.ReplaceOnUpdate);
                            var body = serialize(descriptor, !replace);
                            send(replace ? "PUT" : "PATCH", descriptor.EditLink ?? EntityUri(descriptor.EntitySetName, descriptor.Entity), body, response);
                            descriptor.State = EntityStates.Unchanged;
                            break;
                        }
                        case EntityStates.Deleted:
                            // The ETag kept on the descriptor is never sent as If-Match, here or
                            // with PATCH and PUT, unlike the library, which sends it for entities
                            // that have one.
                            send("DELETE", descriptor.EditLink ?? EntityUri(descriptor.EntitySetName, descriptor.Entity), null, response);
                            Detach(descriptor.Entity);
                            break;
                    }
                    descriptor.ChangedProperties.Clear();
                }
                catch (DataServiceClientException ex)
                {
                    response.Error = ex;
                    firstError = firstError ?? ex;
                    if (!options.HasFlag(SaveChangesOptions.ContinueOnError))
                        break;
                }
            }

            // The batch options only set the response's batch flag in this stub, and every change
            // above still went out as its own request, unlike the library, which sends them in one
            // $batch request.
            var result = new DataServiceResponse(responses, options.HasFlag(SaveChangesOptions.BatchWithSingleChangeset) || options.HasFlag(SaveChangesOptions.BatchWithIndependentOperations));
            if (firstError != null)
                throw new DataServiceRequestException("An error occurred while processing this request. " + firstError.Message, firstError, result);
            return result;
        }

        /// <summary>
        /// No entity set is passed, so nothing read through Execute is tracked, unlike the library,
        /// whose Execute tracks entities according to MergeOption.
        /// </summary>
        public IEnumerable<T> Execute<T>(Uri requestUri) => ExecuteQuery<T>(requestUri, null);

        /// <summary>
        /// Reads every page of the reply (following @odata.nextLink); entities that have a key are
        /// tracked, and an object already tracked for the same address is returned in place of a
        /// new one.
        /// </summary>
        internal IEnumerable<T> ExecuteQuery<T>(Uri requestUri, string entitySetName)
        {
            var results = new List<T>();
            for (var uri = requestUri; uri != null;)
            {
                string reply;
                try
                {
                    reply = send("GET", uri, null, new OperationResponse());
                }
                catch (DataServiceClientException ex) when (ex.StatusCode == 404)
                {
                    // In this stub a 404 ends the read and returns the entities gathered so far,
                    // unlike the library, which throws DataServiceQueryException unless
                    // IgnoreResourceNotFoundException is set.
                    break;
                }
                catch (DataServiceClientException ex)
                {
                    throw new DataServiceQueryException("An error occurred while processing this request.", ex);
                }

                var json = JObject.Parse(reply);
                var items = json["value"] is JArray array ? array.OfType<JObject>() : new[] { json };
                foreach (var item in items)
                    results.Add(materialize<T>(item, entitySetName));
                // Next links are followed to the last page, unlike the library, where enumerating
                // a query yields only the first page and later pages are fetched through its
                // continuation.
                var next = (string)json["@odata.nextLink"];
                uri = next == null ? null : new Uri(uri, next);
            }
            return results;
        }

        private T materialize<T>(JObject json, string entitySetName)
        {
            var entity = (T)Activator.CreateInstance(typeof(T));
            populate(entity, json);
            if (MergeOption == MergeOption.NoTracking || entitySetName == null || keyNames(typeof(T)).Length == 0)
                return entity;

            var editLink = EntityUri(entitySetName, entity);
            var existing = EntityTracker.EntityList.FirstOrDefault(d => d.EditLink == editLink);
            if (existing != null)
            {
                if (MergeOption == MergeOption.OverwriteChanges || (MergeOption == MergeOption.PreserveChanges && existing.State == EntityStates.Unchanged))
                    populate(existing.Entity, json);
                return (T)existing.Entity;
            }

            EntityTracker.EntityList.Add(new EntityDescriptor(entity, entitySetName) { State = EntityStates.Unchanged, EditLink = editLink, ETag = (string)json["@odata.etag"] });
            return entity;
        }

        private static void populate(object entity, JObject json)
        {
            foreach (var pi in writableProperties(entity.GetType()))
            {
                if (json.TryGetValue(pi.Name, out var token))
                    pi.SetValue(entity, token.Type == JTokenType.Null ? null : token.ToObject(pi.PropertyType, _serializer), null);
            }
        }

        /// <summary>
        /// The entity's values as JSON: those set since it was tracked when onlySet is given and
        /// some were, otherwise every value that is not null. Collections of other entities are
        /// not sent.
        /// </summary>
        private static string serialize(EntityDescriptor descriptor, bool onlySet)
        {
            var json = new JObject();
            foreach (var pi in writableProperties(descriptor.Entity.GetType()))
            {
                if (onlySet && descriptor.ChangedProperties.Count > 0 && !descriptor.ChangedProperties.Contains(pi.Name))
                    continue;
                var value = pi.GetValue(descriptor.Entity, null);
                // Null values are left out of the body unless they are among the changed
                // properties, unlike the library, which by default writes every property, nulls
                // included.
                if (value == null && !(onlySet && descriptor.ChangedProperties.Contains(pi.Name)))
                    continue;
                json[pi.Name] = value == null ? JValue.CreateNull() : JToken.FromObject(value, _serializer);
            }
            return json.ToString(Formatting.None);
        }

        private static IEnumerable<PropertyInfo> writableProperties(Type type)
        {
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0);
        }

        private static string[] keyNames(Type type) => type.GetCustomAttribute<KeyAttribute>(true)?.KeyNames ?? new string[0];

        /// <summary>
        /// Set(Key1='a',Key2=2): strings quoted with quotes doubled, enums as Type'Member'.
        /// </summary>
        public Uri EntityUri(string entitySetName, object entity)
        {
            var keys = keyNames(entity.GetType());
            var segments = keys.Select(k => k + "=" + formatKey(entity.GetType().GetProperty(k)?.GetValue(entity, null)));
            return new Uri(BaseUri.AbsoluteUri.TrimEnd('/') + "/" + entitySetName + "(" + string.Join(",", segments) + ")");
        }

        private static string formatKey(object value)
        {
            switch (value)
            {
                case null: return "null";
                case string s: return "'" + s.Replace("'", "''") + "'";
                case bool b: return b ? "true" : "false";
                case Enum e: return e.GetType().FullName.Replace("ODataClient.", string.Empty) + "'" + e + "'";
                case DateTimeOffset d: return d.ToString("o", CultureInfo.InvariantCulture);
                case IFormattable f: return f.ToString(null, CultureInfo.InvariantCulture);
                default: return value.ToString();
            }
        }

        private EntityDescriptor tracked(object entity)
        {
            return EntityTracker.Find(entity) ?? throw new InvalidOperationException("The context is not currently tracking the entity.");
        }

        /// <summary>
        /// Sends one request; the reply text, or DataServiceClientException with the status and
        /// the service's message for a failure.
        /// </summary>
        private string send(string method, Uri uri, string body, OperationResponse response)
        {
            var args = new BuildingRequestEventArgs(method, uri);
            args.Headers["Accept"] = "application/json";
            args.Headers["OData-Version"] = "4.0";
            BuildingRequest?.Invoke(this, args);

            var request = (HttpWebRequest)WebRequest.Create(args.RequestUri);
            request.Method = method;
            if (Credentials != null)
                request.Credentials = Credentials;
            if (Timeout > 0)
                request.Timeout = Timeout * 1000;
            foreach (var header in args.Headers)
            {
                if (header.Key.Equals("Accept", StringComparison.OrdinalIgnoreCase))
                    request.Accept = header.Value;
                else
                    request.Headers[header.Key] = header.Value;
            }

            try
            {
                if (body != null)
                {
                    var bytes = Encoding.UTF8.GetBytes(body);
                    request.ContentType = "application/json";
                    request.ContentLength = bytes.Length;
                    using (var stream = request.GetRequestStream())
                        stream.Write(bytes, 0, bytes.Length);
                }

                using (var reply = (HttpWebResponse)request.GetResponse())
                {
                    response.StatusCode = (int)reply.StatusCode;
                    foreach (string key in reply.Headers.AllKeys)
                        response.Headers[key] = reply.Headers[key];
                    using (var reader = new StreamReader(reply.GetResponseStream(), Encoding.UTF8))
                        return reader.ReadToEnd();
                }
            }
            catch (WebException ex) when (ex.Response is HttpWebResponse failed)
            {
                string text;
                using (var reader = new StreamReader(failed.GetResponseStream(), Encoding.UTF8))
                    text = reader.ReadToEnd();
                response.StatusCode = (int)failed.StatusCode;
                throw new DataServiceClientException(text, (int)failed.StatusCode);
            }
        }
    }
}
