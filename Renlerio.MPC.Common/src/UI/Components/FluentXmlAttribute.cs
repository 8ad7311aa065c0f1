/*
 * Collects an XML attribute's value as a list of deferred string builders, and each chaining
 * method returns the same instance so calls can be chained. Builders are only stored here. The
 * base class runs them when the attribute is written, so values added later can still change what
 * a default builder yields. Conditional overloads add a value only when its Condition is true, and
 * null builders are dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renlerio.Common.AbstractDataTypes;
using Renlerio.Core.Utility;
using System.Web;

namespace Renlerio.MPC.Common.UI.Components {
    public sealed class FluentXmlAttribute : FluentXmlAttributeBase {
        internal override ICollection<Func<string>> ValueBuilders { get; } = new List<Func<string>>();

        public FluentXmlAttribute(string attributeName) : base(attributeName) {}

        public FluentXmlAttribute(string attributeName, string value) : this(attributeName) => WithValue(value);

        internal override void Merge(Func<string> valueBuilder) {
            WithValue(valueBuilder);
        }

        public static FluentXmlAttribute operator +(FluentXmlAttribute lhs, string rhs) => lhs.WithValue(rhs);

        public FluentXmlAttribute WithValue(Conditional<string> value) => value.Condition ? WithValue(value.Value) : this;

        public FluentXmlAttribute WithValue(string value) => WithValue(CreateDefaultValueBuilder(value));

        public FluentXmlAttribute WithValue(Conditional<Func<string>> valueBuilder) => valueBuilder.Condition ? WithValue(valueBuilder.Value) : this;

        public FluentXmlAttribute WithValue(Func<string> valueBuilder) {
            if (valueBuilder != null) ValueBuilders.Add(valueBuilder);
            return this;
        }

        public FluentXmlAttribute WithDefaultValue(string value) => WithDefaultValue(CreateDefaultValueBuilder(value));

        public FluentXmlAttribute WithDefaultValue(Func<string> valueBuilder) {
            Func<string> defaultBuilder = null;
            // The variable is declared null first so the lambda can refer to itself. At write time
            // the builder yields its value only if it is still the first builder and no second one
            // exists, since ElementAtOrDefault(1) is null for a one-item list. Example:
            // WithDefaultValue("a") alone writes "a". Adding WithValue("b") makes the default
            // yield empty, which is filtered out, so only "b" is written.
            defaultBuilder = () => ValueBuilders.ElementAtOrDefault(0) == defaultBuilder && ValueBuilders.ElementAtOrDefault(1) == null ? valueBuilder() : string.Empty;
            return WithValue(defaultBuilder);
        }

        /// <summary>
        /// A null sequence stays null through ?. and the other overload's null case ignores it.
        /// </summary>
        public FluentXmlAttribute WithAllValues(IEnumerable<string> values) => WithAllValues(values?.Select(CreateDefaultValueBuilder));

        public FluentXmlAttribute WithAllValues(IEnumerable<Func<string>> valueBuilders) {
            switch(valueBuilders){
                case null:
                    break;
                default:
                    valueBuilders.ForEach(valueBuilder => WithValue(valueBuilder));
                    break;
            }
            return this;
        }

        public FluentXmlAttribute UsingQuoteStyle(QuoteStyle quoteStyle) {
            QuoteStyle = quoteStyle;
            return this;
        }

        public FluentXmlAttribute UsingSeparator(string separator) {
            Separator = separator ?? string.Empty;
            return this;
        }

        public FluentXmlAttribute UnlessNoValues() {
            WriteWhenEmpty = false;
            return this;
        }
    }
}
