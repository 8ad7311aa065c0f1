using System.Linq;
using System.Xml.Linq;

namespace Renlerio.DataSource.Client
{
    /// <summary> A column that a data-source query selects. </summary>
    public class DataSourceColumn
    {
        public string Name { get; set; }
    }

    /// <summary>
    /// A data-source query: the table (record name) and its columns, sent to the data-source
    /// service as the XML of <see cref="ToXml"/>.
    /// </summary>
    public class DataSourceQuery
    {
        public string Table { get; set; }
        public DataSourceColumn[] Columns { get; set; }

        /// <summary> E.g. &lt;Query Table="Record"&gt;&lt;Column Name="Id" /&gt;&lt;/Query&gt;. </summary>
        public string ToXml() =>
            new XElement("Query",
                new XAttribute("Table", Table ?? string.Empty),
                (Columns ?? new DataSourceColumn[0]).Select(c => new XElement("Column", new XAttribute("Name", c.Name ?? string.Empty))))
            .ToString(SaveOptions.DisableFormatting);
    }

    /// <summary> A named value of a data-source method call; Type names its format (e.g. Xml) when it is not plain text. </summary>
    public class MethodDataValue
    {
        public string Name { get; set; }
        public string Type { get; set; }
        public string Value { get; set; }
    }

    /// <summary> A call of a data-source service method (e.g. Select) with its values. </summary>
    public class MethodData
    {
        public string Name { get; set; }
        public MethodDataValue[] Values { get; set; }
    }
}
