/*
 * Normalizes CT_PriceExt column values during publish. The constructor receives the
 * price-extension column names, Initialize looks them up in CT_Property, and ValidateField
 * converts each non-key column value to boolean or number text according to the property found.
 * Unknown columns are left free form. A call must pass a PriceExtFieldData as otherData for any
 * conversion to happen.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Diagnostics;
using System.Linq;
using Renlerio.Common.DataAccess;
using Renlerio.Common.Utility;
using Renlerio.Core.Utility.Collections;
using Renlerio.Core.Mpc.DataAccess;

namespace Renlerio.MPC.Utilities.Publish.Support
{
    internal sealed class PriceExtFieldValidator : MpcTableFieldValidatorBase
    {
        /// <summary>
        /// Read only by Initialize. It may be null or empty, in which case nothing is looked up.
        /// </summary>
        private readonly List<string> _priceExtColumns;
        private CaseInsensitiveDictionary<PropInfo> _propInfos;

        public PriceExtFieldValidator(List<string> priceExtColumns)
        {
            _priceExtColumns = priceExtColumns;
        }

        public override void Initialize(MpcContext pubContext)
        {
            _propInfos = getPropertyInfos(pubContext.QueryEngine, _priceExtColumns);
        }
        
        public override string ValidateField(IDataReader dr, string targetFieldName, string sourceValue, object otherData, out string validateMessage, out string dataType)
        {
            dataType = null;

            validateMessage = null;
            var priceExtData = otherData as PriceExtFieldData;
            if (priceExtData == null || PublishUtil.IsPriceExtKeyColumnName(priceExtData.ColumnName))
            {
                // This wasn't a CT_PriceExt Update call, OR it was, but the column is a key column
                return sourceValue;
            }

            // Doubled braces are literal, so list Retail, category C1, option O2 and column Cost
            // give "{ [Retail] C1.O2: Cost }".
            validateMessage = $"{{ [{priceExtData.PriceListName}] {priceExtData.CatId}.{priceExtData.OptionId}: {priceExtData.ColumnName} }}";
            
            string retval;
            if (string.IsNullOrEmpty(sourceValue))
            {
                // NULL & empty strings are stored as NULL
                retval = null;
            }
            else if (_propInfos.TryGetValue(priceExtData.ColumnName, out var propInfo))
            {
                // The data type is CT_Property.TypeData. Only "Boolean" takes the boolean path;
                // any other type, including a null one, is formatted as a number with the
                // property's Format.
                dataType = propInfo.DataType;
                retval = dataType == "Boolean" ? 
                    BooleanFieldValidatorUtil.Conv(sourceValue) :
                    NumberFieldValidatorUtil.Conv(sourceValue, propInfo.Format);
            }
            else
            {
                // Columns not found are free form, and are essentially left as is.
                retval = sourceValue;
            }

            return retval;
        }

        [DebuggerDisplay("{PropId} : {DataType} / {Format}")]
        private sealed class PropInfo
        {
            public string PropId { get; set; }
            public string DataType { get; set; }
            public string Format { get; set; }
        }

        private static CaseInsensitiveDictionary<PropInfo> getPropertyInfos(MpcQuery mpcQuery, List<string> priceExtColumns)
        {
            var propInfos = new CaseInsensitiveDictionary<PropInfo>();

            // A null or empty list skips the query, so the dictionary stays empty and every
            // non-key column is treated as free form.
            if (priceExtColumns != null && priceExtColumns.Count > 0)
            {
                VoidDataReaderCallback<CaseInsensitiveDictionary<PropInfo>> actionMethod = (dr, dic) =>
                {
                    while (dr.Read())
                    {
                        // TypeData and Format may be NULL in the table, and they are stored as
                        // null.
                        var propInfo = new PropInfo { PropId = dr.GetString(0), DataType = dr.IsDBNull(1) ? null : dr.GetString(1), Format = dr.IsDBNull(2) ? null : dr.GetString(2) };
                        dic.Add(propInfo.PropId, propInfo);
                    }
                };

                // Make sure to ignore TypeData="Text" properties - they're the only one that 'gets away'
                // with being an invalid format... all others will be formatted as numeric/boolean
                using (var propCmd = new OleDbCommand(
                    $"SELECT PropId, TypeData, Format FROM CT_Property WHERE PublishSetID = {0} AND TypeData <> 'Text' " +
                    $"AND PropID IN ({string.Join(",", priceExtColumns.Select(p => "'" + (p ?? string.Empty).Replace("'", "''") + "'"))}) "))
                {
                    // The command text quotes each column name and doubles any single quote, so
                    // a'b becomes 'a''b' and a null name becomes ''. The {0} hole inserts the
                    // literal 0 as the PublishSetID filter.
                    mpcQuery.GetData(propCmd, propInfos, actionMethod);
                }
            }

            return propInfos;
        }

        internal sealed class PriceExtFieldData
        {
            public string PriceListName { get; set; }   // For diag purposes only
            public string CatId { get; set; }
            public string OptionId { get; set; }
            public string ColumnName { get; set; }
        }
    }
}
