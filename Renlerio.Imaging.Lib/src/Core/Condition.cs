using System;
using System.Xml.Serialization;
using Renlerio.Imaging.Lib.Core.Serialization;
using Renlerio.Imaging.Lib.Scripting;

namespace Renlerio.Imaging.Lib.Core
{
	/// <summary>
	/// The condition object allows you to executed implicitly declared drawing functions based on if/then/else logic.
	/// </summary>
	[Serializable]
	public class Condition : ImagingObject, IEvaluatable
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="Condition"/> class.
		/// </summary>
		public Condition()
		{ }

		/// <summary>
		/// Initializes a new instance of the Condition class.
		/// </summary>
		/// <param name="leftHandValue">The left and value.</param>
		/// <param name="conditionOperator">The operator.</param>
		/// <param name="rightHandValue">The right hand value.</param>
		public Condition(object leftHandValue, ConditionOperator conditionOperator, object rightHandValue)
		{
			Left = leftHandValue;
			Operator = conditionOperator;
			Right = rightHandValue;
		}

		/// <summary>
		/// Evaluates the values of the left and right settings and based on the operator determines the resulting value.
		/// </summary>
		[Scriptable]
		public object Evaluate()
		{
			// Both operands are read straight from the properties. Each is evaluated at most once
			// if it is evaluatable.
			object left = GetValue(LeftProperty);
			object right = GetValue(RightProperty);

			// If the left evaluation value is evaluatable, extract its evaluated value.
			IEvaluatable leftEvaluatable = left as IEvaluatable;
			if(leftEvaluatable != null)
			{
				left = leftEvaluatable.Evaluate();
			}

			// If the right evaluation value is evaluatable, extract its evaluated value.
			IEvaluatable rightEvaluatable = right as IEvaluatable;
			if(rightEvaluatable != null)
			{
				right = rightEvaluatable.Evaluate();
			}

			// Check if our evaluation types are a number type.
			var isNumber = false;

			// Variables for doing number comparisons.
			double leftDbl = 0d;
			double rightDbl = 0d;

			// Variables for doing boolean comparisons.
			bool leftBool = false;
			bool rightBool = false;

			// If either side is null, numeric mode stays off. The comparison then falls to the
			// string path, where a null Equal to a null is true.
			if (left != null && right != null)
			{
				// Check if we're making a number comparison.
				isNumber = double.TryParse(left.ToString(), out leftDbl) && double.TryParse(right.ToString(), out rightDbl);

				// Check if we're making a boolean comparison.
				if(bool.TryParse(left.ToString(), out leftBool) && bool.TryParse(right.ToString(), out rightBool))
				{
					// Assume we're making a boolean comparison.
					left = leftBool;
					// The bools replace the operands only so that the string comparison below sees
					// "True" or "False" in a consistent form.
					right = rightBool;
				}
			}

			// Evaluate the logical expression.
			var decision = false;

			// If we're evaluating against non-numbers, only the equality operators apply.
			if(isNumber == false)
			{
				// In string mode, any operator other than Equal or NotEqual leaves decision false.
				// For example, "a" < "b" evaluates to false.
				left = (left != null ? left.ToString() : null);
				right = (right != null ? right.ToString() : null);

				// Evaluate the standard operators available without needing to worry about type of number.
				switch(Operator)
				{
					case ConditionOperator.Equal:
						// The comparison ignores case under the invariant culture, so "TRUE"
						// equals "true" and "Red" equals "red".
						decision = string.Equals((string)left, (string)right, StringComparison.InvariantCultureIgnoreCase);
						break;
					case ConditionOperator.NotEqual:
						decision = !string.Equals((string)left, (string)right, StringComparison.InvariantCultureIgnoreCase);
						break;
				}
			}
			else
			{
				// Evaluate the number operators.
				switch(Operator)
				{
					case ConditionOperator.Equal:
						// Exact floating-point equality is used, so 0.1+0.2 and 0.3 compare as not
						// equal.
						decision = (leftDbl == rightDbl);
						break;
					case ConditionOperator.NotEqual:
						decision = (leftDbl != rightDbl);
						break;
					case ConditionOperator.LessThan:
						decision = (leftDbl < rightDbl);
						break;
					case ConditionOperator.GreaterThan:
						decision = (leftDbl > rightDbl);
						break;
					case ConditionOperator.LessThanEqual:
						decision = (leftDbl <= rightDbl);
						break;
					case ConditionOperator.GreaterThanEqual:
						decision = (leftDbl >= rightDbl);
						break;
				}
			}

			return (decision == true);
		}

		/// <summary>
		/// Gets the Left property, which represents the <see cref="LeftProperty"/>.
		/// </summary>
		public static readonly ImagingProperty LeftProperty =
			ImagingProperty.Register("Left", typeof(object), typeof(Condition), true);

		/// <summary>
		/// Gets the operator property, which represents the <see cref="OperatorProperty"/>.
		/// </summary>
		public static readonly ImagingProperty OperatorProperty =
			ImagingProperty.Register("Operator", typeof(ConditionOperator), typeof(Condition), ConditionOperator.Equal);
		
		/// <summary>
		/// Gets the Right property, which represents the <see cref="RightProperty"/>.
		/// </summary>
		public static readonly ImagingProperty RightProperty =
			ImagingProperty.Register("Right", typeof(object), typeof(Condition), true);

		/// <summary>
		/// Gets or sets the LeftHandValue.
		/// </summary>
		public object Left
		{
			get { return GetValue(LeftProperty); }
			set { SetValue(LeftProperty, value); }
		}

		/// <summary>
		/// Gets or sets the ConditionOperator.
		/// </summary>
		public ConditionOperator Operator
		{
			get { return (ConditionOperator)GetValue(OperatorProperty); }
			set { SetValue(OperatorProperty, value); }
		}

		/// <summary>
		///  Gets or sets the RightHandValue.
		/// </summary>
		public object Right
		{
			get { return GetValue(RightProperty); }
			set { SetValue(RightProperty, value); }
		}
	}
}
