/*
 * Base for string lists that subclasses fill through a write cursor. AddImpl writes at the cursor,
 * appending when the cursor is at the end and overwriting otherwise, and advances it either way.
 * Subclasses convert input before calling AddImpl and supply Build and Clone.
 */
using System.Collections.Generic;

namespace Renlerio.Core.Mpc.DataAccess
{
    public abstract class ListBase : IStatement, System.ICloneable
    {
        protected List<string> ListItems = new List<string>();
        protected int CurrentPosition = 0;

        public abstract string Build();

        protected void AddImpl(string item)
        {
            // With items {a, b} and the cursor at 0, the next add replaces a. With the cursor at
            // 2, it appends a third item.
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

        public virtual void Clear()
        {
            ListItems.Clear();
            CurrentPosition = 0;
        }

        #region ICloneable Members
        public abstract ListBase Clone();

        object System.ICloneable.Clone()
        {
            return Clone();
        }
        #endregion
    }
}
