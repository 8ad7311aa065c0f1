/*
 * Checks that SimpleQuery objects turn into CRM FetchXML text: paging attributes on fetch, the
 * entity name, selected columns, filters with their conditions, and sort orders. Each query is
 * built directly, and the generated text is parsed back with XElement so that single attributes
 * can be asserted.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Renlerio.MPC.Common.Integration.MSCrm;
using Renlerio.MPC.Common.Integration.Query;
using Xunit;

namespace Renlerio.MPC.Common.Tests
{
    public class FetchXmlTests
    {
        [Fact]
        public void SimpleQueryBecomesFetchXml()
        {
            var filter = new Filter(LogicalOperator.And, new[]
            {
                new Condition("account@statecode", BaseValueType.Decimal, ConditionOperator.Equal, 0),
                new Condition("account@name", BaseValueType.String, ConditionOperator.Contains, "Box"),
                // A condition without a value is left out.
                new Condition("account@city", BaseValueType.String, ConditionOperator.Equal),
            });
            var query = new SimpleQuery("account", new[] { new Column("name", BaseValueType.String, false) }, filter,
                new[] { new Order("account@name", Order.OrderDirection.Descending) }, 2, 50, null);

            var fetch = XElement.Parse(SimpleQueryToFetchXmlUtility.BuildFetchXmlText(query));

            // Page 2 and count 50 come straight from the SimpleQuery's paging arguments.
            Assert.Equal("2", (string)fetch.Attribute("page"));
            Assert.Equal("50", (string)fetch.Attribute("count"));
            var entity = fetch.Element("entity");
            Assert.Equal("account", (string)entity.Attribute("name"));
            Assert.Equal("name", (string)entity.Element("attribute").Attribute("name"));
            var conditions = entity.Element("filter").Elements("condition").ToArray();
            Assert.Equal("and", (string)entity.Element("filter").Attribute("type"));
            Assert.Equal(2, conditions.Length);
            // The @ in account@statecode is dropped, giving accountstatecode, and Equal is written
            // as eq.
            Assert.Equal(new[] { "accountstatecode", "eq", "0" }, new[] { (string)conditions[0].Attribute("attribute"), (string)conditions[0].Attribute("operator"), (string)conditions[0].Attribute("value") });
            // Contains becomes like, with the text wrapped in % on both sides.
            Assert.Equal(new[] { "like", "%Box%" }, new[] { (string)conditions[1].Attribute("operator"), (string)conditions[1].Attribute("value") });
            Assert.Equal("true", (string)entity.Element("order").Attribute("descending"));
        }

        [Fact]
        public void DateOnlyOperatorsCoverWholeDays()
        {
            // Midnight UTC, so the On range ends at midnight of the following day.
            var day = new DateTime(2024, 3, 5, 0, 0, 0, DateTimeKind.Utc);
            var query = new SimpleQuery("quote", new Column[0],
                new Filter(LogicalOperator.Or, new Condition("createdon", BaseValueType.DateTime, ConditionOperator.On, day)),
                new Order[0], 1, 10, "cookie");

            var fetch = XElement.Parse(SimpleQueryToFetchXmlUtility.BuildFetchXmlText(query));

            // The last SimpleQuery argument is passed through as the paging-cookie attribute.
            Assert.Equal("cookie", (string)fetch.Attribute("paging-cookie"));
            // On is not written as one condition but as a nested and-filter inside the outer
            // or-filter.
            var onFilter = fetch.Element("entity").Element("filter").Element("filter");
            Assert.Equal("and", (string)onFilter.Attribute("type"));
            var bounds = onFilter.Elements("condition").Select(c => (string)c.Attribute("operator") + " " + (string)c.Attribute("value"));
            // The lower bound is inclusive (ge) and the upper exclusive (lt), so the whole day is
            // covered and nothing of the next.
            Assert.Equal(new[] { "ge 2024-03-05T00:00:00Z", "lt 2024-03-06T00:00:00Z" }, bounds);
        }
    }
}
