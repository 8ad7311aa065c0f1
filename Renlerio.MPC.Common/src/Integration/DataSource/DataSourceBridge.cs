/*
 * Holds what the bridges between column-name lists and eCon data-source XML share: building the
 * Select request for a raw query and reading one returned field. The column names given to the
 * constructor fix both the columns requested and the order, by position, in which derived classes
 * read fields back.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using eCon.Base;
using Renlerio.DataSource.Client;

namespace Renlerio.MPC.Common.Integration.DataSource
{
    public class DataSourceBridge
    {
        protected readonly IReadOnlyList<string> ColumnNames;
        protected const string RecordName = "Record";

        protected readonly XName Nil = "{http://www.w3.org/2001/XMLSchema-instance}nil";
        protected readonly XNamespace EConNameSpace = "http://www.e-consolutions.com/webservices/";

        public DataSourceBridge(IReadOnlyList<string> columnNames)
        {
            ColumnNames = columnNames;
        }

        /// <summary>
        /// The request carries three values: QueryType set to Script, the column layout as XML for
        /// a table named Record with one column per name in ColumnNames order, and the raw query
        /// text itself.
        /// </summary>
        public MethodData GetRawQueryMethodData(string rawQueryText)
        {
            var dsQuery = new DataSourceQuery { Table = RecordName, Columns = getDataSourceColumns() };

            var dsInputValues = new[]
            {
                new MethodDataValue{Name = "QueryType", Value = "Script"},
                new MethodDataValue{Name = "Query", Type = "Xml", Value = dsQuery.ToXml()},
                new MethodDataValue{Name = "Text", Value = rawQueryText}
            };

            return new MethodData
            {
                Name = "Select",
                Values = dsInputValues
            };
        }

        /// <summary>
        /// A field marked xsi:nil="true" gives null, so a missing value stays distinct from an
        /// empty string; any other field goes through EConConvert.FromXmlString.
        /// </summary>
        protected string GetFieldValue(XElement field)
        {
            if (((string)field.Attribute(Nil)) == "true") return null;
            return EConConvert.FromXmlString(field.Value);
        }

        private DataSourceColumn[] getDataSourceColumns()
        {
            var result = new DataSourceColumn[ColumnNames.Count];

            for (var i = 0; i < result.Length; i++)
            {
                result[i] = new DataSourceColumn { Name = ColumnNames[i] };
            }

            return result;
        }
    }
}
