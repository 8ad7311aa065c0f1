/*
 * Reduces an eCon collection document to a single dynamic query cache item. It returns a single
 * value when one column is requested, a single row when several are, and a default when the
 * document has no usable record. Only the first Record element in the eCon namespace is read, and
 * any further records are ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using eCon.Base;
using Renlerio.DataSource.Client;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.Utility;

namespace Renlerio.MPC.Common.Integration.DataSource
{
    public class QueryCacheItemBridge : DataSourceBridge
    {
        public QueryCacheItemBridge(IReadOnlyList<string> columnNames) : base(columnNames) { }

        public IDynamicQueryCacheItem TransformToQueryCacheItem(XDocument econCollectionXml, object defaultValue = null)
        {
            var eConCollectionElement = econCollectionXml?.Root;

            if (eConCollectionElement == null)
            {
                return getDefaultCacheItem(defaultValue);
            }

            return getSingleCacheItem(eConCollectionElement, defaultValue);
        }

        private IDynamicQueryCacheItem getSingleCacheItem(XElement eConCollectionElement, object defaultValue)
        {
            var resultRecord = eConCollectionElement.Element(EConNameSpace + RecordName);
            var resultRecordFields = resultRecord?.Elements().ToList();

            // A missing Record element or an empty column list falls back to the default instead
            // of producing an empty row.
            if (resultRecordFields == null || ColumnNames.Count == 0)
                return getDefaultCacheItem(defaultValue);
            if (ColumnNames.Count == 1)
            {
                return new QueryCacheItem_SingleValue(ColumnNames[0], GetFieldValue(resultRecordFields[0]));
            }
            var resultRows = new QueryCacheItem_SingleRow(ColumnNames.Count);

            // Fields are matched to columns by position, so the field order in the record must
            // follow ColumnNames.
            for (var i = 0; i < ColumnNames.Count; i++)
            {
                var resultField = resultRecordFields[i];
                resultRows.SetColumnValue(i, ColumnNames[i], GetFieldValue(resultField));
            }

            return resultRows;
        }

        private IDynamicQueryCacheItem getDefaultCacheItem(object defaultValue)
        {
            // With no default, the shared QueryCacheItem_Null.Value is returned; otherwise the
            // default is wrapped as a single value with a null name.
            return defaultValue == null ? QueryCacheItem_Null.Value : new QueryCacheItem_SingleValue(null, defaultValue);
        }
    }
}
