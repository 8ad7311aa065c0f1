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

        protected override void InsertItem(int index, T item)
        {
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
            _context.OnTrackedPropertyChanged(sender, e.PropertyName);
        }
    }
}
