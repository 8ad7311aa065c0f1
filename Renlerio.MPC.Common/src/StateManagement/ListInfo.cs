/*
 * Models a named list within a publish set, which carries its plain name, a script-safe encoded
 * name, optional column headers, one default content and a map from dependency values to further
 * contents. The nested ListContent base stands for "no content", and its subclasses wrap a flat,
 * rectangular or jagged string array, each offering a row count, cell lookup and a search over the
 * first column. Static helpers return headers, rows and column metadata either from runtime cache
 * items or, when none are given, from ListCompiler.ReadList using the current user's publish set
 * id. The static constructor's order ties ListInfo.Empty and ListContent.None to each other.
 */
#pragma warning disable XL0004 // RetrieveVariable
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Diagnostics;
using Renlerio.Core.Utility.Collections;
using Newtonsoft.Json;
using Renlerio.MPC.Common.Picker;

namespace Renlerio.MPC.Common.StateManagement
{
    [DebuggerDisplay("{DebuggerDisplay}")]
    public sealed class ListInfo : IDiagnosticOutputable
    {
        /// <summary>
        /// Shared placeholder list with id -1 and null names, whose content is ListContent.None.
        /// </summary>
        private static readonly ListInfo _empty;

        /// <summary>
        /// Fallback header row used by ReadListHeaders when no "_Headers" list is found.
        /// </summary>
        private static readonly string[] _defaultListHeaders;

        private readonly int _publishSetId;

        private readonly string _name;

        /// <summary>
        /// Derived from _name by Direct, or supplied as-is by FromScript, which derives _name from
        /// it instead.
        /// </summary>
        private readonly string _scriptEncodedName;

        /// <summary>
        /// Null means "no headers"; SetHeaders never stores an empty array.
        /// </summary>
        private string[] _headers;

        /// <summary>
        /// Created lazily by SetDependencyList, so null means no dependency has ever been set.
        /// </summary>
        private CaseInsensitiveDictionary<ListContent> _dependencies;

        /// <summary>
        /// May be null until first read or set; the Content getter turns null into
        /// ListContent.None.
        /// </summary>
        private ListContent _content;

        private ListInfo(int publishSetId, string name, string scriptEncodedName)
        {
            _publishSetId = publishSetId;
            _name = name;
            _scriptEncodedName = scriptEncodedName;
        }

        static ListInfo()
        {
            _defaultListHeaders = new string[] { "Value" };
            // _empty must be assigned before SetContent reaches ListContent.None, because None's
            // initializer reads ListInfo.Empty; reversing these two lines would give None a null
            // List.
            _empty = new ListInfo(-1, null, null);
            // Passing None skips the ownership check in SetContent, so the placeholder can hold
            // content that belongs to no real list.
            _empty.SetContent(ListContent.None);
        }

        public static ListInfo Empty
        {
            get
            {
                return _empty;
            }
        }

        /// <summary>
        /// Builds a list from its plain name and derives the script form. For example, an encoded
        /// result ending in "=" ends in "$" instead, and any '+' or '/' becomes '┼' or '╱'.
        /// </summary>
        public static ListInfo Direct(int publishSetId, string name)
        {
            if (publishSetId < 0) throw new ArgumentException("Invalid publish set id for list.");
            if (string.IsNullOrWhiteSpace(name)) throw new ArgumentException("Invalid name for list.");
            return new ListInfo(publishSetId, name, name.Base64Encode().Replace('=', '$').Replace('+', '┼').Replace('/', '╱'));
        }

        /// <summary>
        /// Reverses the character mapping of Direct ('$' to '=', '┼' to '+', '╱' to '/') before
        /// decoding, and keeps the given string as the script name.
        /// </summary>
        public static ListInfo FromScript(int publishSetId, string scriptEncodedName)
        {
            if (publishSetId < 0) throw new ArgumentException("Invalid publish set id for list.");
            if (string.IsNullOrWhiteSpace(scriptEncodedName)) throw new ArgumentException("Invalid name for list.");
            return new ListInfo(publishSetId, scriptEncodedName.Replace('$', '=').Replace('┼', '+').Replace('╱', '/').Base64Decode(), scriptEncodedName);
        }

        private string DebuggerDisplay
        {
            // Reading Content here may store None into _content as a side effect. A list "Cities"
            // with no content and three dependencies shows "Cities, 3 dependencies", and one
            // holding a flat array shows "Cities, SingleDimensionalListContent".
            get { return $"{_name ?? "NULL"}, {(Content == ListContent.None ? (HasDependencies ? DependencyCount.ToString(CultureInfo.InvariantCulture) + " dependencies" : "No content / No dependencies") : Content.GetType().Name)}"; }
        }

        public int PublishSetId
        {
            get { return _publishSetId; }
        }

        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// Encoded means using the '=' / '+' / '/' special characters will be replaced by '$' / '┼' / '╱' respectively.
        /// This is because the '=' / '+' / '/' characters would not make sense in a Legacy Script.
        /// </summary>
        public string ScriptEncodedName
        {
            get { return _scriptEncodedName; }
        }

        public bool HasHeaders
        {
            get { return _headers != null; }
        }

        public string GetHeader(int index)
        {
            // Throws when no headers are set; an out-of-range index fails on the array access
            // itself.
            if (!HasHeaders) throw new InvalidOperationException($"List [{_name ?? "NULL"}] has not headers.");
            return _headers[index];
        }

        public IEnumerable<string> EnumHeaders()
        {
            // Yields nothing instead of throwing when no headers are set, unlike GetHeader.
            if (!HasHeaders) yield break;
            foreach (var header in _headers)
                yield return header;
        }

        public void SetHeaders(string[] headers)
        {
            // Normalizes both null and a zero-length array to null, so HasHeaders is false in
            // either case.
            _headers = ((headers == null || headers.Length == 0) ? null : headers);
        }

        public bool HasContent
        {
            // False both before any content is assigned and when the content is None.
            get { return _content != null && _content != ListContent.None; }
        }

        public ListContent Content
        {
            // Callers never see null: the first read replaces a null field with None.
            get { return _content ?? (_content = ListContent.None); }
        }

        public void SetContent(ListContent content)
        {
            // Rejects content built for a different ListInfo. None and null bypass the check, and
            // null is stored as None.
            if (content != null && content != ListContent.None && content.List != this) throw new ArgumentException($"Invalid content list [{content.List.Name}] for assignment.  Expected [{_name}].");
            _content = content ?? ListContent.None;
        }

        public bool HasDependencies
        {
            // Becomes true on the first SetDependencyList call, even if the content set there is
            // null.
            get { return _dependencies != null; }
        }

        public int DependencyCount
        {
            get { return _dependencies == null ? 0 : _dependencies.Count; }
        }

        public ListContent this[string dependencyValue]
        {
            get { return GetDependency(dependencyValue); }
        }

        public IEnumerable<ListContent> EnumDependencies()
        {
            if (this._dependencies == null) yield break;
            foreach (var kvp in _dependencies)
                yield return kvp.Value;
        }

        public bool TryGetDependency(string dependencyValue, out ListContent result)
        {
            // A null key, a missing map or an absent key all yield false with a null result rather
            // than an exception.
            if (dependencyValue == null || _dependencies == null || !_dependencies.ContainsKey(dependencyValue))
            {
                result = null;
                return false;
            }

            result = _dependencies[dependencyValue];
            return true;
        }

        public ListContent GetDependency(string dependencyValue)
        {
            // Unlike TryGetDependency, a missing map or key throws KeyNotFoundException.
            if (_dependencies == null || !_dependencies.ContainsKey(dependencyValue)) throw new KeyNotFoundException($"Specified dependency value [{dependencyValue ?? "NULL"}] not present.");
            return _dependencies[dependencyValue];
        }

        public void SetDependencyList(string dependencyValue, ListContent content)
        {
            // Setting through the indexer replaces any content already stored under a matching key
            // instead of adding a duplicate.
            if (_dependencies == null) _dependencies = new CaseInsensitiveDictionary<ListContent>();
            _dependencies[dependencyValue] = content;
        }

        public string ToDebugString(string linePrefix = "")
        {
            return linePrefix + DebuggerDisplay;
        }

        /// <summary>
        /// Returns the header row for the specified List, which can be RuntimeListCache or non-RuntimeListCache.
        /// </summary>
        /// <param name="listIdForHtml">List ID.</param>
        /// <param name="runtimeCacheItem">The runtime list cache item for the specified list.  Should be non-null for a RuntimeListCache list.</param>
        public static string[] ReadListHeaders(string listIdForHtml, RuntimeListCacheItem runtimeCacheItem)
        {
            // Typed as object because ReadListContents may return any shape, which is checked
            // below.
            object headers;

            // With a cache item, headers are the display names of its columns; otherwise the list
            // "<id>_Headers" is read (for "Colors", "Colors_Headers"), and a null result falls
            // back to {"Value"}.
            if (runtimeCacheItem != null)
                headers = runtimeCacheItem.CopyColumns().Select(x => x.DisplayName).ToArray();
            else
                headers = (ReadListContents(listIdForHtml + "_Headers", null, null) ?? _defaultListHeaders);

            // Only a flat string array is accepted; any other type returned by the list read ends
            // in the exception below, which reports its type name.
            if (headers is string[])
                return (string[])headers;

            string typeName = headers == null ? "NULL" : headers.GetType().FullName;
            throw new InvalidOperationException($"ListCompiler.ReadList({UserState.Get(true).CompatEngineGraph.CompatEngine.PublishSetId}, \"{listIdForHtml + "_Headers"}\") returned object of type {typeName} but string[] was expected for headers.");
        }

        /// <summary>
        /// Returns the value rows for the specified List, which can be RuntimeListCache or non-RuntimeListCache.
        /// </summary>
        /// <param name="listIdForHtml">List ID.</param>
        /// <param name="listIdWithDep">List ID that includes the dependency value to be returned.</param>
        /// <param name="runtimeCacheItems">The collection of available (for current dependency value) runtime list cache items for the specified list.  Should be non-null for a RuntimeListCache list.</param>
        public static object ReadListContents(string listIdForHtml, string listIdWithDep, ICollection<RuntimeListCacheItem> runtimeCacheItems)
        {
            // With no cache items, the compiled list is read for the current publish set,
            // preferring the dependency-qualified id when one is given.
            if (runtimeCacheItems == null || runtimeCacheItems.Count == 0)
            {
                return Compiler.ListCompiler.ReadList(UserState.Get(true).CompatEngineGraph.CompatEngine.PublishSetId, listIdWithDep ?? listIdForHtml);
            }

            // With cache items, both id arguments are ignored and every item's rows are appended
            // in collection order into one jagged array.
            var rows = new List<string[]>();
            foreach (var item in runtimeCacheItems)
            {
                rows.AddRange(item.GetContentsInternal());
            }
            return rows.ToArray();
        }

        public static RuntimeListColumnDefn[] ReadListMetadata(string listIdForHtml, RuntimeListCacheItem runtimeCacheItem)
        {
            // A null cache item leaves metadata null, which sends control to the secondary-list
            // read below.
            object metadata = runtimeCacheItem?.CopyColumns().ToArray();

            // for legacy lists that do not support runtime caching, the metadata will be in a secondary list
            if (metadata == null)
            {
                // Reads the list "<id>_Metadata", so "Colors" uses "Colors_Metadata".
                metadata = ReadListContents(listIdForHtml + "_Metadata", null, null);
            }

            // Each string is a JSON object per column;
            // {"IsVisualColumn":false,"IsHidden":true,"Width":120} becomes a definition with null
            // names, IsHidden true and width 120.
            if (metadata is string[] metadataArray)
            {
                var result = new RuntimeListColumnDefn[metadataArray.Length];

                // Serves only as the shape for DeserializeAnonymousType; each loop pass replaces
                // it with the parsed column.
                var anonymousType = new { IsVisualColumn = false, IsHidden = false, Width = (float?)null };

                for (int i = 0; i < metadataArray.Length; i++)
                {
                    anonymousType = JsonConvert.DeserializeAnonymousType(metadataArray[i], anonymousType);
                    result[i] = new RuntimeListColumnDefn(null, null, anonymousType.IsVisualColumn, anonymousType.IsHidden, anonymousType.Width);
                }

                metadata = result;
            }

            // Anything that is neither a column-definition array nor a converted string array,
            // including a null read, comes back as null.
            return metadata as RuntimeListColumnDefn[];
        }


        /// <summary>
        /// Pairs a dependency value with its script-encoded form; both are stored exactly as
        /// passed, without conversion.
        /// </summary>
        public sealed class ListContentDependencyInfo
        {
            private readonly string _dependencyValue;
            private readonly string _scriptEncodedDependencyValue;
            internal ListContentDependencyInfo(string dependencyValue, string scriptEncodedDependencyValue)
            {
                _dependencyValue = dependencyValue;
                _scriptEncodedDependencyValue = scriptEncodedDependencyValue;
            }

            public string DependencyValue
            {
                get { return _dependencyValue; }
            }

            public string ScriptEncodedDependencyValue
            {
                get { return _scriptEncodedDependencyValue; }
            }
        }


        /// <summary>
        /// Base behaviour is that of an empty list: zero count, no values, row index -1 and null
        /// cells. Subclasses override Values, Count, GetValueImpl, EnumValues and GetRowIndex to
        /// expose a backing array.
        /// </summary>
        public class ListContent
        {
            #region Static (none)

            /// <summary>
            /// Relies on ListInfo's static constructor having already assigned Empty, so None.List
            /// is the placeholder list.
            /// </summary>
            private static readonly ListContent _none = new ListContent(ListInfo.Empty, null);

            public static ListContent None
            {
                get { return _none; }
            }

            #endregion

            #region Instance

            private readonly ListInfo _list;
            private readonly ListContentDependencyInfo _dependencyInfo;

            protected ListContent(ListInfo list, ListContentDependencyInfo dependencyInfo)
            {
                _list = list;
                _dependencyInfo = dependencyInfo;
            }

            protected internal ListInfo List
            {
                get { return _list; }
            }

            internal string DependencyValue
            {
                // Both dependency properties return null for contents created without dependency
                // info, such as None.
                get { return _dependencyInfo == null ? null : _dependencyInfo.DependencyValue; }
            }

            internal string ScriptEncodedDependencyValue
            {
                get { return _dependencyInfo == null ? null : _dependencyInfo.ScriptEncodedDependencyValue; }
            }

            /// <summary>
            /// Null here makes GetValue throw. Each subclass returns its array, which its
            /// constructor never leaves null.
            /// </summary>
            protected virtual object Values
            {
                get { return null; }
            }

            public bool HasValue(string value)
            {
                int dummy;
                return this.HasValue(value, out dummy);
            }

            public bool HasValue(string value, out int index)
            {
                // Searches first-column values in row order and returns the first match's index,
                // or -1 with false when none matches.
                index = EnumValues().FirstIndexOf(v => v.AreEqual(value), 0);
                return index != -1;
            }

            public virtual int Count
            {
                get { return 0; }
            }

            public string this[int rowIndex]
            {
                get { return GetValue(rowIndex); }
            }

            public string this[int rowIndex, int columnIndex]
            {
                get { return GetValue(rowIndex, columnIndex); }
            }

            protected virtual string GetValueImpl(int rowIndex)
            {
                return null;
            }

            protected virtual string GetValueImpl(int rowIndex, int columnIndex)
            {
                return null;
            }

            public string GetValue(int rowIndex)
            {
                // Checks for a backing array before delegating, so calling GetValue on None throws
                // InvalidOperationException rather than returning null.
                this.validateContent();
                return GetValueImpl(rowIndex);
            }

            public string GetValue(int rowIndex, int columnIndex)
            {
                this.validateContent();
                return GetValueImpl(rowIndex, columnIndex);
            }

            private void validateContent()
            {
                if (this.Values == null)
                    throw new InvalidOperationException($"List [{List.Name ?? "NULL"}] has no content.");
            }

            public virtual IEnumerable<string> EnumValues()
            {
                yield break;
            }

            public virtual int GetRowIndex(string value)
            {
                return -1;
            }

            #endregion
        }

        public sealed class SingleDimensionalListContent : ListContent
        {
            private readonly string[] _values;

            internal SingleDimensionalListContent(ListInfo list, string[] values, ListContentDependencyInfo dependencyInfo = null)
                : base(list, dependencyInfo)
            {
                // A null array becomes an empty one, giving Count 0 and an empty enumeration.
                _values = values ?? new string[0];
            }

            protected override object Values
            {
                get { return _values; }
            }

            public override int Count
            {
                get { return _values.Length; }
            }

            protected override string GetValueImpl(int rowIndex)
            {
                return _values[rowIndex];
            }

            protected override string GetValueImpl(int rowIndex, int columnIndex)
            {
                // Only column 0 is accepted, and it returns the same value as the single-index
                // overload; any higher column throws.
                if (columnIndex > 0) throw new InvalidOperationException($"List [{List.Name ?? "NULL"}] is not multi-dimensional.");
                return _values[rowIndex];
            }

            public override IEnumerable<string> EnumValues()
            {
                foreach (var value in _values)
                    yield return value;
            }

            public override int GetRowIndex(string value)
            {
                return _values.FirstIndexOf(v => v.AreEqual(value), 0);
            }
        }

        /// <summary>
        /// List Values in a string[,].
        /// </summary>
        public sealed class MultiDimensionalListContent : ListContent
        {
            private readonly string[,] _values;

            internal MultiDimensionalListContent(ListInfo list, string[,] values, ListContentDependencyInfo dependencyInfo = null)
                : base(list, dependencyInfo)
            {
                // A null array becomes a 0×0 array, so Count and enumeration see zero rows.
                _values = values ?? new string[0,0];
            }

            protected override object Values
            {
                get { return _values; }
            }

            /// <summary>
            /// Count of value rows.
            /// </summary>
            public override int Count
            {
                // The upper bound of dimension 0 plus one is the row count: a string[3,2] gives 2
                // + 1 = 3, and the empty 0×0 array gives -1 + 1 = 0.
                get { return _values.GetUpperBound(0) + 1; }
            }

            protected override string GetValueImpl(int rowIndex)
            {
                // The single-index form reads the first column of the row.
                return _values[rowIndex, 0];
            }

            protected override string GetValueImpl(int rowIndex, int columnIndex)
            {
                return _values[rowIndex, columnIndex];
            }

            public override IEnumerable<string> EnumValues()
            {
                int rowIdx = 0;
                // Yields the first column of each row, top to bottom.
                while (rowIdx < this.Count)
                {
                    yield return _values[rowIdx, 0];
                    rowIdx++;
                }
            }

            public override int GetRowIndex(string value)
            {
                int index = -1;
                // Linear scan over the first column that stops at the first match; -1 means no row
                // matched.
                for (int rowIdx = 0; rowIdx < this.Count; rowIdx++)
                {
                    if (_values[rowIdx, 0].AreEqual(value))
                    {
                        index = rowIdx;
                        break;
                    }
                }
                return index;
            }
        }

        /// <summary>
        /// List Values in a string[][].
        /// </summary>
        public sealed class JaggedListContent : ListContent
        {
            private readonly string[][] _values;

            internal JaggedListContent(ListInfo list, string[][] values, ListContentDependencyInfo dependencyInfo = null)
                : base(list, dependencyInfo)
            {
                // A null array becomes an empty jagged array with no rows.
                _values = values ?? new string[0][];
            }

            protected override object Values
            {
                get { return _values; }
            }

            /// <summary>
            /// Count of value rows.
            /// </summary>
            public override int Count
            {
                get { return _values.Length; }
            }

            protected override string GetValueImpl(int rowIndex)
            {
                // Rows may differ in length; a zero-length row makes this column-0 read throw
                // IndexOutOfRangeException.
                return _values[rowIndex][0];
            }

            protected override string GetValueImpl(int rowIndex, int columnIndex)
            {
                return _values[rowIndex][columnIndex];
            }

            public override IEnumerable<string> EnumValues()
            {
                int rowIdx = 0;
                while (rowIdx < _values.Length)
                {
                    // Yields the first element of each row in order, like the multi-dimensional
                    // form.
                    yield return _values[rowIdx][0];
                    rowIdx++;
                }
            }

            public override int GetRowIndex(string value)
            {
                // Matches on the first element of each row only and returns -1 when none matches.
                return _values.FirstIndexOf(v => v[0].AreEqual(value), 0);
            }
        }
    }
}
#pragma warning restore XL0004 // RetrieveVariable
