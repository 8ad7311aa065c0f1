/*
 * Describes one index of a configuration table as an ordered list of key column names, an ordered
 * list of additional column names and a clustered flag. The Add methods skip null or empty names
 * but allow duplicates. Remove and rename use exact matching, while the Has lookups ignore case.
 * The copy constructor and Clone fill fresh lists through CopyFrom.
 */
using System.Collections.Generic;
using System.Linq;

namespace Renlerio.TableDesigner.Support.Model
{
    public sealed class ConfigTableIndexMetadata : System.ICloneable
    {
        private List<string> _keyColumns = new List<string>();
        private List<string> _additionalColumns = new List<string>();

        public ConfigTableIndexMetadata()
        {
            IsClustered = false;
        }

        public ConfigTableIndexMetadata(ConfigTableIndexMetadata original)
        {
            CopyFrom(original);
        }

        public bool IsClustered { get; set; }

        public IEnumerable<string> KeyColumns
        {
            get
            {
                return _keyColumns;
            }
        }

        public IEnumerable<string> AdditionalColumns
        {
            get
            {
                return _additionalColumns;
            }
        }
        
        /// <summary>
        /// Null or empty names are dropped silently; the same name can be added more than once.
        /// </summary>
        public void AddKeyColumn(string columnName)
        {
            if (!string.IsNullOrEmpty(columnName))
            {
                _keyColumns.Add(columnName);
            }
        }

        public void RemoveKeyColumn(string columnName)
        {
            // List.Remove drops only the first exact, case-sensitive match, so a duplicate name
            // stays behind.
            _keyColumns.Remove(columnName);
        }

        public void ClearKeyColumns()
        {
            _keyColumns.Clear();
        }
        
        public void AddAdditionalColumn(string columnName)
        {
            if (!string.IsNullOrEmpty(columnName))
            {
                _additionalColumns.Add(columnName);
            }
        }

        public void RemoveAdditionalColumn(string columnName)
        {
            _additionalColumns.Remove(columnName);
        }

        public void ClearAdditionalColumns()
        {
            _additionalColumns.Clear();
        }

        /// <summary>
        /// Replaces the first occurrence in each list at the same position, so order is kept: with
        /// keys [A, B, C], renaming B to X gives [A, X, C].
        /// </summary>
        public void RenameColumn(string oldName, string newName)
        {
            int keyColumnIdx = _keyColumns.IndexOf(oldName);
            if (keyColumnIdx >= 0)
            {
                _keyColumns.RemoveAt(keyColumnIdx);
                _keyColumns.Insert(keyColumnIdx, newName);
            }

            keyColumnIdx = _additionalColumns.IndexOf(oldName);
            if (keyColumnIdx >= 0)
            {
                _additionalColumns.RemoveAt(keyColumnIdx);
                _additionalColumns.Insert(keyColumnIdx, newName);
            }
        }

        /// <summary>
        /// Appends to the existing lists rather than replacing them; the copy constructor starts
        /// from the empty field initializers, so there it yields an exact copy.
        /// </summary>
        public void CopyFrom(ConfigTableIndexMetadata original)
        {
            IsClustered = original.IsClustered;

            _keyColumns.AddRange(original.KeyColumns);
            _additionalColumns.AddRange(original.AdditionalColumns);
        }

        public System.Object Clone()
        {
            return new ConfigTableIndexMetadata(this);
        }

        public bool HasKeyColumn(string columnName)
        {
            // Case-insensitive: with key "Name", HasKeyColumn("NAME") is true even though
            // RemoveKeyColumn("NAME") would remove nothing.
            return _keyColumns != null && _keyColumns.Contains(columnName, System.StringComparer.InvariantCultureIgnoreCase);
        }

        public bool HasAdditionalColumn(string columnName)
        {
            return _additionalColumns != null && _additionalColumns.Contains(columnName, System.StringComparer.InvariantCultureIgnoreCase);
        }
    }
}
