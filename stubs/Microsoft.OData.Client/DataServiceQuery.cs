// Stands for Microsoft.OData.Client (the OData v4 client library): a query of one entity set,
// run when enumerated, and a collection that tracks the objects added to it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace Microsoft.OData.Client
{
    public class DataServiceQuery<TElement> : IEnumerable<TElement>
    {
        private readonly DataServiceContext _context;
        private readonly string _entitySetName;
        private readonly List<KeyValuePair<string, string>> _options;

        internal DataServiceQuery(DataServiceContext context, string entitySetName, List<KeyValuePair<string, string>> options)
        {
            _context = context;
            _entitySetName = entitySetName;
            _options = options;
        }

        /// <summary>
        /// A new query with the option added; the query it was made from is unchanged.
        /// </summary>
        public DataServiceQuery<TElement> AddQueryOption(string name, object value)
        {
            var options = new List<KeyValuePair<string, string>>(_options) { new KeyValuePair<string, string>(name, Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture)) };
            return new DataServiceQuery<TElement>(_context, _entitySetName, options);
        }

        public Uri RequestUri
        {
            get
            {
                var query = string.Join("&", _options.Select(o => Uri.EscapeDataString(o.Key) + "=" + Uri.EscapeDataString(o.Value)));
                return new Uri(_context.BaseUri.AbsoluteUri.TrimEnd('/') + "/" + _entitySetName + (query.Length > 0 ? "?" + query : string.Empty));
            }
        }

        public IEnumerable<TElement> Execute() => _context.ExecuteQuery<TElement>(RequestUri, _entitySetName);

        public IEnumerator<TElement> GetEnumerator() => Execute().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public override string ToString() => RequestUri.ToString();
    }

    /// <summary>
    /// Objects added are added to the context's entity set (from the type's EntitySet attribute)
    /// unless already tracked; properties set afterwards mark them changed, so SaveChanges sends
    /// them (only them with PostOnlySetProperties).
    /// </summary>
    public class DataServiceCollection<T> : ObservableCollection<T>
    {
        private readonly DataServiceContext _context;
        private readonly string _entitySetName;
        private readonly bool _tracking = true;
        private readonly Func<EntityChangedParams, bool> _entityChanged;
        private readonly Func<EntityCollectionChangedParams, bool> _collectionChanged;

        public DataServiceCollection(DataServiceContext context)
            : this(context, typeof(T).GetCustomAttribute<EntitySetAttribute>()?.EntitySet)
        {
        }

        public DataServiceCollection(DataServiceContext context, string entitySetName)
        {
            _context = context ?? throw new ArgumentNullException(nameof(context));
            _entitySetName = entitySetName;
        }

        public DataServiceCollection(DataServiceContext context, IEnumerable<T> items) : this(context)
        {
            foreach (var item in items)
                Add(item);
        }

        /// <summary>
        /// Loads existing entities: those the context does not track yet are attached to the entity
        /// set rather than added. With TrackingMode.None nothing is tracked. A callback that returns
        /// true has handled the change itself, and the context is not told of it.
        /// </summary>
        public DataServiceCollection(DataServiceContext context, IEnumerable<T> items, TrackingMode trackingMode, string entitySetName,
            Func<EntityChangedParams, bool> entityChanged, Func<EntityCollectionChangedParams, bool> collectionChanged)
            : this(context, entitySetName ?? typeof(T).GetCustomAttribute<EntitySetAttribute>()?.EntitySet)
        {
            _tracking = trackingMode == TrackingMode.AutoChangeTracking;
            _entityChanged = entityChanged;
            _collectionChanged = collectionChanged;
            foreach (var item in items)
            {
                if (_tracking && _context.GetEntityDescriptor(item) == null)
                    _context.AttachTo(_entitySetName, item);
                Add(item);
            }
        }

        protected override void InsertItem(int index, T item)
        {
            if (!_tracking || _collectionChanged?.Invoke(new EntityCollectionChangedParams(_context, item, _entitySetName)) == true)
            {
                base.InsertItem(index, item);
                return;
            }
            if (_context.GetEntityDescriptor(item) == null)
            {
                if (_entitySetName == null)
                    throw new InvalidOperationException($"No entity set is known for {typeof(T).Name}.");
                _context.AddObject(_entitySetName, item);
            }
            if (item is INotifyPropertyChanged notify)
                notify.PropertyChanged += onPropertyChanged;
            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            if (this[index] is INotifyPropertyChanged notify)
                notify.PropertyChanged -= onPropertyChanged;
            base.RemoveItem(index);
        }

        private void onPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (_entityChanged?.Invoke(new EntityChangedParams(_context, sender, e.PropertyName)) != true)
                _context.OnTrackedPropertyChanged(sender, e.PropertyName);
        }
    }

    /// <summary>
    /// A property of an entity in a tracking collection changed.
    /// </summary>
    public sealed class EntityChangedParams
    {
        internal EntityChangedParams(DataServiceContext context, object entity, string propertyName)
        {
            Context = context;
            Entity = entity;
            PropertyName = propertyName;
        }

        public DataServiceContext Context { get; }
        public object Entity { get; }
        public string PropertyName { get; }
    }

    /// <summary>
    /// An entity is being added to a tracking collection.
    /// </summary>
    public sealed class EntityCollectionChangedParams
    {
        internal EntityCollectionChangedParams(DataServiceContext context, object targetEntity, string targetEntitySet)
        {
            Context = context;
            TargetEntity = targetEntity;
            TargetEntitySet = targetEntitySet;
        }

        public DataServiceContext Context { get; }
        public object TargetEntity { get; }
        public string TargetEntitySet { get; }
    }
}
