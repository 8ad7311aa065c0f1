/*
 * Collects property definitions per category id for a property grid, appending in call order.
 * Entries can be read for one category or across all categories.
 */
using System.Collections.Generic;
using System.Linq;
using Renlerio.Core.Utility.Collections;

namespace Renlerio.MPC.Common.UI
{
    public sealed class UIPropGridPropDefn
    {
        private readonly CaseInsensitiveDictionary<List<UIPropDefn>> _props = new CaseInsensitiveDictionary<List<UIPropDefn>>();

        internal UIPropGridPropDefn()
        {
        }

        public void AddProp(string catId, UIPropDefn prop)
        {
            // The first property for a category creates its list; later ones append, so duplicates
            // are kept.
            if (!_props.ContainsKey(catId))
            {
                _props[catId] = new List<UIPropDefn>();
            }
            _props[catId].Add(prop);
        }

        /// <summary>
        /// Asking for an unknown category stores and returns an empty list, so the call adds a key
        /// as a side effect and never returns null.
        /// </summary>
        public IEnumerable<UIPropDefn> EnumProps(string catId)
        {
            if (!_props.ContainsKey(catId))
            {
                _props[catId] = new List<UIPropDefn>();
            }
            return _props[catId];
        }

        public IEnumerable<UIPropDefn> EnumAllProps()
        {
            // Flattens every category's list into one sequence, keeping order within each list.
            return _props.Values.SelectMany(x => x);
        }
    }
}
