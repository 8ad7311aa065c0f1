using System;
using System.Collections.Generic;

namespace Renlerio.Common.DataAccess
{
	/// <summary>
	/// The primary base class the code directly controlled by this code should
	/// consider.  Implements IStatement.  Also contains the list of strings
	/// which is the internal storage mechanism for derived classes.
	/// </summary>
	public abstract class ListBase : IStatement, ICloneable
	{
		/// <summary>
		/// The storage container for directly derived types.
		/// </summary>
		protected List<string> ListItems = new List<string>();

		/// <summary>
		/// Stores the current position for adding (very important with FieldValueList).
		/// </summary>
		protected int CurrentPosition = 0;

        /// <summary>
        /// Assembles the list into a clause.
        /// </summary>
        /// <returns>A functional SQL string.</returns>
        public abstract string Build();

        /// <summary>
        /// Add the item to the list (or replace it), and increment the position.
        /// </summary>
        /// <param name="item">Item to be added.</param>
        protected void AddImpl(string item)
        {
            // The position is either at the end, which appends, or inside the list, which
            // overwrites a slot such as a default.
            if (CurrentPosition == ListItems.Count)
            {
                ListItems.Add(item);
                CurrentPosition++;
            }
            else
            {
                ListItems[CurrentPosition++] = item;
            }
        }

        #region Public overrides (IStatement interface methods and ICloneable implementation)

        /// <summary>
        /// Erases all the values from the container.
        /// </summary>
        public virtual void Clear()
        {
            ListItems.Clear();
            // The base Clear empties the list; FieldValueList replaces it to restore its defaults.
            CurrentPosition = 0;
        }

        /// <summary>
        /// Returns a clone of this object.
        /// </summary>
        object ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// Returns a clone of this object.
        /// </summary>
        public abstract ListBase Clone();

        #endregion Public overrides
    }
}
