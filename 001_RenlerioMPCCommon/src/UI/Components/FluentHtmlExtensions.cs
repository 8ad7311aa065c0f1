using Renlerio.Common.AbstractDataTypes;
using Renlerio.Common.Utility;
using Renlerio.MPC.Common.UI.Components;
using System;

namespace Renlerio.MPC.Common.UI.Components
{
	public static partial class FluentHtmlExtensions
	{
		/// <summary>
		/// The first tuple item is the attribute name and must not be blank, or the constructor
		/// throws.
		/// </summary>
		public static FluentHtmlAttribute AsAttribute(this (string, string) item)
		{
			return new FluentHtmlAttribute(item.Item1).WithValue(item.Item2);
		}

		public static FluentHtmlAttribute AsAttribute(this string item, Conditional<string> value)
		{
			return new FluentHtmlAttribute(item).WithValue(value);
		}
		public static FluentHtmlAttribute AsAttribute(this string item, string value)
		{
			return new FluentHtmlAttribute(item).WithValue(value);
		}
		public static FluentHtmlAttribute AsAttribute(this string item)
		{
			return new FluentHtmlAttribute(item);
		}

		public static FluentHtmlElement AsElement(this string item)
		{
			return new FluentHtmlElement(item);
		}

		/// <summary>
		/// Starts a new style attribute holding one property, for chaining further properties.
		/// </summary>
		public static FluentHtmlStyleAttribute InStyle(this string propertyName, Conditional<string> propertyValue)
		{
			return new FluentHtmlStyleAttribute().WithProp(propertyName, propertyValue);
		}
		public static FluentHtmlStyleAttribute InStyle(this string propertyName, string propertyValue)
		{
			return new FluentHtmlStyleAttribute().WithProp(propertyName, propertyValue);
		}
	}

	public static partial class FluentHtmlExtensions
	{
		/// <summary>
		/// The source builder is invoked only when the condition is not false, so its cost is
		/// skipped otherwise.
		/// </summary>
		public static TAttribute MergeWith<TAttribute>(this TAttribute destination, Conditional<Func<TAttribute>> sourceBuilder) where TAttribute : FluentHtmlAttributeBase
		{
			// A null builder passes null on to the unconditional merge overload.
			return (sourceBuilder.Condition == false) ? destination : MergeWith<TAttribute>(destination, sourceBuilder.Value?.Invoke());
		}
		public static TAttribute MergeWith<TAttribute>(this TAttribute destination, Conditional<TAttribute> source) where TAttribute : FluentHtmlAttributeBase
		{
			// A false condition returns the destination unchanged and merges nothing.
			return (source.Condition == false) ? destination : MergeWith<TAttribute>(destination, source.Value);
		}
	}
}
