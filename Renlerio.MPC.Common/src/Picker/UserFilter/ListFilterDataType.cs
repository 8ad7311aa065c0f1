namespace Renlerio.MPC.Common.Picker.UserFilter{
    using System;
   
    
    /// <summary>
    /// Filtering operator types for use in user filters (do NOT alter or re-order these enumeration items, else you will break serialization compatibility)
    /// </summary>
    internal enum ListFilterDataType
    {
        /// <summary>
        /// Several column kinds map to each type, so a new column kind needs an existing type.
        /// </summary>
        Text, //Includes Picklist, InputHelper, and LookupColumn
        Number, //Includes IntegerColumn, MoneyColumn, DoubleColumn
        Boolean, //Includes CheckboxColumn
        DateTime //Includes DateColumn, DateTimeColumn
    }
}
