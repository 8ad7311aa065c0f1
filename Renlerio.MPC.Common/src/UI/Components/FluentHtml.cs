/*
 * Builds one HTML attribute from a list of deferred value builders, which run only when the
 * attribute is written. FluentHtmlAttribute adds builders through chained WithValue calls,
 * conditional overloads and the + operator, and sets the quote style, separator and behavior when
 * empty. Write invokes every builder, drops empty results and case-insensitive duplicates, joins
 * the rest with the separator, encodes them and wraps them in the quote character.
 */
using Renlerio.Common.AbstractDataTypes;
using Renlerio.Common.Utility;
using Renlerio.Core.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace Renlerio.MPC.Common.UI.Components
{
	public abstract class FluentHtmlAttributeBase
	{
		/// <summary>
		/// The empty default joins values with nothing between them, so "a" and "b" become "ab".
		/// </summary>
		protected string Separator = string.Empty;
		protected QuoteStyle QuoteStyle = QuoteStyle.DoubleQuote;
		/// <summary>
		/// While true, an attribute with no values is written as its bare name, such as "disabled".
		/// </summary>
		protected bool WriteWhenEmpty = true;

		internal abstract ICollection<Func<string>> ValueBuilders { get; }

		public string Name { get; protected set; }

		protected FluentHtmlAttributeBase(string attributeName)
		{
			if (string.IsNullOrWhiteSpace(attributeName))
			{
				throw new ArgumentException("attributeName must contain a value.");
			}

			Name = attributeName;
		}

		internal abstract void Merge(Func<string> valueBuilder);

		public string[] GetCurrentValues()
		{
			// A null builder yields null and is dropped. For example, "btn", "", "BTN" and "x"
			// give ["btn", "x"], because Distinct keeps the first spelling it sees.
			return ValueBuilders.Select(valueBuilder => valueBuilder?.Invoke())
					.Where(value => !string.IsNullOrEmpty(value))
					.Distinct(StringComparer.InvariantCultureIgnoreCase)
					.ToArray();
		}

		public string Write()
		{
			var values = GetCurrentValues();
			var hasValues = values.Any();

			if (!hasValues)
			{
				return WriteWhenEmpty ? Name : string.Empty;
			}

			// Double-quoted output is attribute-encoded; other quote styles are HTML-encoded,
			// which also encodes single quotes.
			var writeValues = (QuoteStyle == QuoteStyle.DoubleQuote) ? HttpUtility.HtmlAttributeEncode(string.Join(Separator, values)) : HttpUtility.HtmlEncode(string.Join(Separator, values)) ;
			// The QuoteStyle's underlying value is used directly as the quote character.
			var quote = (char)QuoteStyle;

			return $"{Name}={quote}{writeValues}{quote}";
		}

		public override string ToString()
		{
			return Write();
		}

		protected static Func<string> CreateDefaultValueBuilder(string value)
		{
			// A null value becomes empty, which GetCurrentValues then drops.
			return () => value ?? string.Empty;
		}
	}

	public sealed class FluentHtmlAttribute : FluentHtmlAttributeBase
	{
		internal override ICollection<Func<string>> ValueBuilders { get; } = new List<Func<string>>();

		public FluentHtmlAttribute(string attributeName) : base(attributeName)
		{
		}

		internal override void Merge(Func<string> valueBuilder)
		{
			WithValue(valueBuilder);
		}

		public static FluentHtmlAttribute operator +(FluentHtmlAttribute lhs, string rhs) => lhs.WithValue(rhs);

		public FluentHtmlAttribute WithValue(Conditional<string> value)
		{
			// Only a false condition skips the value. A null or empty value is still added, and
			// Write discards it later.
			return (value.Condition == false) ? this : WithValue(value.Value);
		}

		public FluentHtmlAttribute WithValue(string value)
		{
			return WithValue(CreateDefaultValueBuilder(value));
		}

		public FluentHtmlAttribute WithValue(Conditional<Func<string>> valueBuilder)
		{
			return (valueBuilder.Condition == false) ? this : WithValue(valueBuilder.Value);
		}
		public FluentHtmlAttribute WithValue(Func<string> valueBuilder)
		{
			if (valueBuilder != null)
			{
				ValueBuilders.Add(valueBuilder);
			}

			return this;
		}

		public FluentHtmlAttribute WithDefaultValue(string value)
		{
			return WithDefaultValue(CreateDefaultValueBuilder(value));
		}
		public FluentHtmlAttribute WithDefaultValue(Func<string> valueBuilder)
		{
			Func<string> defaultValueBuilder = null;
			// The builder refers to itself, so it returns its value only while it is the first
			// builder and no second one exists. WithDefaultValue("a") alone writes "a", but adding
			// .WithValue("b") writes only "b". Added after other values, it always returns empty.
			defaultValueBuilder = () => (ValueBuilders.ElementAtOrDefault(0) == defaultValueBuilder && ValueBuilders.ElementAtOrDefault(1) == null) ? valueBuilder() : string.Empty;
			return WithValue(defaultValueBuilder);
		}

		public FluentHtmlAttribute WithAllValues(IEnumerable<string> values)
		{
			// A null sequence adds nothing and returns the attribute unchanged.
			return WithAllValues(values?.Select(CreateDefaultValueBuilder));
		}
		public FluentHtmlAttribute WithAllValues(IEnumerable<Func<string>> valueBuilders)
		{
			if (valueBuilders != null)
			{
				valueBuilders.ForEach(valueBuilder => WithValue(valueBuilder));
			}

			return this;
		}

		public FluentHtmlAttribute UsingQuoteStyle(QuoteStyle quoteStyle)
		{
			QuoteStyle = quoteStyle;
			return this;
		}
		public FluentHtmlAttribute UsingSeparator(string separator)
		{
			Separator = separator ?? string.Empty;
			return this;
		}
		public FluentHtmlAttribute UnlessNoValues()
		{
			WriteWhenEmpty = false;
			return this;
		}
	}
}
