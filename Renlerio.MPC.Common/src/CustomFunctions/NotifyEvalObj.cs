/*
 * Tracks the last notified value for each key and the set of keys changed since the last Reset.
 * Notify stores new keys and updates values that differ by Object.Equals, marking the key as
 * changed in both cases. EnumChangedProperties resolves changed keys back to selections and
 * properties through the engine's current category info. Reset clears only the changed set, so
 * stored values persist and a repeated unchanged value is not marked again.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Renlerio.Core.Utility;

namespace Renlerio.MPC.Common.CustomFunctions
{
    internal sealed class NotifyEvalObj : INotifyEval
    {
        readonly CompatEngine _engine;
        readonly Dictionary<string, NotifyEvalData> _values =
            new Dictionary<string, NotifyEvalData>(StringComparer.InvariantCultureIgnoreCase);
        readonly HashSet<string> _changedValues = new HashSet<string>();

        internal NotifyEvalObj(CompatEngine engine)
        {
            _engine = engine;
        }

        bool INotifyEval.Notify(string key, NotifyEvalData value)
        {
            NotifyEvalData oldValue;
            if (!_values.TryGetValue(key, out oldValue))
            {
                _values.Add(key, value);
                Add(key);
                return true;
            }

            // Object.Equals compares boxed values by type as well, so an int 1 and a double 1.0
            // count as a change.
            if (!Object.Equals(value.Value, oldValue.Value))
            {
                // Only Value is updated. SelClientId and PropId keep the values from the first
                // notification for this key.
                _values[key].Value = value.Value;
                Add(key);
                return true;
            }

            return false;
        }

        public void Reset()
        {
            _changedValues.Clear();
        }

        public void Add(string key)
        {
            _changedValues.Add(key);
        }

        public void RemoveValue(string key)
        {
            _values.Remove(key);
            _changedValues.Remove(key);
        }

        public void RemoveValuesByClientId(string clientId)
        {
            // The list is materialised first because RemoveValue changes _values during the loop.
            // It takes every key whose text starts with clientId.
            var keysToRemove = _values.Keys.Where(key => StringExt.StartsWith(key, clientId)).ToList();
            foreach (var key in keysToRemove)
            {
                RemoveValue(key);
            }
        }

        /// <summary>
        /// Counts changed keys since the last Reset, not all stored values.
        /// </summary>
        public int Count => _changedValues.Count;

        public IEnumerable<NotifyPropertyInfo> EnumChangedProperties()
        {
            if (_changedValues.Count == 0) yield break;

            var ucoi = _engine.CategoryOptionInfo;
            foreach (var key in _changedValues)
            {
                var data = _values[key];

                var sel = ucoi.GetSelectionByClientId(data.SelClientId);
                // Keys whose selection no longer resolves are skipped. Property may still be null
                // when the category lacks PropId.
                if (sel == null) continue;

                var prop = sel.Category.GetProperty(data.PropId);

                yield return new NotifyPropertyInfo { Selection = sel, Property = prop, Value = data.Value };
            }
        }
    }
}
