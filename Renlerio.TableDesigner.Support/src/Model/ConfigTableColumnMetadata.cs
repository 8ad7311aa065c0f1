/*
 * Holds the per-column settings of a configuration table: identifier, name, autocomplete list
 * options, visibility and width. The copy constructor and Clone both go through CopyFrom. The
 * autocomplete values live in a private array that is reached only through the Set and Get
 * methods.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Renlerio.TableDesigner.Support.Model
{
    [DebuggerDisplay("{Name}")]
    public sealed class ConfigTableColumnMetadata : System.ICloneable
    {
        /// <summary>
        /// Values of an ad hoc autocomplete list; null when none were set or loaded.
        /// </summary>
        private string[] _autocompleteListValues;

        public ConfigTableColumnMetadata(string name, string outputParamId = null)
        {
            Name = name;
            OutputParamId = outputParamId;
        }

        public ConfigTableColumnMetadata(ConfigTableColumnMetadata original)
        {
            CopyFrom(original);
        }

        public string OutputParamId { get; set; }
        public string Name { get; set; }

        public bool IsColumnAutocomplete { get; set; }
        public AutocompleteListType AutocompleteListType { get; set; }
        public string AutocompleteListName { get; set; }
        public bool Constrained { get; set; }
        public string DisplayColumnName { get; set; }
        public bool MultiColumn { get; set; }
        public bool ExcludeValueColumn { get; set; }
        public bool IsVisualColumn { get; set; }
        public bool IsHiddenColumn { get; set; }
        public float? ColumnWidth { get; set; }

        public void CopyFrom(ConfigTableColumnMetadata original)
        {
            // Builds a new array from the original's values, so the copy does not share the
            // original's array; a null array stays null.
            _autocompleteListValues = original._autocompleteListValues != null ? (from string s in original._autocompleteListValues select (string)s.Clone()).ToArray() : null;

            OutputParamId = original.OutputParamId;
            Name = original.Name;
            IsColumnAutocomplete = original.IsColumnAutocomplete;
            AutocompleteListType = original.AutocompleteListType;
            AutocompleteListName = original.AutocompleteListName;
            Constrained = original.Constrained;
            DisplayColumnName= original.DisplayColumnName;
            MultiColumn = original.MultiColumn;
            ExcludeValueColumn = original.ExcludeValueColumn;
            IsVisualColumn = original.IsVisualColumn;
            IsHiddenColumn = original.IsHiddenColumn;
            ColumnWidth = original.ColumnWidth;
        }

        public void SetAutocompleteListValues(string[] values)
        {
            // Stores the given array itself, so later changes the caller makes to that array show
            // through GetAutocompleteListValues.
            _autocompleteListValues = values;
        }

        public IEnumerable<string> GetAutocompleteListValues()
        {
            // May return null, and the XML writer in ConfigTableMetadata checks for that before
            // writing values.
            return _autocompleteListValues;
        }

        public void RenameTo(string newName)
        {
            Name = newName;
        }

        public object Clone()
        {
            return new ConfigTableColumnMetadata(this);
        }
    }
}
