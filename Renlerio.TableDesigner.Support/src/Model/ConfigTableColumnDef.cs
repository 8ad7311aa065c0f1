using System;
using Renlerio.TableDesigner.Support.Util;

namespace Renlerio.TableDesigner.Support.Model
{
    /// <summary>
    /// One column of a design table. Name, data type and index flag are change-tracked against the
    /// values the column had when it was read (or last saved, see <see cref="SetCurrent"/>), so a
    /// schema update can tell new, renamed, retyped, re-indexed and deleted columns apart.
    /// </summary>
    public class ConfigTableColumnDef
    {
        private readonly ChangeTrackedValue<string> _name;
        private readonly ChangeTrackedValue<ConfigDataType> _dataType;
        private readonly ChangeTrackedValue<bool> _isIndex;

        protected ConfigTableColumnDef(ConfigTableType tableType, string name, ConfigDataType dataType, bool isNew, bool isIndex, bool isReadOnly, bool isPrimaryKey, float? width, bool isFilterable)
        {
            TableType = tableType;
            _name = new ChangeTrackedValue<string>(name);
            _dataType = new ChangeTrackedValue<ConfigDataType>(dataType);
            _isIndex = new ChangeTrackedValue<bool>(isIndex);
            IsNew = isNew;
            IsReadOnly = isReadOnly;
            IsPrimaryKey = isPrimaryKey;
            IsFilterable = isFilterable;
            Width = width;
            SpecialColumn = SpecialColumnFlags.None;
            InternalPermissions = ColumnPermissionsAllowed.All;
        }

        /// <summary>A column that already exists in the table.</summary>
        public static ConfigTableColumnDef GetForExisting(ConfigTableType tableType, string name, ConfigDataType dataType, bool isIndex = false, bool isReadOnly = false, bool isPrimaryKey = false, float? width = null, bool isFilterable = false)
        {
            return new ConfigTableColumnDef(tableType, name, dataType, false, isIndex, isReadOnly, isPrimaryKey, width, isFilterable);
        }

        /// <summary>A column still to be added to the table.</summary>
        public static ConfigTableColumnDef GetForNew(ConfigTableType tableType, string name, ConfigDataType dataType, bool isIndex = false, bool isReadOnly = false, bool isPrimaryKey = false, float? width = null)
        {
            return new ConfigTableColumnDef(tableType, name, dataType, true, isIndex, isReadOnly, isPrimaryKey, width, false);
        }

        /// <summary>A column still to be added to the given table, decorated as that table decorates its columns.</summary>
        internal static ConfigTableColumnDef GetForNew(DesignableTableBase table, string name, ConfigDataType dataType)
        {
            var columnDef = GetForNew(table.TableType, name, dataType);
            table.PostDecorateColumnDef(columnDef);
            return columnDef;
        }

        public ConfigTableType TableType { get; private set; }

        public string Name { get { return _name.CurrentValue; } set { _name.CurrentValue = value; } }
        /// <summary>The name the column has in the database (before any pending rename).</summary>
        public string InitialName { get { return _name.InitialValue; } }
        public string OriginalName { get { return InitialName; } }

        public ConfigDataType DataType { get { return _dataType.CurrentValue; } set { _dataType.CurrentValue = value; } }
        public ConfigDataType InitialDataType { get { return _dataType.InitialValue; } }

        public bool IsIndex { get { return _isIndex.CurrentValue; } set { _isIndex.CurrentValue = value; } }

        public bool IsNew { get; private set; }
        public bool IsMarkedForDeletion { get; set; }
        public bool IsReadOnly { get; set; }
        public bool IsPrimaryKey { get; set; }
        public bool IsFilterable { get; set; }
        public bool IsHidden { get; set; }
        public bool IsVisual { get; set; }
        public float? Width { get; set; }
        public SpecialColumnFlags SpecialColumn { get; set; }
        internal ColumnPermissionsAllowed InternalPermissions { get; set; }

        /// <summary>How existing values are rewritten when the type change turns them into text.</summary>
        public DataTypeConversionFormat DataTypeConversionFormat { get; set; }

        /// <summary>Case-only renames count: the database column must be renamed for them too.</summary>
        public bool IsRenamed { get { return !IsNew && !string.Equals(InitialName, Name, StringComparison.Ordinal); } }
        public bool IsTypeChanged { get { return !IsNew && _dataType.IsChanged; } }
        public bool IsIndexChanged { get { return !IsNew && _isIndex.IsChanged; } }

        public bool HasAnyChange { get { return IsNew || IsMarkedForDeletion || IsRenamed || IsTypeChanged || IsIndexChanged; } }

        /// <summary>
        /// Takes the current values as saved: the column is no longer new and has no pending change.
        /// </summary>
        public void SetCurrent()
        {
            _name.SetCurrent();
            _dataType.SetCurrent();
            _isIndex.SetCurrent();
            IsNew = false;
            DataTypeConversionFormat = DataTypeConversionFormat.None;
        }

        /// <summary>Free text about the column, shown to the designer.</summary>
        public string Description { get; set; }

        /// <summary>
        /// Checks the column before it is written: a valid name, a known data type and, unless
        /// <paramref name="ignoreDescription"/>, a description that fits its 255-character field.
        /// A column marked for deletion is not checked.
        /// </summary>
        public void Validate(bool ignoreDescription)
        {
            if (IsMarkedForDeletion) return;

            NameValidator.ValidateColumnName(Name);

            if (!Enum.IsDefined(typeof(ConfigDataType), DataType))
                throw new InvalidOperationException(string.Format("Column \"{0}\" has an unknown data type ({1}).", Name, (int)DataType));
            if (!ignoreDescription && Description != null && Description.Length > 255)
                throw new InvalidOperationException(string.Format("The description of column \"{0}\" is longer than 255 characters.", Name));
        }

        public override string ToString()
        {
            return string.Format("[{0}] {1}", Name, DataType);
        }
    }
}
