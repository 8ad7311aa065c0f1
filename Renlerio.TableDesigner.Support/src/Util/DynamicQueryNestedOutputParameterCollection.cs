/*
 * Tracks the output parameters of a nested dynamic query and writes or reads them as a small props
 * XML. It supports a flag-and-sweep cycle: FlagAll marks every item, Add with a known internal
 * value clears that item's flag, and RemoveFlagged drops what is still flagged unless it has a
 * Target. A change to any item's properties is passed on through the collection's PropertyChanged
 * event. Items sit in a SortedSet ordered by ParamComparer, but every listing is sorted by
 * OrdinalPosition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Renlerio.MPC.Common.Utility;
using System.ComponentModel;
using System.Security;

namespace Renlerio.TableDesigner.Support.Util 
{
    public class DynamicQueryNestedOutputParameterCollection  {
        /// <summary>
        /// One output parameter; the base Value holds the display value, while InternalValue is the
        /// key that lookups use.
        /// </summary>
        [System.Diagnostics.DebuggerDisplay("{Value}: {Target}")]
        public class NestedOutputParam : OutputParamBase<string>
        {
            int _ordinalPosition;
            public string InternalValue { get; private set; }
            public string ExternalName { get; private set; }
            internal NestedOutputParam(int ordinalPosition, string displayValue, string internalValue, Func<string, string> fnParamFormatter, bool isVisual, bool isHidden, float? width)
                : base(displayValue, fnParamFormatter, isVisual, isHidden, width)
            {
                _ordinalPosition = ordinalPosition;
                InternalValue = internalValue;
                // A null or empty internal value is shown as "(result)"; SetTarget and SetAlias
                // accept "(result)" to find the item whose internal value is empty.
                ExternalName = !string.IsNullOrEmpty(internalValue) ? internalValue : "(result)";
            }
            FormulaTokenBase _target;
            public FormulaTokenBase Target
            {
                get
                {
                    return _target;
                }
                set
                {
                    _target = value;
                    PropChanged("Target");
                }
            }
            string _alias;
            public string Alias
            {
                get
                {
                    return _alias;
                }
                set
                {
                    _alias = value;
                    PropChanged("Alias");
                }
            }
            /// <summary>
            /// Add changes this when a flagged item is revived; PropChanged lets the collection
            /// forward the change.
            /// </summary>
            public int OrdinalPosition
            {
                get { return _ordinalPosition; }
                set { _ordinalPosition = value; PropChanged("OrdinalPosition"); }
            }
        }

        /// <summary>
        /// If ParamComparer judges two items equal, SortedSet.Add keeps the first and ignores the
        /// second.
        /// </summary>
        readonly SortedSet<NestedOutputParam> _items = new SortedSet<NestedOutputParam>(new ParamComparer<string>());
        public event PropertyChangedEventHandler PropertyChanged;
        readonly Func<string, string> _fnParamFormatter;
        public DynamicQueryNestedOutputParameterCollection(Func<string, string> fnParamFormatter)
        {
            _fnParamFormatter = fnParamFormatter;
        }
        /// <summary>
        /// Passes the item itself as sender, so a listener can tell which parameter changed.
        /// </summary>
        void Parameter_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
                PropertyChanged(sender, e);
        }
        public void FlagAll()
        {
            foreach (NestedOutputParam item in _items)
            {
                item.Flagged = true;
            }
        }
        /// <summary>
        /// Handlers are detached first, with the same predicate as the removal, so removed items
        /// stop raising events through this collection. A flagged item that has a Target stays in
        /// the set: TotalCount counts it, but Count and EnumParams leave it out.
        /// </summary>
        public void RemoveFlagged()
        {
            foreach (NestedOutputParam p in _items.Where(p => p.Flagged && p.Target == null))
                p.PropertyChanged -= Parameter_PropertyChanged;

            _items.RemoveWhere(p => p.Flagged && p.Target == null);
        }
        public void Clear()
        {
            _items.Clear();
        }
        public int TotalCount
        {
            get
            {
                return _items.Count;
            }
        }
        /// <summary>
        /// Only unflagged items count here; TotalCount includes flagged ones.
        /// </summary>
        public int Count
        {
            get
            {
                return _items.Count(p => !p.Flagged);
            }
        }
        /// <summary>
        /// The next ordinal is the size of the whole set, flagged items included. With three items,
        /// one of them flagged, the new item gets ordinal 3.
        /// </summary>
        public void Add(string displayValue, string internalValue)
        {
            Add(_items.Count, displayValue, internalValue);
        }
        /// <summary>
        /// A match on InternalValue is revived, not duplicated. Its display value is left
        /// unchanged, and its ordinal is updated only if it was flagged. An unflagged item added
        /// twice keeps its first position.
        /// </summary>
        public void Add(int ordinalPosition, string displayValue, string internalValue)
        {
            NestedOutputParam p = _items.FirstOrDefault(i => i.InternalValue == internalValue);
            if (p != null)
            {
                if (p.Flagged)
                    p.OrdinalPosition = ordinalPosition;
                p.Flagged = false;
                return;
            }
            // New items are never visual or hidden and have no width; the Set methods below change
            // these.
            p = new NestedOutputParam(ordinalPosition, displayValue, internalValue, _fnParamFormatter, false, false, null);
            p.PropertyChanged += Parameter_PropertyChanged;
            _items.Add(p);
        }
        public void Flag(string internalValue)
        {
            NestedOutputParam p = _items.FirstOrDefault(i => i.InternalValue == internalValue);
            if (p != null)
                p.Flagged = true;
        }
        public void SetTarget(string internalValue, FormulaTokenBase target)
        {
            NestedOutputParam p = _items.FirstOrDefault(i => i.InternalValue == internalValue || (internalValue == "(result)" && i.InternalValue == string.Empty));
            if (p != null)
                p.Target = target;
        }
        public void SetAlias(string internalValue, string alias)
        {
            NestedOutputParam p = _items.FirstOrDefault(i => i.InternalValue == internalValue || (internalValue == "(result)" && i.InternalValue == string.Empty));
            if (p != null)
                p.Alias = alias;
        }
        /// <summary>
        /// First throws InvalidOperationException when no item has this ordinal, and it can match a
        /// flagged item.
        /// </summary>
        public void SetTarget(int ordinalPosition, FormulaTokenBase target)
        {
            NestedOutputParam p = _items.First(i => i.OrdinalPosition == ordinalPosition);
            p.Target = target;
        }
        /// <summary>
        /// These lookups go by the base Name and also throw when nothing matches.
        /// </summary>
        public void SetIsVisual(string name, bool isVisual)
        {
            var p = _items.First(i => i.Name == name);
            p.IsVisualColumn = isVisual;
        }

        public void SetIsHidden(string name, bool isHidden)
        {
            var p = _items.First(i => i.Name == name);
            p.IsHidden = isHidden;
        }
        public void SetWidth(string name, float? width)
        {
            var p = _items.First(i => i.Name == name);
            p.Width = width;
        }

        /// <summary>
        /// ToArray takes a snapshot, so the caller can change the collection while it reads the
        /// result.
        /// </summary>
        public IEnumerable<NestedOutputParam> EnumParams()
        {
            if (_items.Count == 0)
                return new List<NestedOutputParam>(0);
            return _items
                .Where(item => !item.Flagged)
                .OrderBy(item => item.OrdinalPosition)
                .ToArray();
        }
        /// <summary>
        /// With parameters "a" (alias "A") and "b" (no alias), the output is &lt;props&gt;&lt;prop
        /// name="a" displayName="A" /&gt;&lt;prop name="b" /&gt;&lt;/props&gt;. If no parameter
        /// passes the filter, the result is an empty string. Names and aliases go through
        /// SecurityElement.Escape, so quotes and angle brackets cannot break the attributes.
        /// </summary>
        public string BuildParamXml(Func<NestedOutputParam, bool> paramConditions)
        {
            NestedOutputParam[] outputParams = EnumParams()
                .Where(paramConditions)
                .ToArray();

            StringBuilder sb = new StringBuilder();
            if (outputParams.Length > 0)
            {
                sb.Append("<props>");
                foreach (var p in EnumParams().Where(paramConditions))
                {
                    sb.AppendFormat("<prop name=\"{0}\" ", SecurityElement.Escape(p.ExternalName));
                    if (!string .IsNullOrEmpty(p.Alias))
                        sb.AppendFormat("displayName=\"{0}\" ", SecurityElement.Escape(p.Alias));
                    sb.Append("/>");
                }
                sb.Append("</props>");
            }
            return sb.ToString();
        }
        /// <summary>
        /// XDocument.Parse runs at once and throws XmlException on bad XML. The element selection
        /// runs lazily as the result is read: a prop without a name attribute is skipped, and a
        /// missing displayName becomes null.
        /// </summary>
        public static IEnumerable<SavedOutputParamInfo> GetPropsFromOutParamXml(string outputParamXml)
        {
            return XDocument
                .Parse(outputParamXml)
                .Root
                .Elements(XName.Get("prop"))
                .Select(e => new { e, name = e.Attribute(XName.Get("name")) })
                .Select(a => new { a, displayName = a.e.Attribute(XName.Get("displayName")) })
                .Where(a => a.a.name != null)
                .Select(a => new SavedOutputParamInfo(
                    a.a.name.Value, 
                    a.displayName != null ? a.displayName.Value : null));
        }

        /// <summary>
        /// Compares against the base Value, the display value, and can return a flagged item.
        /// </summary>
        public NestedOutputParam FindByDisplayValue(string displayValue)
        {
            return _items.FirstOrDefault(i => i.Value == displayValue);
        }
    }
}
