/*
 * Extension methods turn strings and tuples into attributes and elements, and merge one attribute
 * into another by moving its value builders across. The style attribute keeps a list of value
 * builders per property name, plus raw builders merged in from other attributes. ValueBuilders
 * flattens both, wrapping each per-property builder so that it renders "name:value;" when called.
 * Default values are tracked by delegate reference, so merging style attributes keeps them as
 * defaults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renlerio.Common.AbstractDataTypes;
using Renlerio.Core.Utility;

namespace Renlerio.MPC.Common.UI.Components
{
    public static partial class FluentExtensions
    {
        public static FluentXmlAttribute AsAttribute(this (string name, string value) item) => new FluentXmlAttribute(item.name).WithValue(item.value);
        public static FluentXmlAttribute AsAttribute(this string item, Conditional<string> value) => new FluentXmlAttribute(item).WithValue(value);
        public static FluentXmlAttribute AsAttribute(this string item, string value) => new FluentXmlAttribute(item).WithValue(value);
        public static FluentXmlAttribute AsAttribute(this string item) => new(item);
        public static FluentHtmlElement AsHtmlElement(this string item) => new(item);
        public static FluentXmlElement AsXmlElement(this string item) => new(item);

        /// <summary>
        /// Each call creates a new style attribute with one property. For example,
        /// "color".InStyle("red") holds the property color with the value red; add more properties
        /// with + or WithProp.
        /// </summary>
        public static FluentHtmlStyleAttribute InStyle(this string propertyName, Conditional<string> propertyValue) => new FluentHtmlStyleAttribute().WithProp(propertyName, propertyValue);
        public static FluentHtmlStyleAttribute InStyle(this string propertyName, string propertyValue) => new FluentHtmlStyleAttribute().WithProp(propertyName, propertyValue);

        /// <summary>
        /// The source builder runs only when the condition holds. A null result falls through to
        /// the overload below, which returns the destination unchanged.
        /// </summary>
        public static TAttribute MergeWith<TAttribute>(this TAttribute destination, Conditional<Func<TAttribute>> sourceBuilder) where TAttribute : FluentXmlAttributeBase
            => sourceBuilder.Condition
                ? destination.MergeWith(sourceBuilder.Value?.Invoke())
                : destination;
        public static TAttribute MergeWith<TAttribute>(this TAttribute destination, Conditional<TAttribute> source) where TAttribute : FluentXmlAttributeBase
            => source.Condition
                ? destination.MergeWith(source.Value)
                : destination;
        public static TAttribute MergeWith<TAttribute>(this TAttribute destination, TAttribute source) where TAttribute : FluentXmlAttributeBase
        {
            // The source's value builders join the destination's; a null source merges nothing.
            if (source == null) return destination;
            if (source == destination) throw new ArgumentException("Cannot merge an instance upon itself.");
            // The builders are snapshotted before iterating. When the source is a style attribute,
            // its builders arrive already wrapped as "name:value;", so they still render correctly
            // in the destination's list.
            foreach (var valueBuilder in source.ValueBuilders.ToList()) destination.Merge(valueBuilder);
            return destination;
        }
    }

    public sealed class FluentHtmlStyleAttribute : FluentXmlAttributeBase
    {
        /// <summary>
        /// Builders are kept unwrapped and in the order they were added for each property. The
        /// "name:value;" wrapping happens only when ValueBuilders is read.
        /// </summary>
        private readonly Dictionary<string, List<Func<string>>> _valueBuildersByStyle = new();
        /// <summary>
        /// These builders are filled only by Merge and are written before all per-property
        /// builders.
        /// </summary>
        private readonly List<Func<string>> _externalValueBuilders = new();
        /// <summary>
        /// This set lets MergeWith tell default builders apart from ordinary ones so they can be
        /// re-added through WithDefaultProp.
        /// </summary>
        private readonly HashSet<Func<string>> _defaultValueBuilders = new();

        public FluentHtmlStyleAttribute() : base("style") => WriteWhenEmpty = false;

        public FluentHtmlStyleAttribute(string propertyName, string value) : this() => WithProp(propertyName, value);

        /// <summary>
        /// Appends to and returns the left operand itself; it does not create a new attribute.
        /// </summary>
        public static FluentHtmlStyleAttribute operator +(FluentHtmlStyleAttribute lhs, (string, string) rhs) => lhs.WithProp(rhs.Item1, rhs.Item2);

        #region Overrides of FluentXmlAttributeBase
        /// <summary>
        /// Recomputed on each read; merged external builders come first, then per-property builders
        /// in property insertion order.
        /// </summary>
        internal override System.Collections.Generic.ICollection<Func<string>> ValueBuilders
        {
            get
            {
                // Copied so callers cannot alter the internal lists through the returned
                // collection.
                var builders = _externalValueBuilders.ToList();
                // For example, {"color": [red, blue]} yields two builders that produce
                // "color:red;" and then "color:blue;".
                foreach (var entry in _valueBuildersByStyle)
                    builders.AddRange(entry.Value.Select(builder => StyleBuilder(entry.Key, builder)));
                return builders;
            }
        }

        /// <summary>
        /// Values merged from another attribute are written raw, without the "name:value;"
        /// wrapping.
        /// </summary>
        internal override void Merge(Func<string> valueBuilder)
        {
            // A null builder is ignored, so merging it adds nothing.
            if (valueBuilder != null) _externalValueBuilders.Add(valueBuilder);
        }
        #endregion

        /// <summary>
        /// When the condition is false, the attribute is returned unchanged and no property key is
        /// created.
        /// </summary>
        public FluentHtmlStyleAttribute WithProp(string propertyName, Conditional<string> value) => value.Condition ? WithProp(propertyName, value: value.Value) : this;

        public FluentHtmlStyleAttribute WithProp(string propertyName, string value) => WithProp(propertyName, valueBuilder: FluentXmlAttributeBase.CreateDefaultValueBuilder(value));

        public FluentHtmlStyleAttribute WithProp(string propertyName, Conditional<Func<string>> valueBuilder) => valueBuilder.Condition ? WithProp(propertyName, valueBuilder: valueBuilder.Value) : this;

        public FluentHtmlStyleAttribute WithProp(string propertyName, Func<string> valueBuilder)
        {
            // A null builder returns early, before the property key is added to the dictionary.
            if (valueBuilder == null) return this;

            // Repeating a property keeps every value; e.g. color red then blue renders
            // "color:red;color:blue;", letting the later one win in CSS.
            if (!_valueBuildersByStyle.Keys.Contains(propertyName)) _valueBuildersByStyle[propertyName] = new();
            _valueBuildersByStyle[propertyName].Add(valueBuilder);

            return this;
        }

        /// <summary>
        /// The value is wrapped in a builder so that default and explicit values share the same
        /// list.
        /// </summary>
        public FluentHtmlStyleAttribute WithDefaultProp(string propertyName, string value) => WithDefaultProp(propertyName, valueBuilder: FluentXmlAttributeBase.CreateDefaultValueBuilder(value));

        public FluentHtmlStyleAttribute WithDefaultProp(string propertyName, Func<string> valueBuilder)
        {
            // Yields the default only while it is the sole builder for the property; once any
            // other value is added, it renders empty.
            string DefaultValueBuilder() => _valueBuildersByStyle[propertyName].ElementAtOrDefault(0) == (Func<string>)DefaultValueBuilder && _valueBuildersByStyle[propertyName].ElementAtOrDefault(1) == default
                                                ? valueBuilder()
                                                : string.Empty;

            // The local function is stored as a single delegate. The equality check inside it
            // still matches this entry, because delegates built from the same local function and
            // closure compare equal.
            Func<string> defaultBuilder = DefaultValueBuilder;
            // The default is recorded before being added as an ordinary property builder.
            _defaultValueBuilders.Add(defaultBuilder);
            return WithProp(propertyName, valueBuilder: defaultBuilder);
        }

        /// <summary>
        /// The source builder is invoked only when the condition is true.
        /// </summary>
        public FluentHtmlStyleAttribute MergeWith(Conditional<Func<FluentHtmlStyleAttribute>> sourceBuilder) => sourceBuilder.Condition
                                                                                                            ? MergeWith(source: sourceBuilder.Value?.Invoke())
                                                                                                            : this;

        public FluentHtmlStyleAttribute MergeWith(Conditional<FluentHtmlStyleAttribute> source) => source.Condition
                                                                                                ? MergeWith(source: source.Value)
                                                                                                : this;

        /// <summary>
        /// A source default is re-added through WithDefaultProp, so here too it yields a value only
        /// while it is the property's sole builder. The copied builder still checks the source
        /// attribute's own list as well.
        /// </summary>
        public FluentHtmlStyleAttribute MergeWith(FluentHtmlStyleAttribute source)
        {
            if (source == null) return this;
            // Self-merge would enumerate a dictionary it is adding to, so it is rejected.
            if (source == this) throw new ArgumentException("Cannot merge an instance upon itself.");

            // Only per-property builders are copied; the source's external builders are not
            // carried over.
            foreach (var entry in source._valueBuildersByStyle)
                foreach (var builder in source._valueBuildersByStyle[entry.Key])
                    if (source._defaultValueBuilders.Contains(builder)) WithDefaultProp(entry.Key, builder);
                    else WithProp(entry.Key, builder);
            return this;
        }

        /// <summary>
        /// This sets the quote style kept by the base attribute and returns this instance so calls
        /// can be chained.
        /// </summary>
        public FluentHtmlStyleAttribute UsingQuoteStyle(QuoteStyle quoteStyle)
        {
            QuoteStyle = quoteStyle;

            return this;
        }


        /// <summary>
        /// The wrapping is lazy: valueBuilder runs on every call, so each render reads the current
        /// value. For example, "width" with a builder returning "10px" gives "width:10px;".
        /// </summary>
        private Func<string> StyleBuilder(string propertyName, Func<string> valueBuilder) =>
            () =>
            {
                var propertyValue = valueBuilder();
                // Only null is skipped; an empty string still renders "name:;".
                return propertyValue != default
                    ? $"{propertyName}:{propertyValue};"
                    : string.Empty;
            };
    }
}
