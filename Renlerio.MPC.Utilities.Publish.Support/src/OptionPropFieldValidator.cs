/*
 * Normalizes CT_OptionProp.InitValue during publish. Initialize reads the number-typed properties
 * from CT_Property, and ValidateField rewrites an option's initial value using that property's
 * format when its PropID is among them. Every other field passes through unchanged.
 */
using System;
using System.Data;
using System.Data.OleDb;
using Renlerio.Common.DataAccess;
using Renlerio.Common.Utility;
using Renlerio.Core.Utility.Collections;
using Renlerio.Core.Mpc.DataAccess;

namespace Renlerio.MPC.Utilities.Publish.Support
{
    internal sealed class OptionPropFieldValidator : MpcTableFieldValidatorBase
    {
        private CaseInsensitiveDictionary<MpcAttributeData> _propDataTypes;

        public override void Initialize(MpcContext pubContext)
        {
            _propDataTypes = getPropertyData(pubContext.QueryEngine);
        }
        
        public override string ValidateField(IDataReader dr, string targetFieldName, string sourceValue, object otherData, out string validateMessage, out string dataType)
        {
            string retval = sourceValue;
            dataType = null;

            // Other fields return unchanged, with a null message and a null data type.
            if ("CT_OptionProp.InitValue" != targetFieldName)
            {
                validateMessage = null;
                return retval;
            }

            // The reader must expose OptionID, PropID and CatID columns, and GetOrdinal throws
            // when one of them is missing.
            var optionId = dr.GetString(dr.GetOrdinal("OptionID"));
            var propId = dr.GetString(dr.GetOrdinal("PropID"));
            var catId = dr.GetString(dr.GetOrdinal("CatID"));

            // For category C1, option O2 and property P3 this gives "{ C1.O2: P3 }".
            validateMessage = "{ " + catId + "." + optionId + ": " + propId + " }";

            if (string.IsNullOrEmpty(sourceValue))
            {
                // NULL & empty strings are stored as NULL
                retval = null;
            }
            else if (_propDataTypes.TryGetValue(propId, out var mpcAttrData))
            {
                // Only matched properties get a data type. Conv returns null when the value does
                // not parse, and unmatched properties keep sourceValue.
                dataType = "Number";
                retval = NumberFieldValidatorUtil.Conv(sourceValue, mpcAttrData.Format);
            }

            return retval;
        }

        private static CaseInsensitiveDictionary<MpcAttributeData> getPropertyData(MpcQuery query)
        {
            VoidDataReaderCallback<CaseInsensitiveDictionary<MpcAttributeData>> cb = (dr, list) =>
            {
                while (dr.Read())
                {
                    // Column 0 is the PropID used as the key, and a NULL Format is kept as null
                    // and handed to Conv as it is.
                    var item = new MpcAttributeData
                    {
                        Name = dr.GetString(0),
                        Format = (dr.IsDBNull(1) ? null : dr.GetString(1))
                    };

                    list.Add(item.Name, item);
                }
            };

            var mpcAttrDataList = new CaseInsensitiveDictionary<MpcAttributeData>();
            // Only Number properties whose Source is Constant, Input, Range or List are loaded, so
            // properties with other sources are never converted.
            using (var propCmd =
                new OleDbCommand("SELECT PropID, Format FROM CT_Property WHERE TypeData='Number' AND Source IN ('Constant', 'Input', 'Range', 'List')"))
            {
                query.GetData(propCmd, mpcAttrDataList, cb);
            }

            return mpcAttrDataList;
        }

        private class MpcAttributeData
        {
            public string Name;
            public string Format;
        }
    }
}
