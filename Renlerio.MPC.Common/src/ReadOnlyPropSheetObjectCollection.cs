using System;
using System.Collections.Generic;
using System.Linq;


namespace Renlerio.MPC.Common {
    /// <summary>
    /// Read-only list form: Add is overridden to do nothing, so an instance stays empty.
    /// </summary>
    internal sealed class ReadOnlyPropSheetObjectCollection<T> : UserPropSheetObjectCollection<T> where T : class, IPropSheetObject {
        #region AddItem
        /// <summary>
        /// Do nothing - just part of the guard code inherited from base to prevent
        /// other changes to the collection
        /// </summary>
        public override void Add( T item ) {
            return;
        }
        #endregion
    }

    internal class UserPropSheetObjectCollectionById<T> : UserPropSheetObjectCollection<T> where T : class, IPropSheetObject {

        #region PUBLIC NULLS

        /// <summary>
        /// Null is always null; it names the absent collection explicitly, as distinct from Empty.
        /// </summary>
        public static UserPropSheetObjectCollectionById<T> Null { get; } = null;
        /// <summary>
        /// All callers share one read-only instance, which Add cannot fill.
        /// </summary>
        public static UserPropSheetObjectCollectionById<T> Empty => UserPropSheetObjectCollectionById<T>._empty;

        #endregion

        #region GetById
        public                  T                           GetById( string id ) {
            // Returns null for an unknown id; a null id throws from the dictionary.
            return this._listById.TryGetValue( id, out var item )
                ? item
                : default;
        }
        #endregion

        #region AddItem

        /// <summary>
        /// The list add runs first, so a duplicate id leaves the item in the list even though the
        /// dictionary throws.
        /// </summary>
        public override void Add( T item ) {
            // Add it to the List<T>
            base.Add( item );

            // Add it to the Dictionary<string,T>
            this._listById.Add( item.Id, item );
        }

        #endregion

        #region PRIVATE FIELDS

        /// <summary>
        /// A Dictionary that cross-indexes this collection to manage a search by
        /// the unique id of each item.
        /// </summary>
        private readonly Dictionary<string, T> _listById = new Dictionary<string, T>( StringComparer.CurrentCultureIgnoreCase );
        private static readonly ReadOnlyPropSheetObjectCollectionById<T> _empty = new ReadOnlyPropSheetObjectCollectionById<T>();

        #endregion

    }

    internal sealed class ReadOnlyPropSheetObjectCollectionById<T> : UserPropSheetObjectCollectionById<T> where T : class, IPropSheetObject {
        #region AddItem
        /// <summary>
        /// Do nothing - just part of the guard code inherited from base to prevent
        /// other changes to the collection
        /// </summary>
        public override void Add( T item ) {
            return;
        }
        #endregion
    }


}
