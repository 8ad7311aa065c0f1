using System.Collections.Generic;

namespace Renlerio.MPC.Common
{
    /// <summary>
    /// One of the lists that a property-sheet file stores before its cells (the used functions, the
    /// named ranges), in file order.
    /// </summary>
    internal sealed class PSFileNamedSet<T>
    {
        public PSFileNamedSet(T[] items)
        {
            Items = items;
        }

        public IReadOnlyList<T> Items { get; }

        public int Count => Items.Count;
    }
}
