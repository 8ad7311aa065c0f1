/*
 * Translates a SimpleQuery into a FetchXML string. BuildFetchXmlText writes the paging attributes
 * on the fetch root, then adds under one entity element the attribute elements for the columns,
 * one filter tree for the criteria and the order elements for the sort. The filter tree is built
 * recursively: each Filter becomes a filter element that holds condition elements and nested
 * filters. Any condition or filter left with no usable value returns null and is dropped, so empty
 * filters never reach the output. Date-only operators are rewritten into ge/lt comparisons on
 * whole-day bounds, and getFetchOperator maps the other operators to FetchXML operator names.
 */
#region Namespace Imports

using Renlerio.Common.Utility;
using Renlerio.MPC.Common.Integration.Query;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

#endregion Namespace Imports

namespace Renlerio.MPC.Common.Integration.MSCrm
{
    public static class SimpleQueryToFetchXmlUtility
    {
        /// <summary>
        /// Builds a Fetch XML Query from the specified SimpleQuery.
        /// </summary>
        /// <param name="query">SimpleQuery used as a basis for the Fetch Query.</param>
        /// <returns>XML string that of the Fetch Query prepared from the provided SimpleQuery.</returns>
        public static string BuildFetchXmlText(SimpleQuery query)
        {
            // A null query yields null rather than an empty fetch element.
            if (query == null) return null;

            var rootElement = new XElement("fetch");

            rootElement.Add(new XAttribute("page", query.Page));
            rootElement.Add(new XAttribute("count", query.RecordsPerPage));
            // PagingToken is written only when it is a non-empty string; a token of any other type
            // is ignored, because the as cast gives null.
            if (!string.IsNullOrEmpty(query.PagingToken as string))
            {
                rootElement.Add(new XAttribute("paging-cookie", query.PagingToken));
            }

            var sourceElement = new XElement("entity", new XAttribute("name", query.Source));
            rootElement.Add(sourceElement);

            // Children of entity are always in this order: attributes, then the filter, then
            // orders. Each builder returns an empty list or null for missing input, so a query
            // with only a Source gives a bare entity element.
            var attributeElements = buildAttributeElements(query.Columns);
            foreach (var attributeElement in attributeElements)
            {
                sourceElement.Add(attributeElement);
            }

            // Build the filter element.
            var filterElement = buildFilterElement(query.Criteria);
            if (filterElement != null) sourceElement.Add(filterElement);

            var orderElements = buildOrderElements(query.Sort);
            foreach (var orderElement in orderElements)
            {
                sourceElement.Add(orderElement);
            }

            // Return the fetch query as an XML string.
            return rootElement.ToString();

        }

        /// <summary>
        /// Builds a list of Order Elements from the Sort Expressions in a SimpleQuery's Sort collection
        /// </summary>
        /// <param name="sort">SimpleQuerySort</param>
        /// <returns>List of order XElements</returns>
        private static List<XElement> buildOrderElements(IEnumerable<Order> sort)
        {
            var orderElements = new List<XElement>();

            if (sort == null) return orderElements;

            // Split('@').Last() keeps the text after the last @. A name without @ stays whole, so
            // "title" and "incident@title" both give "title".
            foreach (var sortExpression in sort)
            {
                // Remove the entity name and @ symbol from the column name. The target columns in SimpleQuery's can be of the format
                // "<entityName>@<attributeName>" (e.g. "incident@title"). The target columns in a Fetch XML query do
                // not specify the entity name in the columnd definition. Instead this information is placed in the entity XML element.
                var orderElement = new XElement("order", new XAttribute("attribute", sortExpression.ColumnName.Split('@').Last()));
                // Only a descending sort gets a "descending" attribute; an ascending order carries
                // just the attribute name.
                if (sortExpression.Direction == Order.OrderDirection.Descending)
                {
                    orderElement.Add(new XAttribute("descending", true));
                }

                orderElements.Add(orderElement);
            }

            return orderElements;
        }

        /// <summary>
        /// Builds a list of attribute XElements from the Target Columns of a SimpleQuery
        /// </summary>
        /// <param name="columns">SimpleQueryTargetColumns</param>
        /// <returns>List of attribute xml elements</returns>
        private static List<XElement> buildAttributeElements(IEnumerable<Column> columns)
        {
            var attributeElements = new List<XElement>();

            if (columns == null) return attributeElements;

            foreach (var column in columns)
            {
                // Split keeps everything before the first @, while the sort builder keeps the part
                // after the last @.
                string columnName = column.Name;
                // Picker columns name the attribute before the @ and its source attribute after it
                // (e.g. "primarycontactid@Name"), so the attribute part is kept.
                if (column.Name.Contains("@"))
                    columnName = columnName.Split('@')[0];

                var attributeElement = new XElement("attribute", new XAttribute("name", columnName));

                attributeElements.Add(attributeElement);
            }
            return attributeElements;
        }

        /// <summary>
        /// Builds a filter<'logicalOperator'> root XmlElement from a collection of condition expressions.
        /// If no condition expressions were provided, a null XmlElement is returned.
        /// </summary>
        /// <param name="filter">Query filter</param>
        /// <returns>XmlElement representing the provided filter, or null if no condition expressions were provided</returns>
        private static XElement buildFilterElement(Filter filter)
        {
            if (filter == null) return null;
            // A filter with neither conditions nor sub-filters produces no element at all.
            if(!filter.HasConditions && !filter.HasFilters) return null;

            // The type attribute is the enum name of FilterOperator in lower case, so an operator
            // named Or is written as "or".
            var filterElement = new XElement("filter", new XAttribute("type", filter.FilterOperator.ToString().ToLowerInvariant()));
            bool conditionProcessed = false;

            // Process inner conditions
            if (filter.HasConditions)
            {
                List<XElement> conditionElements = buildConditionElements(filter.Conditions);
                // buildConditionElements already leaves out conditions that have missing values,
                // so this count can be zero even when HasConditions is true.
                if (conditionElements.Count > 0)
                {
                    filterElement.Add(conditionElements);
                    conditionProcessed = true;
                }
            }

            // Process inner filters.
            bool filterProcessed = false;
            if (filter.HasFilters)
            {
                foreach (Filter innerFilter in filter.Filters)
                {
                    // A nested filter that ends up empty returns null and is skipped, rather than
                    // being added as an empty element.
                    var innerFilterElement = buildFilterElement(innerFilter);
                    if (innerFilterElement != null)
                    {
                        filterElement.Add(innerFilterElement);
                        filterProcessed = true;
                    }
                }
            }

            // Returning null when nothing was added lets the parent filter or BuildFetchXmlText
            // leave this level out. For example, a filter whose only condition has an empty value
            // disappears.
            return (conditionProcessed || filterProcessed) ? filterElement : null;
        }

        /// <summary>
        /// Builds a filter XmlElement from a list of condition XmlElements.
        /// </summary>
        /// <param name="filterType">Logical Filter Operator</param>
        /// <param name="conditionElements">Condition XmlElements</param>
        /// <returns>Condition xml</returns>
        private static XElement buildSimpleFilterElement(LogicalOperator filterType, List<XElement> conditionElements)
        {
            // Used only by the two date range builders; an empty or null list yields null.
            if (conditionElements == null || conditionElements.Count < 1) return null;

            XElement filterElement = new XElement("filter", new XAttribute("type", filterType.ToString().ToLowerInvariant()));

            foreach (XElement conditionElement in conditionElements)
            {
                // XElement.Add ignores null content, so a null entry in the list adds nothing.
                filterElement.Add(conditionElement);
            }

            return filterElement;
        }

        /// <summary>
        /// Builds a list of condition XmlElements for a collection of Condition
        /// </summary>
        /// <param name="conditions">SimpleQueryConditions</param>
        /// <returns>List of condition xml elements</returns>
        private static List<XElement> buildConditionElements(IEnumerable<Condition> conditions)
        {
            List<XElement> conditionElements = new List<XElement>();

            if (conditions == null) return conditionElements;

            foreach (Condition criteriaExpression in conditions)
            {
                // Get the two condition filter values (or default to null if the collection is incomplete)
                object[] criteriaValues = criteriaExpression.Values.ToArray();
                string columnName = criteriaExpression.AttributeName.Replace("@", "");  // Replace the @ with nothing. The columns specified in the new sqe column collection begin with the entity name and an @ symbol: i.e. (account@name)

                XElement condition;

                // Date-only operators need DateTime values and become range comparisons; every
                // other operator gets its values as strings from PrepConditionValue.
                if (IsDateOnlyOperator(criteriaExpression.Operator))
                {
                    // A value that is not a DateTime becomes null through the as cast.
                    // buildDateOnlyCondition then returns null, and the condition is dropped.
                    DateTime? date1 = criteriaValues.Length >= 1 ? criteriaValues[0] as DateTime? : null;
                    DateTime? date2 = criteriaValues.Length >= 2 ? criteriaValues[1] as DateTime? : null;

                    condition = buildDateOnlyCondition(columnName, criteriaExpression.Operator, date1, date2);
                }
                else
                {
                    // A missing second value stays null; only Between and NotBetween read value2.
                    string value1 = criteriaValues.Length >= 1 ? PrepConditionValue(criteriaValues[0], criteriaExpression.BaseValueType) : null;
                    string value2 = criteriaValues.Length >= 2 ? PrepConditionValue(criteriaValues[1], criteriaExpression.BaseValueType) : null;

                    condition = buildConditionElement(columnName, criteriaExpression.Operator, value1, value2);
                }

                // Null means the condition could not be built, for example because a value or the
                // second date is missing, and it is skipped without notice.
                if (condition != null) conditionElements.Add(condition);
            }

            return conditionElements;
        }

        /// <summary>
        /// Each date-only operator becomes a comparison against day bounds computed with
        /// AddDays(1), which keeps the input's time of day. For a day D, After becomes x &gt;= D+1,
        /// Before becomes x &lt; D, OnOrAfter becomes x &gt;= D and OnOrBefore becomes x &lt; D+1.
        /// </summary>
        private static XElement buildDateOnlyCondition(string attributeName, ConditionOperator conditionOperator, DateTime? date1, DateTime? date2 = null)
        {
            if (!date1.HasValue)
                return null;

            switch (conditionOperator)
            {
                case ConditionOperator.After:
                    var dateValue = date1.Value.AddDays(1);
                    var aValue = PrepConditionValue(dateValue, BaseValueType.DateTime);
                    return buildConditionElement(attributeName, ConditionOperator.GreaterEqual, aValue);
                case ConditionOperator.Before:
                    var bValue = PrepConditionValue(date1.Value, BaseValueType.DateTime);
                    return buildConditionElement(attributeName, ConditionOperator.LessThan, bValue);
                case ConditionOperator.DateBetween:
                    // A range operator without a second date produces no condition.
                    if (!date2.HasValue) return null;
                    return buildDateBetweenFilter(attributeName, date1.Value, date2.Value);
                case ConditionOperator.DateNotBetween:
                    if (!date2.HasValue) return null;
                    return buildDateNotBetweenFilter(attributeName, date1.Value, date2.Value);
                case ConditionOperator.NotOn:
                    // NotOn and On reuse the range builders with the same day at both ends. So On
                    // D becomes D <= x < D+1, and NotOn D becomes x < D or x >= D+1.
                    return buildDateNotBetweenFilter(attributeName, date1.Value, date1.Value);
                case ConditionOperator.On:
                    return buildDateBetweenFilter(attributeName, date1.Value, date1.Value);
                case ConditionOperator.OnOrAfter:
                    var dValue = PrepConditionValue(date1.Value, BaseValueType.DateTime);
                    return buildConditionElement(attributeName, ConditionOperator.GreaterEqual, dValue);
                case ConditionOperator.OnOrBefore:
                    // dateValue reuses the local declared in the After case, because all switch
                    // sections share one scope.
                    dateValue = date1.Value.AddDays(1);
                    var cValue = PrepConditionValue(dateValue, BaseValueType.DateTime);
                    return buildConditionElement(attributeName, ConditionOperator.LessThan, cValue);
                default: break;
            }

            return null;
        }

        /// <summary>
        /// Builds an or filter of x &lt; date1 or x &gt;= date2 plus one day, so both end days fall
        /// inside the excluded span.
        /// </summary>
        private static XElement buildDateNotBetweenFilter(string attributeName, DateTime date1, DateTime date2)
        {
            if (string.IsNullOrEmpty(attributeName)) return null;

            var value = PrepConditionValue(date1, BaseValueType.DateTime);
            var firstOption = buildConditionElement(attributeName, ConditionOperator.LessThan, value);
            var unitDate = date2.AddDays(1);
            value = PrepConditionValue(unitDate, BaseValueType.DateTime);
            var secondOption = buildConditionElement(attributeName, ConditionOperator.GreaterEqual, value);

            return buildSimpleFilterElement(LogicalOperator.Or, new List<XElement>() { firstOption, secondOption });
        }

        /// <summary>
        /// Builds an and filter of x &gt;= date1 and x &lt; date2 plus one day, so date2's own day
        /// is inside the range.
        /// </summary>
        private static XElement buildDateBetweenFilter(string attributeName, DateTime date1, DateTime date2)
        {
            if (string.IsNullOrEmpty(attributeName)) return null;

            var value = PrepConditionValue(date1, BaseValueType.DateTime);
            var firstOption = buildConditionElement(attributeName, ConditionOperator.GreaterEqual, value);
            var unitDate = date2.AddDays(1);
            value = PrepConditionValue(unitDate, BaseValueType.DateTime);
            var secondOption = buildConditionElement(attributeName, ConditionOperator.LessThan, value);

            return buildSimpleFilterElement(LogicalOperator.And, new List<XElement>() { firstOption, secondOption });
        }

        /// <summary>
        /// buildConditionElements uses this list to route conditions. None of these operators is
        /// ever passed straight to getFetchOperator, which has no mapping for them.
        /// </summary>
        public static bool IsDateOnlyOperator(ConditionOperator conditionOperator)
        {
            switch (conditionOperator)
            {
                case ConditionOperator.After:
                case ConditionOperator.Before:
                case ConditionOperator.DateBetween:
                case ConditionOperator.DateNotBetween:
                case ConditionOperator.NotOn:
                case ConditionOperator.On:
                case ConditionOperator.OnOrAfter:
                case ConditionOperator.OnOrBefore:
                    return true;
                default:
                    return false;
            }
        }

        private static XElement buildConditionElement(string attributeName, ConditionOperator conditionOperator, string value1, string value2 = null)
        {
            var conditionElement = new XElement("condition");
            conditionElement.Add(new XAttribute("attribute", attributeName));
            // getFetchOperator runs before the value switch, so an operator it cannot map throws
            // ArgumentOutOfRangeException here instead of returning null.
            conditionElement.Add(new XAttribute("operator", getFetchOperator(conditionOperator)));

            // Add the value attribute(s).
            switch (conditionOperator)
            {
                case ConditionOperator.Between:
                case ConditionOperator.NotBetween:
                    // Between and NotBetween need both values, and write them as two child value
                    // elements instead of a value attribute.
                    if (string.IsNullOrEmpty(value1) || string.IsNullOrEmpty(value2))
                    {
                        conditionElement = null;
                    }
                    else
                    {
                        conditionElement.Add(new XElement("value", value1));
                        conditionElement.Add(new XElement("value", value2));
                    }
                    break;
                case ConditionOperator.BeginsWith:
                    if (string.IsNullOrEmpty(value1))
                    {
                        conditionElement = null;
                    }
                    else
                    {
                        // For "abc" the like pattern becomes "abc%".
                        value1 = value1 + "%";
                        conditionElement.Add(new XAttribute("value", value1));
                    }
                    break;
                case ConditionOperator.Contains:
                case ConditionOperator.DoesNotContain:
                    if (string.IsNullOrEmpty(value1))
                    {
                        conditionElement = null;
                    }
                    else
                    {
                        // Contains and DoesNotContain wrap the value, so "abc" becomes "%abc%";
                        // they map to like and not-like.
                        value1 = "%" + value1 + "%";
                        conditionElement.Add(new XAttribute("value", value1));
                    }
                    break;
                case ConditionOperator.Equal:
                case ConditionOperator.GreaterEqual:
                case ConditionOperator.GreaterThan:
                case ConditionOperator.LessEqual:
                case ConditionOperator.LessThan:
                case ConditionOperator.Like:
                case ConditionOperator.NotEqual:
                case ConditionOperator.NotLike:
                    // Like and NotLike pass the value unchanged, so the caller supplies any %
                    // wildcards.
                    if (string.IsNullOrEmpty(value1))
                    {
                        conditionElement = null;
                    }
                    else
                    {
                        conditionElement.Add(new XAttribute("value", value1));
                    }
                    break;
                // Null and NotNull take no value, so they are kept even when value1 is null.
                case ConditionOperator.NotNull:
                case ConditionOperator.Null:
                    break;

                default:
                    Renlerio.Common.Utility.Log.WriteWarningIf(Renlerio.Common.Utility.DiagLevel.Min, () => $"Encountered invalid ConditionOperator while building fetch query. Operator: {conditionOperator}.");
                    conditionElement = null;
                    break;
            }
            // A null return tells buildConditionElements or the date builders to leave the
            // condition out.
            return conditionElement;
        }

        /// <summary>
        /// Prepares a condition value that can be added to a Fetch Query. 
        /// </summary>
        /// <param name="value">Value of the condition. Can be null.</param>
        /// <param name="baseValueType">Optional base value type hint that allows better determination of the type of the passed in value.</param>
        public static string PrepConditionValue(object value, BaseValueType baseValueType)
        {
            // Null passes through, so a missing value leads to its condition being dropped.
            if (value == null) return null;

            // A DateTime is formatted with ToIso8601 only when the hint is DateTime; with any
            // other hint it falls through to ToString.
            if (baseValueType == BaseValueType.DateTime && value is DateTime dValue)
            {
                return dValue.ToIso8601();
            }

            // Due to the way the Fetch Query is sent, all values sent in as a parameter currently
            // must be string values.
            return value.ToString();
        }

        /// <summary>
        /// Converts the ConditionOperator Enumeration value to a FetchXML Operator.
        /// </summary>
        /// <param name="conditionOperator">Condition operator indicating what comparison will be performed during the Fetch Operation.</param>
        /// <returns>FetchXML Operator that maps to the provided ConditionOperator.</returns>
        private static string getFetchOperator(ConditionOperator conditionOperator)
        {
            // BeginsWith, Contains and Like all map to like; they differ only in the wildcards
            // that buildConditionElement adds.
            switch (conditionOperator)
            {
                case ConditionOperator.BeginsWith:
                    return "like";
                case ConditionOperator.Between:
                    return "between";
                case ConditionOperator.Contains:
                    return "like";
                case ConditionOperator.DoesNotContain:
                    return "not-like";
                case ConditionOperator.Equal:
                    return "eq";
                case ConditionOperator.GreaterEqual:
                    return "ge";
                case ConditionOperator.GreaterThan:
                    return "gt";
                case ConditionOperator.LessEqual:
                    return "le";
                case ConditionOperator.LessThan:
                    return "lt";
                case ConditionOperator.Like:
                    return "like";
                case ConditionOperator.NotBetween:
                    return "not-between";
                case ConditionOperator.NotEqual:
                    return "ne";
                case ConditionOperator.NotLike:
                    return "not-like";
                case ConditionOperator.NotNull:
                    return "not-null";
                case ConditionOperator.Null:
                    return "null";
                default:
                    // The date-only operators also end up here if passed directly, because they
                    // have no case in this switch.
                    throw new ArgumentOutOfRangeException(nameof(conditionOperator), conditionOperator, "Unsupported condition operator.");
            }
        }

    }
}
