using System;
using Renlerio.Imaging.Lib.Core.Serialization;
using Renlerio.Imaging.Lib.Scripting;

namespace Renlerio.Imaging.Lib.Core
{
	/// <summary>
	/// Represents a case item of a case implementation.
	/// </summary>
	[Serializable]
	[ContentProperty("Value")]
	public class CaseItem : ImagingObject, IEvaluatable
	{
		/// <summary>
		/// Evaluates the value of the case item.
		/// </summary>
		[Scriptable]
		public object Evaluate()
		{
			// A nested evaluatable is resolved by one Evaluate call. Its result is returned as it
			// stands and is not itself evaluated again.
			var evaluatable = Value as IEvaluatable;

			if(evaluatable != null)
			{
				return evaluatable?.Evaluate();
			}

			// Plain values, including null, pass through unchanged.
			return Value;
		}

		/// <summary>
		/// Gets the value property, which represents the <see cref="ValueProperty"/>.
		/// </summary>
		public static readonly ImagingProperty ValueProperty =
			ImagingProperty.Register("Value", typeof(object), typeof(CaseItem), null);

		/// <summary>
		/// Gets or sets the value of the case item.
		/// </summary>
		public object Value
		{
			get { return GetValue(ValueProperty); }
			set { SetValue(ValueProperty, value); }
		}

		/// <summary>
		/// Gets the condition property, which represents the <see cref="ConditionProperty"/>.
		/// </summary>
		public static readonly ImagingProperty ConditionProperty =
			ImagingProperty.Register("Condition", typeof(object), typeof(CaseItem), null);

		/// <summary>
		/// Gets or sets the value of the condition.
		/// </summary>
		public object Condition
		{
			get { return GetValue(ConditionProperty); }
			set { SetValue(ConditionProperty, value); }
		}

		/// <summary>
		/// Gets the default property, which represents the <see cref="IsDefaultProperty"/>.
		/// </summary>
		public static readonly ImagingProperty IsDefaultProperty =
			ImagingProperty.Register("IsDefault", typeof(object), typeof(CaseItem), false);

		/// <summary>
		/// Gets or sets the default condition value.
		/// </summary>
		public bool IsDefault
		{
			// This property was registered with type object and a default of false. The cast to
			// bool throws if a non-bool value is ever stored.
			get { return (bool)GetValue(IsDefaultProperty); }
			set { SetValue(IsDefaultProperty, value); }
		}
	}
}
