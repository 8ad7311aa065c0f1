/*
 * A binding list that raises BeforeRemove while the item is still in the list, so handlers can
 * read it at the given index. BindingList's own ItemDeleted notification arrives only after the
 * removal.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;

namespace Renlerio.MPC.Common.Integration.PropertyMappings.Objects
{
    public class RemoveNotifyBindingList<T> : BindingList<T>,IRemoveNotifyBindingList
    {
        #region Events

        public event EventHandler<ListChangedEventArgs> BeforeRemove;

        #endregion

        protected override void RemoveItem(int index)
        {
            if (BeforeRemove != null)
                BeforeRemove(this, new ListChangedEventArgs(ListChangedType.ItemDeleted, index));
            base.RemoveItem(index);
        }

        #region Constructors

        public RemoveNotifyBindingList()
        {
        }

        public RemoveNotifyBindingList(IList<T> list) : base(list)
        {
        }

        #endregion
    }
}
