/*
 * Ordered list of child visuals that keeps each child's parent pointing at the collection's owner
 * and raises the internal CollectionChanged event after each change. Adding or inserting sets the
 * parent before notifying, and removing or clearing sets it to null before notifying. SetOwner may
 * be called after children were added and reparents all of them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Renlerio.Imaging.Lib.Core
{
    [Serializable]
    public class VisualChildrenCollection : IList<Visual>
    {
        private readonly List<Visual> _children = new List<Visual>();
        private ImagingObject _owner;

        internal event CollectionChangeEventHandler CollectionChanged;

        /// <summary>
        /// Until this is called the owner is null, so children added earlier get a null parent
        /// until SetOwner reparents them.
        /// </summary>
        internal void SetOwner(ImagingObject owner)
        {
            _owner = owner;

            foreach (Visual child in _children)
            {
                child.SetParent(_owner);
            }
        }

        public IEnumerator<Visual> GetEnumerator()
        {
            return _children.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Add(Visual item)
        {
            _children.Add(item);

            item.SetParent(_owner);

            CollectionChanged?.Invoke(this, new CollectionChangeEventArgs(CollectionChangeAction.Add, item));
        }

        /// <summary>
        /// Clear reports one Refresh whose element is the list of removed children, not a single
        /// Visual.
        /// </summary>
        public void Clear()
        {
            var removedChildren = new List<Visual>();

            foreach (Visual child in _children)
            {
                child.SetParent(null);
                removedChildren.Add(child);
            }

            _children.Clear();

            CollectionChanged?.Invoke(this, new CollectionChangeEventArgs(CollectionChangeAction.Refresh, removedChildren));
        }

        public bool Contains(Visual item)
        {
            return _children.Contains(item);
        }

        public void CopyTo(Visual[] array, int arrayIndex)
        {
            // don't support this!
            throw new NotSupportedException();
        }

        /// <summary>
        /// An item that is not present gets no parent change and no event, and false is returned.
        /// </summary>
        public bool Remove(Visual item)
        {
            if (_children.Remove(item))
            {
                item.SetParent(null);

                CollectionChanged?.Invoke(this, new CollectionChangeEventArgs(CollectionChangeAction.Remove, item));
                
                return true;
            }

            return false;
        }

        public int Count
        {
            get { return _children.Count; }
        }

        /// <summary>
        /// The explicit interface member returns the same count as the public property.
        /// </summary>
        int ICollection<Visual>.Count
        {
            get { return _children.Count; }
        }

        public bool IsReadOnly => false;

        public int IndexOf(Visual item)
        {
            return _children.IndexOf(item);
        }

        public void Insert(int index, Visual item)
        {
            _children.Insert(index, item);
            
            item.SetParent(_owner);

            CollectionChanged?.Invoke(this, new CollectionChangeEventArgs(CollectionChangeAction.Add, item));
        }

        public void RemoveAt(int index)
        {
            // A bad index throws on this read, before any parent or list change is made.
            var removed = _children[index];

            removed.SetParent(null);

            _children.RemoveAt(index);

            CollectionChanged?.Invoke(this, new CollectionChangeEventArgs(CollectionChangeAction.Remove, removed));
        }

        public Visual this[int index]
        {
            get { return _children[index]; }
            // The setter unparents the old child, parents the new one and raises events, like RemoveAt and Insert.
            set
            {
                // The list is updated before the events, which arrive as Remove for the old child
                // and then Add for the new one.
                var replaced = _children[index];
                replaced.SetParent(null);
                _children[index] = value;
                value.SetParent(_owner);
                CollectionChanged?.Invoke(this, new CollectionChangeEventArgs(CollectionChangeAction.Remove, replaced));
                CollectionChanged?.Invoke(this, new CollectionChangeEventArgs(CollectionChangeAction.Add, value));
            }
        }
    }
}
