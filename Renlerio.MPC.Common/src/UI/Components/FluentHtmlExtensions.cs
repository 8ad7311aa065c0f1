/*
 * Offers static factories that start a fluent attribute, element or style attribute from a name
 * and value. MergeWith overloads append one attribute's value builders to another. The conditional
 * overloads return the destination unchanged when the condition is false. Because builders are
 * moved rather than their results, merged values are still computed at write time.
 */
using Renlerio.Common.AbstractDataTypes;
using Renlerio.Common.Utility;
using Renlerio.MPC.Common.UI.Components;
using System;
using System.Linq;

namespace Renlerio.MPC.Common.UI.Components
{
	public static partial class FluentHtmlExtensions
	{
		public static FluentHtmlAttribute AsAttribute((string, string) item)
		{
			return new FluentHtmlAttribute(item.Item1).WithValue(item.Item2);
		}

		public static FluentHtmlAttribute AsAttribute(string item, Conditional<string> value)
		{
			return new FluentHtmlAttribute(item).WithValue(value);
		}
		public static FluentHtmlAttribute AsAttribute(string item, string value)
		{
			return new FluentHtmlAttribute(item).WithValue(value);
		}
		public static FluentHtmlAttribute AsAttribute(string item)
		{
			return new FluentHtmlAttribute(item);
		}

		public static FluentHtmlElement AsElement(this string item)
		{
			return new FluentHtmlElement(item);
		}

		public static FluentHtmlStyleAttribute InStyle(string propertyName, Conditional<string> propertyValue)
		{
			return new FluentHtmlStyleAttribute().WithProp(propertyName, propertyValue);
		}
		public static FluentHtmlStyleAttribute InStyle(string propertyName, string propertyValue)
		{
			return new FluentHtmlStyleAttribute().WithProp(propertyName, propertyValue);
		}
	}

	public static partial class FluentHtmlExtensions
	{
		public static TAttribute MergeWith<TAttribute>(this TAttribute destination, Conditional<Func<TAttribute>> sourceBuilder) where TAttribute : FluentHtmlAttributeBase
		{
			// The source function is invoked only when the condition holds; a null function gives
			// a null source, which merges nothing.
			return (sourceBuilder.Condition == false) ? destination : MergeWith<TAttribute>(destination, sourceBuilder.Value?.Invoke());
		}
		public static TAttribute MergeWith<TAttribute>(this TAttribute destination, Conditional<TAttribute> source) where TAttribute : FluentHtmlAttributeBase
		{
			return (source.Condition == false) ? destination : MergeWith<TAttribute>(destination, source.Value);
		}
		public static TAttribute MergeWith<TAttribute>(this TAttribute destination, TAttribute source) where TAttribute : FluentHtmlAttributeBase
		{
			// The source's value builders join the destination's; a null source merges nothing.
			if (source == null) return destination;
			if (source == destination) throw new ArgumentException("Cannot merge an instance upon itself.");
			// Loops over a copy of the source's builder list; FluentHtmlAttribute passes each one
			// to WithValue. A builder made by WithDefaultValue still checks its position in the
			// source's list, not the destination's.
			foreach (var valueBuilder in source.ValueBuilders.ToList()) destination.Merge(valueBuilder);
			return destination;
		}
	}
}
