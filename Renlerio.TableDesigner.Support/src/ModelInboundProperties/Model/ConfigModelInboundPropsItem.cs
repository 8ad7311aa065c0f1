/*
 * Holds one inbound property row read from a value list indexed by column name; OriginalPropId
 * keeps the id as loaded, while PropId may change until Update copies it across.
 */
using Renlerio.DesignCenter.Common.Data;
using Renlerio.MPC.Common.StateManagement;
using System.Collections.Generic;

namespace Renlerio.TableDesigner.Support.ModelInboundProperties.Model {

    public class ConfigModelInboundPropsItem {

        public ConfigModelInboundPropsItem(IReadOnlyList<object> dbValues, IReadOnlyDictionary<string, int> dbCols) {
            // dbCols maps column name to index in dbValues; a missing name throws
            // KeyNotFoundException, and each cast throws if the stored type differs.
            PropId = (string)dbValues[dbCols["PropID"]];
            IsEnabled = (bool)dbValues[dbCols["IsEnabled"]];
            DataType = PropertyEnumHelper.GetDataType((string)dbValues[dbCols["DataType"]]);
            DefaultValue = DbUtil.GetNullableString(dbValues[dbCols["DefaultValue"]]);
            // Unboxed as int first, since an unbox must match the boxed type exactly, then
            // narrowed to short for the enum cast.
            Nullability = (PropertyNullability)(short)(int)dbValues[dbCols["Nullability"]];
            OriginalPropId = PropId;
        }

        /// <summary>
        /// OriginalPropId stays null here until Update is called.
        /// </summary>
        public ConfigModelInboundPropsItem() { }


        public string PropId { get; set; }
        public bool IsEnabled { get; set; }
        public PropertyDataType DataType { get; set; }
        public string DefaultValue { get; set; }
        public PropertyNullability Nullability { get; set; }
        public string OriginalPropId { get; private set; }

        public void Update() {
            OriginalPropId = PropId;
        }
    }
}
