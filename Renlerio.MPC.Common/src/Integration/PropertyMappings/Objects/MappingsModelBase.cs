/*
 * Base for mapping model objects that track dirty and deleted state and pass dirtiness from child
 * models up to their parent. Subclasses hand their child lists to SubscribeChangedEvents, which
 * hooks list add and remove events, puts an IsDirty watch on each child, records it as a reference
 * model and sets its Parent. OnPropertyChanged calls per-property watchers, then PropertyChanged
 * subscribers, then marks the object dirty, so a dirty child makes its parent dirty through
 * onReferenceIsDirtyChanged. ResetDirtyState clears the flag down the tree, and Dispose runs the
 * queued unsubscribe actions.
 */
using Renlerio.MPC.Common.Integration.PropertyMappings.Objects;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using Renlerio.Core.Utility;

namespace Renlerio.MPC.Common.Integration.PropertyMappings.Objects
{
    public abstract class MappingsModelBase : IMappingsObject, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Child models currently watched; filled by SubscribeChangedEvents and list additions,
        /// pruned on removal, and walked by ResetDirtyState.
        /// </summary>
        private readonly List<MappingsModelBase> _referenceModels = new List<MappingsModelBase>();
        /// <summary>
        /// Unsubscribe callbacks queued by SubscribeChangedEvents; Dispose runs each one once.
        /// </summary>
        private readonly List<Action> _disposeActions = new List<Action>();
        private readonly object _watcherLock = new object();
        /// <summary>
        /// Created lazily by the first AddWatch and keyed by property name; null until then, which
        /// OnPropertyChanged and RemoveWatch allow for.
        /// </summary>
        private Dictionary<string, List<PropertyChangedEventHandler>> _propertyWatchers;

        private MappingsModelBase _parent;
        
        private bool _isDirty;
        private bool _isDeleted;

        [XmlIgnore, Display(AutoGenerateField = false)]
        public abstract string DisplayName { get; }
        [XmlIgnore, Display(AutoGenerateField = false)]
        public virtual bool IsDeleted
        {
            get => _isDeleted;
            // Assigning the current value does nothing; otherwise the IsDeleted change, which also
            // marks the object dirty, is raised before DeleteChanged.
            set
            {
                if (value == _isDeleted) return;
                _isDeleted = value;
                OnPropertyChanged();
                OnDeleteChanged();
            }
        }

        [XmlIgnore, Display(AutoGenerateField = false)]
        public virtual bool IsDirty { get => _isDirty;
            // There is no equality check, so every assignment notifies IsDirty watchers such as a
            // parent, and each assignment of true propagates upward again.
            set
            {
                _isDirty = value;
                OnPropertyChanged();
            }
        }
        [XmlIgnore, Display(AutoGenerateField = false)]
        public virtual MappingsModelBase Parent
        {
            get => _parent;
            internal set => _parent = value;
        }

        /// <summary>
        /// Only an empty string becomes null: "" gives null, while " " is returned unchanged.
        /// </summary>
        protected string CoerceToNull(string value)
        {
            return !string.IsNullOrEmpty(value) ? value : null;
        }
        
        /// <summary>
        /// Writes the field directly, so neither this object nor its children raise notifications
        /// or dirty their parents; the optional event reports false, which
        /// onReferenceIsDirtyChanged ignores.
        /// </summary>
        public virtual void ResetDirtyState(bool raisePropertyChanged = false)
        {
            _isDirty = false;
            foreach (var childMapping in _referenceModels)
            {
                childMapping.ResetDirtyState(false);
            }

            if (raisePropertyChanged)
                OnPropertyChanged("IsDirty");
        }

        /// <summary>
        /// An empty or whitespace value on either side counts as a match; otherwise filterValue
        /// must equal mappingValue or be a whole pipe-separated run inside it, ignoring case.
        /// Example: "A|B|C" with "b" searches "|A|B|C|" for "|b|" and matches, while "X" does not.
        /// </summary>
        protected bool checkFilter(string mappingValue, string filterValue)
        {
            if (string.IsNullOrWhiteSpace(mappingValue) || string.IsNullOrWhiteSpace(filterValue))
                return true;

            return mappingValue.IsEqualTo(filterValue) || ("|" + mappingValue + "|").IndexOf("|" + filterValue + "|", StringComparison.InvariantCultureIgnoreCase) >= 0;
        }

        /// <summary>
        /// Items already in the lists are adopted here without marking this object dirty; items
        /// added later arrive through onReferenceListChanged.
        /// </summary>
        protected virtual void SubscribeChangedEvents(params IRemoveNotifyBindingList[] collections)
        {
            if (collections != null)
            {
                lock (_watcherLock)
                {
                    _disposeActions.Add(() => UnSubscribeChangedEvents(collections));

                    foreach (var collection in collections)
                    {
                        collection.ListChanged += onReferenceListChanged;
                        collection.BeforeRemove += onReferenceRemoveItem;

                        // if list not empty
                        foreach (var mappingModel in collection.OfType<MappingsModelBase>())
                        {
                            mappingModel.AddWatch(nameof(IsDirty), onReferenceIsDirtyChanged);
                            _referenceModels.Add(mappingModel);
                            mappingModel.Parent = this; // assigning parent
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the removed item at e.NewIndex, which relies on BeforeRemove being raised while
        /// the item is still in the list. Removal neither clears the item's Parent nor marks this
        /// object dirty.
        /// </summary>
        private void onReferenceRemoveItem(object sender, ListChangedEventArgs e)
        {
            if (e.ListChangedType != ListChangedType.ItemDeleted) return;

            var list = sender as System.Collections.IList;
            if (list != null)
            {
                var collectionObject = (MappingsModelBase)list[e.NewIndex];
                collectionObject.RemoveWatch(nameof(IsDirty), onReferenceIsDirtyChanged);
                _referenceModels.Remove(collectionObject);
            }
        }
        /// <summary>
        /// Only additions are handled; the new item sits at e.NewIndex, and adding it marks this
        /// object dirty.
        /// </summary>
        private void onReferenceListChanged(object sender, ListChangedEventArgs e)
        {
            if (e.ListChangedType != ListChangedType.ItemAdded) return;

            var list = sender as System.Collections.IList;
            if (list != null)
            {
                // The cast throws if a non-mapping item is added to a subscribed list.
                var collectionObject = (MappingsModelBase)list[e.NewIndex];
                collectionObject.AddWatch(nameof(IsDirty), onReferenceIsDirtyChanged);
                _referenceModels.Add(collectionObject);
                OnReferenceObjectAdded(collectionObject);

                IsDirty = true;
            }

        }
        
        /// <summary>
        /// Override point for subclasses; an override that skips the base call leaves Parent unset.
        /// </summary>
        protected virtual void OnReferenceObjectAdded(MappingsModelBase mappingModel)
        {
            mappingModel.Parent = this;
        }
        

        /// <summary>
        /// Detaches the handlers and drops the watches only for items present in the lists at the
        /// time of the call.
        /// </summary>
        protected virtual void UnSubscribeChangedEvents(params IRemoveNotifyBindingList[] collections)
        {
            if (collections != null)
            {
                lock (_watcherLock)
                {
                    foreach (var collection in collections)
                    {
                        collection.ListChanged -= onReferenceListChanged;
                        collection.BeforeRemove -= onReferenceRemoveItem;

                        foreach (var mappingChild in collection.OfType<MappingsModelBase>())
                        {
                            mappingChild.RemoveWatch(nameof(IsDirty), onReferenceIsDirtyChanged);
                            _referenceModels.Remove(mappingChild);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only a child becoming dirty propagates; a child turning clean never clears this object's
        /// flag.
        /// </summary>
        private void onReferenceIsDirtyChanged(object sender, PropertyChangedEventArgs e)
        {
            var model = sender as MappingsModelBase;
            if (model != null && model.IsDirty)
            {
                IsDirty = true;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler<OnDeletedChangedEventArgs> DeleteChanged;

        /// <summary>
        /// The watcher lock is held while watchers run; for IsDirty that handler calls the parent's
        /// IsDirty setter, which takes the parent's own lock.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            if (_propertyWatchers != null && propertyName != null && _propertyWatchers.ContainsKey(propertyName))
            {
                lock (_watcherLock)
                {
                    _propertyWatchers[propertyName].ForEach(handler =>
                    {
                        if (handler == null) return;
                        handler(this, new MappingPropertyChangedEventArgs(propertyName, this));
                    });
                }
            }

            PropertyChanged?.Invoke(this, new MappingPropertyChangedEventArgs(propertyName, this));
            // Every other property change marks the object dirty, IsDeleted included; skipping
            // IsDirty stops the setter from re-entering itself.
            if (propertyName != nameof(IsDirty))
                IsDirty = true;
        }

        protected virtual void OnDeleteChanged()
        {
            DeleteChanged?.Invoke(this, new OnDeletedChangedEventArgs(this));
        }

        /// <summary>
        /// Duplicate registrations are kept, so a handler added twice is called twice and needs two
        /// RemoveWatch calls.
        /// </summary>
        public void AddWatch(string propertyName, PropertyChangedEventHandler propChangedHandler)
        {
            if (propChangedHandler == null) throw new ArgumentNullException("propChangedHandler");
            lock (_watcherLock)
            {
                if (_propertyWatchers == null) _propertyWatchers = new Dictionary<string, List<PropertyChangedEventHandler>>();
                if (!_propertyWatchers.ContainsKey(propertyName)) _propertyWatchers.Add(propertyName, new List<PropertyChangedEventHandler>());
                _propertyWatchers[propertyName].Add(propChangedHandler);
            }
        }

        /// <summary>
        /// Returns false when nothing was registered under the name; otherwise removes one matching
        /// handler and reports whether it was found.
        /// </summary>
        public bool RemoveWatch(string propertyName, PropertyChangedEventHandler propChangedHandler)
        {
            if (propChangedHandler == null) throw new ArgumentNullException("propChangedHandler");
            lock (_watcherLock)
            {
                if (_propertyWatchers == null) return false;
                if (!_propertyWatchers.ContainsKey(propertyName)) return false;
                return _propertyWatchers[propertyName].Remove(propChangedHandler);
            }
        }

        #region IDisposable Support
        private bool disposedValue = false; // To detect redundant calls

        /// <summary>
        /// Work happens only on the disposing path, and disposedValue makes later calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    lock (_watcherLock)
                    {
                        if (_disposeActions != null && _disposeActions.Count > 0)
                        {
                            // iterate over a copy of the collection
                            foreach (var disposeAction in _disposeActions.ToArray())
                            {
                                disposeAction();
                                _disposeActions.Remove(disposeAction);
                            }
                        }
                    }
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
        #endregion
    }
}
