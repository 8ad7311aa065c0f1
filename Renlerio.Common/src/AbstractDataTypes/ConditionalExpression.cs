/*
 * Builds lazily evaluated conditional values for fluent if/else chains: a value is paired with a
 * condition delegate, further If calls narrow the condition, and Else calls substitute a fallback
 * when it is false. Conditional<T> holds the value and hands its truth test to a wrapped
 * non-generic Conditional that owns a Func<bool>. Every bool, nullable or delegate overload is
 * funnelled into that single delegate form, with a null nullable result treated as false. The
 * condition is re-run on every read of Condition, so the delegates are called again each time a
 * chain step or a bool conversion inspects it.
 */
using System;

namespace Renlerio.Common.AbstractDataTypes
{
	public struct Conditional<T>
	{
		/// <summary>
		/// Reads through to the wrapped delegate, so the result is recomputed on every access
		/// rather than cached.
		/// </summary>
		public bool Condition
		{
			get { return _wrappedConditional.Condition; }
		}

		public readonly T Value;

		private readonly Conditional _wrappedConditional;

		/// <summary>
		/// The chaining constructors keep only the previous value; the previous condition is
		/// dropped and replaced by the new one, so narrowing relies on If checking the old
		/// condition first.
		/// </summary>
		public Conditional(Conditional<T> previousConditional, Func<bool?> conditionDelegate)
			: this(previousConditional.Value, conditionDelegate)
		{
		}

		public Conditional(Conditional<T> previousConditional, Func<bool> conditionDelegate)
			: this(previousConditional.Value, conditionDelegate)
		{
		}

		public Conditional(Conditional<T> previousConditional, bool? condition)
			: this(previousConditional.Value, condition)
		{
		}

		public Conditional(Conditional<T> previousConditional, bool condition)
			: this(previousConditional.Value, condition)
		{
		}

		/// <summary>
		/// A null nullable condition is fixed to false here, once, at construction.
		/// </summary>
		public Conditional(T value, bool? condition)
			: this(value, Conditional.DefaultConditionDelegate(condition ?? false))
		{
		}

		public Conditional(T value, bool condition)
			: this(value, Conditional.DefaultConditionDelegate(condition))
		{
		}

		public Conditional(T value, Func<bool?> conditionDelegate)
			: this(value, Conditional.DefaultConditionDelegate(conditionDelegate))
		{
		}

		/// <summary>
		/// Every other constructor ends here; a null delegate is rejected before anything is
		/// stored.
		/// </summary>
		public Conditional(T value, Func<bool> conditionDelegate)
		{
			if (null == conditionDelegate)
				throw new ArgumentNullException("conditionDelegate");

			_wrappedConditional = new Conditional(conditionDelegate);
			Value = value;
		}

		public override string ToString()
		{
			// When the condition is false, default(T) is printed instead of Value; for example, an
			// int conditional holding 5 under a false condition prints 0.
			return string.Format("{0}", Condition ? Value : default(T));
		}

		public static implicit operator bool(Conditional<T> conditional)
		{
			return conditional.Condition;
		}

		/// <summary>
		/// Acts as a logical AND: when the current condition holds, the result keeps the same value
		/// under the new condition; when it fails, this false conditional is returned and the new
		/// delegate is never called. Because Conditional&lt;T&gt; has instance If methods, calling
		/// .If on a Conditional&lt;T&gt; binds here rather than to the extension method that would
		/// wrap the conditional itself as a value.
		/// </summary>
		public Conditional<T> If(Func<bool?> conditionDelegate)
		{
			if (Condition)
				return new Conditional<T>(this, conditionDelegate);
			return this;
		}

		public Conditional<T> If(Func<bool> conditionDelegate)
		{
			if (Condition)
				return new Conditional<T>(this, conditionDelegate);
			return this;
		}

		public Conditional<T> If(bool? condition)
		{
			if (Condition)
				return new Conditional<T>(this, condition);
			return this;
		}

		public Conditional<T> If(bool condition)
		{
			if (Condition)
				return new Conditional<T>(this, condition);
			return this;
		}

		/// <summary>
		/// A failed condition is replaced by nextValue under a constant true condition, so any
		/// later Else keeps it; for example, 3.If(false).Else(7) gives Value 7 and Condition true.
		/// </summary>
		public Conditional<T> Else(T nextValue)
		{
			if (Condition)
				return this;
			return new Conditional<T>(nextValue, true);
		}

		/// <summary>
		/// Unlike Else(T), the fallback keeps its own condition, so the result may still be false.
		/// </summary>
		public Conditional<T> Else(Conditional<T> nextConditional)
		{
			if (Condition)
				return this;
			return nextConditional;
		}
	}

	/// <summary>
	/// Holds only the condition delegate; Conditional&lt;T&gt; wraps one of these, and the static
	/// helpers below turn each bool form into a Func&lt;bool&gt;.
	/// </summary>
	public struct Conditional
	{
		public bool Condition
		{
			get { return _conditionDelegate(); }
		}

		private readonly Func<bool> _conditionDelegate;

		public Conditional(bool? condition)
			: this(DefaultConditionDelegate(condition ?? false))
		{
		}

		public Conditional(bool condition)
			: this(DefaultConditionDelegate(condition))
		{
		}

		public Conditional(Func<bool?> conditionDelegate)
			: this(DefaultConditionDelegate(conditionDelegate))
		{
		}

		public Conditional(Func<bool> conditionDelegate)
		{
			if (null == conditionDelegate)
				throw new ArgumentNullException("conditionDelegate");

			_conditionDelegate = conditionDelegate;
		}

		public override string ToString()
		{
			return Condition.ToString();
		}

		public static implicit operator bool(Conditional conditional)
		{
			return conditional.Condition;
		}

		#region Static if(...) Declarations

		/// <summary>
		/// The From overloads make a delegate the value of a conditional through the If extensions
		/// without invoking it; without a condition they use true, so the delegate stays selected
		/// unless a later If fails.
		/// </summary>
		public static Conditional<Action<T>> From<T>(Action<T> delegateAction)
		{
			return delegateAction.If(true);
		}

		public static Conditional<Action<T>> From<T>(Action<T> delegateAction, bool condition)
		{
			return delegateAction.If(condition);
		}

		public static Conditional<Action<T>> From<T>(Action<T> delegateAction, Func<bool> conditionDelegate)
		{
			return delegateAction.If(conditionDelegate);
		}

		public static Conditional<Action> From(Action delegateAction)
		{
			return delegateAction.If(true);
		}

		public static Conditional<Action> From(Action delegateAction, bool condition)
		{
			return delegateAction.If(condition);
		}

		public static Conditional<Action> From(Action delegateAction, Func<bool> conditionDelegate)
		{
			return delegateAction.If(conditionDelegate);
		}

		public static Conditional<Func<T>> From<T>(Func<T> delegateMethod)
		{
			return delegateMethod.If(true);
		}

		public static Conditional<Func<T>> From<T>(Func<T> delegateMethod, bool condition)
		{
			return delegateMethod.If(condition);
		}

		public static Conditional<Func<T>> From<T>(Func<T> delegateMethod, Func<bool> conditionDelegate)
		{
			return delegateMethod.If(conditionDelegate);
		}

		public static Conditional<Func<TIn, TOut>> From<TIn, TOut>(Func<TIn, TOut> delegateMethod)
		{
			return delegateMethod.If(true);
		}

		public static Conditional<Func<TIn, TOut>> From<TIn, TOut>(Func<TIn, TOut> delegateMethod, bool condition)
		{
			return delegateMethod.If(condition);
		}

		public static Conditional<Func<TIn, TOut>> From<TIn, TOut>(Func<TIn, TOut> delegateMethod, Func<bool> conditionDelegate)
		{
			return delegateMethod.If(conditionDelegate);
		}

		#endregion

		#region Static Default Func<bool>() implementations

		/// <summary>
		/// The wrapped delegate runs only when the returned delegate runs, and a null result
		/// becomes false.
		/// </summary>
		internal static Func<bool> DefaultConditionDelegate(Func<bool?> conditionDelegate)
		{
			return () =>
			{
				bool? result = conditionDelegate();
				return result ?? false;
			};
		}

		/// <summary>
		/// Captures the value so that a plain bool fits the same Func&lt;bool&gt; shape as a
		/// delegate condition.
		/// </summary>
		internal static Func<bool> DefaultConditionDelegate(bool value)
		{
			return () =>
			{
				return value;
			};
		}

		#endregion
	}

	public static class ConditionalExtensions
	{
		#region Object-based Conditionals

		public static Conditional<T> If<T>(this T value, Func<bool?> conditionDelegate)
		{
			return new Conditional<T>(value, conditionDelegate);
		}

		public static Conditional<T> If<T>(this T value, Func<bool> conditionDelegate)
		{
			return new Conditional<T>(value, conditionDelegate);
		}

		public static Conditional<T> If<T>(this T value, bool? condition)
		{
			return new Conditional<T>(value, condition);
		}

		public static Conditional<T> If<T>(this T value, bool condition)
		{
			return new Conditional<T>(value, condition);
		}

		/// <summary>
		/// The predicate receives the stored value and runs only when Condition is read, not when
		/// the conditional is built.
		/// </summary>
		public static Conditional<T> IfSelf<T>(this T value, Func<T, bool> reflexiveConditionDelegate)
		{
			return new Conditional<T>(value, () =>
			{
				var reflexiveDelegate = reflexiveConditionDelegate(value);
				return reflexiveDelegate;
			});
		}

		/// <summary>
		/// Follows the same rule as Conditional&lt;T&gt;.Else(T): a false condition yields
		/// nextValue under a true condition, and a true one returns the original unchanged.
		/// </summary>
		public static Conditional<T> Else<T>(this Conditional<T> conditional, T nextValue)
		{
			if (!conditional.Condition)
				return new Conditional<T>(nextValue, true);
			return conditional;
		}

		public static Conditional<T> Else<T>(this Conditional<T> conditional, Conditional<T> nextConditional)
		{
			if (!conditional.Condition)
				return nextConditional;
			return conditional;
		}

		#endregion
	}
}
