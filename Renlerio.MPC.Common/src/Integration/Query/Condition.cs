/*
 * Represents one comparison in a query filter: an attribute name, its value type, an operator and
 * a list of operand values. Each constructor chains to the first one, which rejects an empty
 * attribute name, and the other two then add operands to the list.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Renlerio.MPC.Common.Integration.Query
{

	[DebuggerDisplay("{getDebuggerDisplay()}")]
	public sealed class Condition
	{
		public readonly ConditionOperator Operator;
		public readonly BaseValueType BaseValueType;
		public readonly string AttributeName;
		readonly List<object> _values = new List<object>();

		public Condition(string attributeName, BaseValueType baseValueType, ConditionOperator conditionOperator)
		{
			if (string.IsNullOrEmpty(attributeName))
			{
				throw new System.ArgumentException("The attributeName argument cannot be null or empty.", "attributeName");
			}

			AttributeName = attributeName;
			Operator = conditionOperator;
			
            this.BaseValueType = baseValueType;
		}
		public Condition(string attributeName, BaseValueType baseValueType, ConditionOperator conditionOperator, IEnumerable<object> values)
			: this(attributeName, baseValueType, conditionOperator)
		{
			// A null list throws ArgumentException, not ArgumentNullException; an empty list
			// yields a condition with no values.
			if (values == null)
			{
				throw new System.ArgumentException("The values argument cannot be null.", "values");
			}

			_values.AddRange(values);
		}
		public Condition(string attributeName, BaseValueType baseValueType, ConditionOperator conditionOperator, object value)
			: this(attributeName, baseValueType, conditionOperator)
		{
			// A null passed here is kept as a single null operand.
			_values.Add(value);
		}

		public IEnumerable<object> Values { get { return _values; } }

		string getDebuggerDisplay()
		{
			// Shows the attribute name, the operator and the values joined by commas.
			return string.Format(
				"{0} {1} {2}"
				, AttributeName
				, Operator
				, string.Join(", ", Values)
			);
		}
	}  //  end of class Condition

}  //  end of namespace Renlerio.MPC.Common.Integration.Query
