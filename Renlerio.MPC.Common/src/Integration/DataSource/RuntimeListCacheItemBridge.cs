/*
 * Builds a runtime list cache item from an eCon collection document in which each child of the
 * root is a row and its first field is the row id. processEconXml walks the rows once, recording
 * the ids in order and each row's values under its id. TransformToRuntimeListCacheItem then
 * packages those with column definitions read from the metadata XML. JavaScript array text for the
 * data and column names is produced only for the JavaScript transform type and is null otherwise.
 * The collected lists are readonly instance fields that nothing here clears.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using eCon.Base;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Collections;
using Renlerio.MPC.Common.CustomFunctions;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.Utility;
using Renlerio.Common.Utility;

namespace Renlerio.MPC.Common.Integration.DataSource
{
    public class RuntimeListCacheItemBridge : DataSourceBridge
    {
        private readonly XDocument _econCollectionXml;
        private readonly string _metadataXml;
        private readonly string _queryName;

        /// <summary>
        /// Row ids in document order with repeats skipped; passed as rowIds and, when rows have a
        /// single field, used as the JavaScript list.
        /// </summary>
        private readonly List<string> _rowIdValues = new List<string>();
        private readonly List<string[]> _listMultiFieldData = new List<string[]>();
        /// <summary>
        /// Maps each row id to its row of values, and it is also what processEconXml uses to detect
        /// repeated ids.
        /// </summary>
        private readonly CaseInsensitiveDictionary<string[]> _listContents = new CaseInsensitiveDictionary<string[]>();

        public RuntimeListCacheItemBridge(XDocument econCollectionXml, string metadataXml, string queryName, IReadOnlyList<string> columnNames) : base(columnNames)
        {
            _econCollectionXml = econCollectionXml;
            _metadataXml = metadataXml;
            _queryName = queryName;
        }

        public RuntimeListCacheItem TransformToRuntimeListCacheItem(ListTransformType transformType)
        {
            processEconXml();

            var columnNames = ColumnNames.ToArray();
            var rowIds = _rowIdValues.ToArray();
            var dataNames = (transformType == ListTransformType.JavaScript) ? JavascriptWriter.GetArray(columnNames) : null;
            var data = (transformType == ListTransformType.JavaScript) ? buildJsList() : null;
            // Column definitions are built for every transform type, unlike the JavaScript data
            // and names.
            var colDefns = DynamicQueryBase.GetColumnDefns(_metadataXml, columnNames);

            return new RuntimeListCacheItem(data, dataNames, colDefns, _listContents, rowIds, _queryName);
        }

        private string buildJsList()
        {
            string result;

            // An empty list gives the literal []. Rows with several fields produce an array of row
            // arrays; otherwise the list is a flat array of the row ids.
            if (_rowIdValues.Count == 0 && (_listMultiFieldData == null || _listMultiFieldData.Count == 0))
            {
                result = "[]";
            }
            else
            {
                result = (_listMultiFieldData != null && _listMultiFieldData.Count > 0) ?
                    JavascriptWriter.GetComplexArray(_listMultiFieldData)
                    : JavascriptWriter.GetArray(_rowIdValues.ToArray());
            }

            return result;
        }

        private void processEconXml()
        {
            var resultRecord = _econCollectionXml?.Root;

            if (resultRecord == null) return;

            foreach (var element in resultRecord.Elements())
            {
                var fields = element?.Elements().ToList();
                var rowIdValue = getFieldValue(fields[0]);

                // The first record with a given id wins, and later records repeating it are
                // skipped entirely. For example, with columns Id and Name and records (1,A),
                // (2,B), (1,C), the ids are 1 and 2, and id 1 keeps A. With no column names
                // nothing is added to _listContents, so repeated ids are all kept.
                if (_listContents.ContainsKey(rowIdValue))
                {
                    continue;
                }

                if (ColumnNames.Count > 1)
                {
                    processColumns(rowIdValue, fields);
                }
                else if (ColumnNames.Count == 1)
                {
                    // With one column the id is the whole row, so the id maps to a one-element
                    // array holding itself.
                    _listContents.Add(rowIdValue, new[] { rowIdValue });
                }

                _rowIdValues.Add(rowIdValue);
            }
        }

        private void processColumns(string rowIdValue, List<XElement> fields)
        {
            var rowData = new string[ColumnNames.Count];
            // The id already read in processEconXml fills slot 0, so only fields 1 onward are read
            // here, by position in ColumnNames order.
            rowData[0] = rowIdValue;

            for (var i = 1; i < ColumnNames.Count; i++)
            {
                rowData[i] = getFieldValue(fields[i]);
            }

            _listContents.Add(rowIdValue, rowData);
            _listMultiFieldData.Add(rowData);
        }

        /// <summary>
        /// Uses the same nil handling as the base GetFieldValue: xsi:nil="true" becomes null, and
        /// anything else is converted with EConConvert.FromXmlString.
        /// </summary>
        private string getFieldValue(XElement field)
        {
            if (((string)field.Attribute(Nil)) == "true") return null;
            return EConConvert.FromXmlString(field.Value);
        }
    }
}
