/*
 * Converts an eCon collection document into a DataTable of string columns for showing query test
 * results. TransformEConCollectionXmlToDataTable first builds one column per name in ColumnNames,
 * then adds one row per record element, stopping at an optional result limit. Errors are not
 * thrown to the caller. A cancellation or any other exception is recorded in the returned result's
 * Status and Messages, and rows already added stay in Data.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Renlerio.Core.Utility;
using Renlerio.DataSource.Client;
using eCon.Base;
using System.Runtime.CompilerServices;

namespace Renlerio.MPC.Common.Integration.DataSource
{
    // Purpose:  To bridge the existing evaluation test data structure and eCon transform communication structure.
    public class DataTableBridge : DataSourceBridge
    {
        /// <summary>
        /// Copied from the argument on every transform call so transformData can read it; null
        /// means no limit.
        /// </summary>
        private int? _resultLimit;

        public DataTableBridge(IReadOnlyList<string> columnNames) : base(columnNames)
        {
        }

        public DataTableTransformResult TransformEConCollectionXmlToDataTable(XDocument eConCollectionXml, int? resultLimit = null)
        {
            _resultLimit = resultLimit;

            var finalResult = new DataTableTransformResult();

            try
            {
                // Columns must exist before transformData assigns values by index. A duplicate
                // name throws here and comes back as an Error status with no rows.
                transformColumns(finalResult.Data);

                transformData(eConCollectionXml, finalResult);

                finalResult.Status = TransformStatus.Successful;
            }
            catch (TaskCanceledException)
            {
                finalResult.Status = TransformStatus.Cancelled;
                finalResult.Messages += "Query was cancelled by user." + Environment.NewLine + Environment.NewLine;
            }
            catch (Exception ex)
            {
                finalResult.Status = TransformStatus.Error;
                finalResult.Messages += "Error: " + Environment.NewLine + ex.Message + Environment.NewLine + Environment.NewLine;
            }

            return finalResult;
        }

        private void transformData(XDocument queryResult, DataTableTransformResult transformResult)
        {
            XElement root = queryResult.Root;

            if (root == null) return;

            foreach (var record in root.Elements())
            {
                // The check runs before a row is added, so at most resultLimit rows are kept. With
                // a limit of 2 and 5 records, records 1 and 2 are added, and the third triggers
                // the message and stops the loop. A limit of 0 keeps no rows and adds the message
                // if any record exists.
                if (_resultLimit.HasValue && transformResult.Data.Rows.Count == _resultLimit.Value)
                {
                    transformResult.Messages += $"Query test result limit reached; test results are limited to {_resultLimit} records." + Environment.NewLine + Environment.NewLine;
                    break;
                }

                //Add Data
                var tableRow = transformResult.Data.Rows.Add();

                var columnCounter = 0;

                // Fields are placed by position, not by element name, so the nth field of a record
                // fills the nth column in ColumnNames order.
                foreach (var field in record.Elements())
                {
                    if (((string)field.Attribute(Nil)) == "true")
                    {
                        tableRow[columnCounter] = null;
                    }
                    else
                    {
                        tableRow[columnCounter] = EConConvert.FromXmlString(field.Value);
                    }
                    columnCounter++;
                }
            }
        }

        private void transformColumns(DataTable table)
        {
            foreach (var columnHeading in ColumnNames)
            {
                // DataTable column lookup ignores case by default, so names that differ only in
                // case, such as Name and name, are also rejected as duplicates.
                if (table.Columns.Contains(columnHeading))
                {
                    throw new Exception("Duplicate column name detected:  [" + columnHeading + "]; please revise your query to have unique column names.");
                }

                table.Columns.Add(columnHeading, typeof(string));
            }
        }
    }

    public class DataTableTransformResult
    {
        public DataTable Data { get; } = new DataTable();

        public int RecordCount => Data.Rows.Count;
        /// <summary>
        /// Messages starts as null and is only appended to with +=, so it stays null when nothing
        /// was reported.
        /// </summary>
        public string Messages { get; set; }
        public TransformStatus Status { get; set; }
    }
}
