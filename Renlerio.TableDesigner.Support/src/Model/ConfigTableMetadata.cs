/*
 * Keeps the column and index metadata of a configuration table and converts it to and from XML: a
 * metadata element holding columnSettings and indexes. FromXml builds both lists from parsed
 * elements, and ToXml writes them back in list order through the private element converters.
 * Schema edits arrive through ApplySchemaChange, DeleteColumn and renameColumn, which keep the
 * index column lists in step with the columns. Deleting a column also drops any index left with no
 * key columns. Clone deep copies both lists through the item Clone methods.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using Renlerio.Common.Utility;
using Renlerio.Core.Utility;

namespace Renlerio.TableDesigner.Support.Model
{
    public sealed class ConfigTableMetadata : System.ICloneable
    {
        /// <summary>
        /// Column entries in insertion order; lookups return the first entry matching by name or by
        /// output parameter id.
        /// </summary>
        private List<ConfigTableColumnMetadata> _columnMetadata = new List<ConfigTableColumnMetadata>();
        /// <summary>
        /// Indexes hold column names as plain strings, so renames and deletes walk this list to
        /// keep them matching the columns.
        /// </summary>
        private List<ConfigTableIndexMetadata> _indexMetadata = new List<ConfigTableIndexMetadata>();

        public ConfigTableMetadata()
        {
        }

        public ConfigTableMetadata(ConfigTableMetadata original)
        {
            // Each column and index is cloned, so editing the copy leaves the original's entries
            // untouched.
            _columnMetadata = original._columnMetadata.Select(c => (ConfigTableColumnMetadata)c.Clone()).ToList();
            _indexMetadata = original._indexMetadata.Select(i => (ConfigTableIndexMetadata)i.Clone()).ToList();
        }

        public static ConfigTableMetadata FromXml(string metadataXml)
        {
            ConfigTableMetadata schema = new ConfigTableMetadata();
            
            // XDocument.Parse throws on malformed or null input, and nothing here catches it.
            XDocument doc = XDocument.Parse(metadataXml);
            // The descendant axis finds column elements under a metadata element at any depth, not
            // only at the document root.
            var columnElems = doc.XPathSelectElements("//metadata/columnSettings/column");

            // The converter returns null for column elements without a name, and the filter drops
            // them from the result.
            schema._columnMetadata = columnElems.Select(e => columnMetadataFromElem(e)).Where(c => c != null).ToList();

            var indexElems = doc.XPathSelectElements("//metadata/indexes/index");

            schema._indexMetadata = indexElems.Select(e => indexMetadataFromElem(e)).Where(i => i != null).ToList();

            return schema;
        }

        public string ToXml()
        {
            // The output nests columnSettings and indexes under a metadata element, the same paths
            // FromXml selects.
            XElement columnsElem = new XElement(XName.Get("columnSettings"));
            var columnElems = _columnMetadata.Select(c => columnMetadataToElem(c));
            columnsElem.Add(columnElems.ToArray());

            XElement indexesElem = new XElement(XName.Get("indexes"));
            var indexElems = _indexMetadata.Select(i => indexMetadataToElem(i));
            indexesElem.Add(indexElems.ToArray());

            XElement metadataElem = new XElement(XName.Get("metadata"));
            metadataElem.Add(columnsElem);
            metadataElem.Add(indexesElem);
            // Returns the element's indented text without an XML declaration.
            return metadataElem.ToString();
        }

        public void ClearColumnMetadata()
        {
            _columnMetadata.Clear();
        }

        public void AddColumnMetadata(ConfigTableColumnMetadata columnMetadata)
        {
            _columnMetadata.Add(columnMetadata);
        }

        public ConfigTableColumnMetadata GetColumnMetadata(string columnName)
        {
            // Exact, case-sensitive match; the first column wins when names repeat, and null is
            // returned when none matches.
            return _columnMetadata.FirstOrDefault(c => c.Name == columnName);
        }

        public ConfigTableColumnMetadata GetColumnMetadataFromId(string id)
        {
            return _columnMetadata.FirstOrDefault(c => c.OutputParamId == id);
        }

        /// <summary>
        /// Removing and then appending moves the column to the end of the list, which changes the
        /// order ToXml writes. DeleteColumn also strips the name from every index and drops indexes
        /// left without key columns. Setting metadata for an indexed column therefore removes it
        /// from those indexes too.
        /// </summary>
        public void SetColumnMetadata(string columnName, ConfigTableColumnMetadata columnMetadata)
        {
            DeleteColumn(columnName);
            AddColumnMetadata(columnMetadata);
        }

        /// <summary>
        /// Like SetColumnMetadata but matches the existing entry by OutputParamId; with a null id,
        /// the first column without an id is removed before the append.
        /// </summary>
        public void SetColumnMetadataWithId(string id, ConfigTableColumnMetadata columnMetadata)
        {
            DeleteColumnById(id);
            AddColumnMetadata(columnMetadata);
        }

        public bool HasActualLists()
        {
            // True when at least one autocomplete column refers to a named list rather than
            // carrying inline values.
            return _columnMetadata.Any(c => c.IsColumnAutocomplete && c.AutocompleteListType == AutocompleteListType.Actual);
        }

        public void ApplySchemaChange(IEnumerable<ConfigTableColumnDef> columnDefs)
        {
            // Deletion is checked first, so a definition both renamed and marked for deletion is
            // deleted under its original name; definitions that are neither are skipped.
            foreach (var cd in columnDefs)
            {
                if (cd.IsMarkedForDeletion)
                {
                    DeleteColumn(cd.OriginalName);
                }
                else if (cd.IsRenamed)
                {
                    renameColumn(cd.OriginalName, cd.Name);
                }
            }
        }

        public void ClearIndexMetadata()
        {
            _indexMetadata.Clear();
        }

        public void AddIndexMetadata(ConfigTableIndexMetadata indexMetadata)
        {
            _indexMetadata.Add(indexMetadata);
        }

        public IEnumerable<ConfigTableIndexMetadata> EnumIndexes
        {
            get { return _indexMetadata; }
        }

        public IEnumerable<ConfigTableColumnMetadata> EnumColumns
        {
            get { return _columnMetadata; }
        }

        public object Clone()
        {
            return new ConfigTableMetadata(this);
        }

        public void DeleteColumn(string name)
        {
            // Only the first column with this exact name is removed; the index cleanup below runs
            // even when no column matched.
            int index = _columnMetadata.FindIndex(c => c.Name == name);
            if (index >= 0)
            {
                _columnMetadata.RemoveAt(index);
            }

            // Dead indexes are collected and removed after the loop, because removing from
            // _indexMetadata while enumerating it would throw.
            List<ConfigTableIndexMetadata> deleteList = new List<ConfigTableIndexMetadata>();

            foreach (var i in _indexMetadata)
            {
                // Remove the column from the keycolumns in the index.
                i.RemoveKeyColumn(name);

                // Remove the column from the additional columns in the index.
                i.RemoveAdditionalColumn(name);

                // An index whose key columns are gone is dropped even if additional columns
                // remain: with keys [A] and additional [B], deleting A removes the whole index.
                if (!i.KeyColumns.Any())
                {
                    // Index is empty so its no use to us anymore, get us to remove it.
                    deleteList.Add(i);
                }
            }

            // Remove all the dead indexes.
            foreach (var i in deleteList)
            {
                _indexMetadata.Remove(i);
            }
        }

        public void DeleteColumnById(string id)
        {
            // A null id matches the first column whose OutputParamId is null.
            int index = _columnMetadata.FindIndex(c => c.OutputParamId == id);
            if (index >= 0)
            {
                _columnMetadata.RemoveAt(index);
            }

            List<ConfigTableIndexMetadata> deleteList = new List<ConfigTableIndexMetadata>();

            // Here the id string is what gets removed from each index list, and indexes left
            // without key columns are dropped as in DeleteColumn.
            foreach (var i in _indexMetadata)
            {
                // Remove the column from the keycolumns in the index.
                i.RemoveKeyColumn(id);

                // Remove the column from the additional columns in the index.
                i.RemoveAdditionalColumn(id);

                if (!i.KeyColumns.Any())
                {
                    // Index is empty so its no use to us anymore, get us to remove it.
                    deleteList.Add(i);
                }
            }

            // Remove all the dead indexes.
            foreach (var i in deleteList)
            {
                _indexMetadata.Remove(i);
            }
        }

        private void renameColumn(string oldName, string newName)
        {
            // Renames only the first column with the old name, but every index gets the rename, so
            // index entries follow the column.
            var 
            column = _columnMetadata.FirstOrDefault(c => c.Name == oldName);
            if (column != null)
            {
                column.RenameTo(newName);
            }

            foreach (var index in _indexMetadata)
            {
                index.RenameColumn(oldName, newName);
            }
        }

        private static ConfigTableColumnMetadata columnMetadataFromElem(XElement columnElem)
        {
            ConfigTableColumnMetadata columnMetadata = null;

            if (columnElem != null)
            {
                string outputParamId = columnElem.GetAttributeStringValue("outputParamId", null);
                string name = columnElem.GetAttributeStringValue("name", null);
                // A missing or empty name attribute produces null, and FromXml drops that entry.
                if (!string.IsNullOrEmpty(name))
                {
                    columnMetadata = new ConfigTableColumnMetadata(name, outputParamId);

                    XElement autocompleteListElem = columnElem.Element(XName.Get("autocompleteList"));
                    if (autocompleteListElem != null)
                    {
                        // Its either an autocolumn computed, of value list or a dynamic list.
                        columnMetadata.IsColumnAutocomplete = true;

                        // The type text is converted with None passed as the default;
                        // IsColumnAutocomplete stays true whatever type results, because only the
                        // element's presence sets it.
                        string autocompleteListTypeString = autocompleteListElem.GetAttributeStringValue("type", null);
                        columnMetadata.AutocompleteListType = autocompleteListTypeString.ToEnumValue<AutocompleteListType>(AutocompleteListType.None, true);

                        if (columnMetadata.AutocompleteListType == AutocompleteListType.Actual)
                        {
                            // For a named list, the element's text is the list name and the
                            // display settings come from its attributes.
                            columnMetadata.AutocompleteListName = autocompleteListElem.Value;
                            columnMetadata.DisplayColumnName = autocompleteListElem.GetAttributeStringValue("displayColumnName", null);
                            columnMetadata.MultiColumn = autocompleteListElem.GetAttributeBoolValue("multiColumn", false);
                            columnMetadata.ExcludeValueColumn = autocompleteListElem.GetAttributeBoolValue("excludeValueColumn", false);
                        }
                        else if (columnMetadata.AutocompleteListType == AutocompleteListType.AdHoc)
                        {
                            // For an inline list, each value child contributes its text, in
                            // document order.
                            var valueElems = autocompleteListElem.Elements(XName.Get("value"));
                            columnMetadata.SetAutocompleteListValues(valueElems.Select(e => e.Value).ToArray());
                        }

                        // Read for every list type, not only for named lists.
                        columnMetadata.Constrained = autocompleteListElem.GetAttributeBoolValue("constrained", false);
                    }

                    // Missing visibility attributes default to false.
                    columnMetadata.IsVisualColumn = columnElem.GetAttributeBoolValue("isVisualColumn", false);
                    columnMetadata.IsHiddenColumn = columnElem.GetAttributeBoolValue("isHidden", false);
                    float colWidth;
                    // A missing width leaves the string null, so TryParse fails and ColumnWidth
                    // stays null; "120.5" yields 120.5.
                    string colWidthString = columnElem.GetAttributeStringValue("width", null);
                    // The parse uses the invariant culture, matching how the width is written.
                    if (float.TryParse(colWidthString, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out colWidth))
                    {
                        columnMetadata.ColumnWidth = colWidth;
                    }
                }
            }

            return columnMetadata;
        }

        private static XElement columnMetadataToElem(ConfigTableColumnMetadata columnMetadata)
        {
            // The list element is always built but attached only when the type is not None.
            // IsColumnAutocomplete itself is never written, so a column marked autocomplete with
            // type None reads back as not autocomplete.
            XElement autocompleteListElem = new XElement(XName.Get("autocompleteList"));
            autocompleteListElem.SetAttributeValue(XName.Get("type"), columnMetadata.AutocompleteListType.ToStringValue());

            if (columnMetadata.AutocompleteListType == AutocompleteListType.Actual)
            {
                autocompleteListElem.Value = columnMetadata.AutocompleteListName;
                autocompleteListElem.SetAttributeValue("displayColumnName", columnMetadata.DisplayColumnName);
                autocompleteListElem.SetAttributeValue("multiColumn", columnMetadata.MultiColumn);
                autocompleteListElem.SetAttributeValue("excludeValueColumn", columnMetadata.ExcludeValueColumn);
            }
            else if (columnMetadata.AutocompleteListType == AutocompleteListType.AdHoc)
            {
                var values = columnMetadata.GetAutocompleteListValues();
                if (values != null)
                {
                    var valueElems = values.Select(v => new XElement(XName.Get("value"), v));
                    autocompleteListElem.Add(valueElems.ToArray());
                }
            }

            autocompleteListElem.SetAttributeValue("constrained", columnMetadata.Constrained);

            XElement columnElem = new XElement(XName.Get("column"));
            // SetAttributeValue with a null value writes no attribute, so a null id, display
            // column name or width is left out, and FromXml reads each of them back as null.
            columnElem.SetAttributeValue(XName.Get("outputParamId"), columnMetadata.OutputParamId);
            columnElem.SetAttributeValue(XName.Get("name"), columnMetadata.Name);
            if (columnMetadata.AutocompleteListType != AutocompleteListType.None)
            {
                columnElem.Add(autocompleteListElem);
            }

            columnElem.SetAttributeValue(XName.Get("isVisualColumn"), columnMetadata.IsVisualColumn);
            columnElem.SetAttributeValue(XName.Get("isHidden"), columnMetadata.IsHiddenColumn);
            columnElem.SetAttributeValue(XName.Get("width"), columnMetadata.ColumnWidth);

            return columnElem;
        }

        private static ConfigTableIndexMetadata indexMetadataFromElem(XElement indexElem)
        {
            ConfigTableIndexMetadata indexMetadata = null;

            if (indexElem != null)
            {
                // An index is created even when it lists no columns, so indexes without key
                // columns survive loading.
                indexMetadata = new ConfigTableIndexMetadata();

                indexMetadata.IsClustered = indexElem.GetAttributeBoolValue("isClustered", false);

                // Children of every keyColumns element are gathered, so several keyColumns groups
                // merge into one list; entries without a name are skipped by AddKeyColumn.
                var keyColumnElems = indexElem.Elements("keyColumns").Elements("column");
                foreach (var keyColumnElem in keyColumnElems)
                {
                    indexMetadata.AddKeyColumn(keyColumnElem.GetAttributeStringValue("name", null));
                }

                var additionalColumnElems = indexElem.Elements("additionalColumns").Elements("column");
                foreach (var additionalColumnElem in additionalColumnElems)
                {
                    indexMetadata.AddAdditionalColumn(additionalColumnElem.GetAttributeStringValue("name", null));
                }
            }

            return indexMetadata;
        }

        private static XElement indexMetadataToElem(ConfigTableIndexMetadata indexMetadata)
        {
            XElement indexElem = new XElement(XName.Get("index"));
                
            XElement keyColumnsElem = new XElement(XName.Get("keyColumns"));
            XElement additionalColumnsElem = new XElement(XName.Get("additionalColumns"));

            // isClustered is written only when true; a missing attribute reads back as false, so
            // the flag survives a round trip.
            if (indexMetadata.IsClustered)
            {
                indexElem.SetAttributeValue(XName.Get("isClustered"), indexMetadata.IsClustered);
            }

            foreach (var keyColumn in indexMetadata.KeyColumns)
            {
                keyColumnsElem.Add(new XElement(XName.Get("column"), new XAttribute(XName.Get("name"), keyColumn)));
            }

            foreach (var additionalColumn in indexMetadata.AdditionalColumns)
            {
                additionalColumnsElem.Add(new XElement(XName.Get("column"), new XAttribute(XName.Get("name"), additionalColumn)));
            }

            // Both lists are always written, empty or not, keeping the shape that
            // indexMetadataFromElem reads.
            indexElem.Add(keyColumnsElem);
            indexElem.Add(additionalColumnsElem);

            return indexElem;
        }

    }
}
