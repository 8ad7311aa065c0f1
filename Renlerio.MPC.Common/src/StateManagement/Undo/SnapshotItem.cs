/*
 * Holds one flattened snapshot entry: its kind, id, optional value and a lazily created set of
 * named string attributes.
 */
using System.Collections.Generic;

namespace Renlerio.MPC.Common.StateManagement.Undo
{
    /// <summary>
    /// Represents an item from a configuration snapshot.
    /// </summary>
    public sealed class SnapshotItem
    {
        /// <summary>
        /// Stays null until the first attribute is set, so items without attributes carry no
        /// dictionary.
        /// </summary>
        private Dictionary<string, string>? _attributes;

        public SnapshotItem(SnapshotItemType type, string id, string? value = null)
        {
            Type = type;
            Id = id;
            Value = value;
        }

        public SnapshotItemType Type { get; }

        public string Id { get; }

        public string? Value { get; }

        public bool HasAttribute(string name)
        {
            return _attributes != null && _attributes.ContainsKey(name);
        }

        public bool TryGetAttribute(string name, out string? result)
        {
            if (_attributes == null)
            {
                result = null;
                return false;
            }
            else
            {
                return _attributes.TryGetValue(name, out result);
            }
        }

        /// <summary>
        /// Attribute accessor (get or set).
        /// </summary>
        /// <param name="name">Attribute name.</param>
        /// <returns>Attribute value.</returns>
        public string? this[string name]
        {
            // Returns null when no attribute was ever set, but once the dictionary exists an
            // unknown name throws KeyNotFoundException; TryGetAttribute avoids both cases.
            get => _attributes?[name];
            set
            {
                // Setting the same name again overwrites its earlier value.
                if (_attributes == null) _attributes = new Dictionary<string, string>();
                _attributes[name] = value;
            }
        }
    }
}
