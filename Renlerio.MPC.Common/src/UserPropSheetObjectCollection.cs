/*
 * Keeps property-sheet objects in insertion order and indexes them by Row, with Add updating both
 * stores.
 */
using System.Collections;
using System.Collections.Generic;

namespace Renlerio.MPC.Common
{
    public class UserPropSheetObjectCollection<T> where T : class, IPropSheetObject
    {
        public static UserPropSheetObjectCollection<T> Null => null;

        public static UserPropSheetObjectCollection<T> Empty { get; } = new ReadOnlyPropSheetObjectCollection<T>();

        private readonly List<T> _list = new List<T>();

        private readonly Dictionary<int,T> _listByRow = new Dictionary<int, T>(); 
        
        public IEnumerator<T> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        /// <summary>
        /// Returns null rather than throwing when no item has row r.
        /// </summary>
        public T GetByRow(int r)
        {
            return _listByRow.TryGetValue(r, out var item) ? item : null;
        }

        public virtual void Add(T item)
        {
            _list.Add(item);
            // A duplicate Row makes Dictionary.Add throw after the item is already appended to
            // _list, so Count still includes it.
            _listByRow.Add(item.Row, item);      
        }

        public int Count => _list.Count;
    }
}
