namespace Renlerio.TableDesigner.Support.Model
{
    /// <summary>
    /// Restricts the rows shown of a table to those whose field holds the value; with
    /// <see cref="CanBeAll"/>, rows holding "All" match as well.
    /// </summary>
    public sealed class TableViewFilter
    {
        public TableViewFilter(string fieldName, string valueText, bool canBeAll = false)
        {
            FieldName = fieldName;
            ValueText = valueText;
            CanBeAll = canBeAll;
        }

        public string FieldName { get; private set; }
        public string ValueText { get; private set; }
        public bool CanBeAll { get; private set; }
    }
}
