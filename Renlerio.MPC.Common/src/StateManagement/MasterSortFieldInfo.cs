/*
 * Stores a sort field's name, direction and property kind as read-only values, set once by an
 * internal constructor.
 */
namespace Renlerio.MPC.Common.StateManagement
{
  public class MasterSortFieldInfo
  {
    internal readonly Renlerio.Common.Configurator.OptionSortOrderProperty FieldType;
    internal readonly string FieldName;
    internal readonly Renlerio.Common.Configurator.OptionSortDirection SortDirection;
    /// <summary>
    /// Parameter order is name, direction, type, not the order the fields are declared in.
    /// </summary>
    internal MasterSortFieldInfo(string fieldName, Renlerio.Common.Configurator.OptionSortDirection sortDirection, Renlerio.Common.Configurator.OptionSortOrderProperty fieldType)
    {
      this.FieldName = fieldName;
      this.SortDirection = sortDirection;
      this.FieldType = fieldType;
    }
  }
}
