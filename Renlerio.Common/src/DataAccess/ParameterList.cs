/*
 * Collects named SQL parameter values in a list, where each ParameterItem carries a name, a value
 * and an optional SqlDbType and size. Items come from the Add overloads or from Create, which
 * builds a list from name/value pairs and lets a pair carry a ready-made ParameterItem instead.
 */
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using Renlerio.Core.Utility;

namespace Renlerio.Common.DataAccess
{
    /// <summary>
    /// Represents a List of ParameterItem
    /// </summary>
    public sealed class ParameterList: List<ParameterItem>
    {
        public void Add(string name, object value) => Add(new ParameterItem(name, value, null, null));

        public void Add(string name, object value, SqlDbType type) => Add(new ParameterItem(name, value, type, null));

        public static ParameterList Create(params Pair<string, object>[] paramPairs)
        {
            // A null array gives a null list, not an empty one, while an empty array gives an
            // empty list.
            if (paramPairs == null) return null;

            var pList = new ParameterList();
            foreach (var pair in paramPairs)
            {
                // A pair whose value is already a ParameterItem is added as it is, so the pair's
                // name is ignored and the item's own Name is used.
                if (pair.Second is ParameterItem paramItem)
                {
                    pList.Add(paramItem);
                    continue;
                }

                pList.Add(pair.First, pair.Second);
            }

            return pList;
        }
    }

    /// <summary>
    /// Parameter object
    /// </summary>
    [DebuggerDisplay("{" + nameof(Name) + "}: {" + nameof(Value) + "}")]
    public class ParameterItem
    {
        public string Name { get; set; }
        public object Value { get; set; }
        public SqlDbType? Type { get; set; }
        public int? Size { get; set; }

        public ParameterItem(string name, object value, SqlDbType? type = default, int? size = default)
        {
            Name = name;
            Value = value;
            Type = type;
            Size = size;
        }
    }
}
