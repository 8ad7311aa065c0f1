/*
 * Holds an attribute's name, separator, quote style and empty-output rule, and turns its value
 * builders into text. Write runs every builder afresh on each call and keeps the distinct
 * non-empty results. It joins them with the separator, encodes them and wraps them in the quote
 * character. With no values it emits the bare name, or nothing once WriteWhenEmpty is false.
 */
using System;
using System.Linq;
using Renlerio.Core.Utility;
using System.Web;
using System.Collections.Generic;

namespace Renlerio.MPC.Common.UI.Components {
    public abstract class FluentXmlAttributeBase {
        internal abstract ICollection<Func<string>> ValueBuilders { get; }

        internal abstract void Merge(Func<string> valueBuilder);

        public string Name { get; protected set; }

        /// <summary>
        /// Null builders and null or empty results are skipped. Duplicates are compared
        /// case-insensitively and the first one seen is kept, so "a", "A", "" gives ["a"].
        /// </summary>
        public string[] GetCurrentValues() => ValueBuilders.Select(valueBuilder => valueBuilder?.Invoke()).Where(value => !string.IsNullOrEmpty(value)).Distinct(StringComparer.InvariantCultureIgnoreCase).ToArray();

        protected string Separator = string.Empty;

        protected QuoteStyle QuoteStyle = QuoteStyle.DoubleQuote;

        protected bool WriteWhenEmpty = true;

        protected FluentXmlAttributeBase(string attributeName) {
            if (string.IsNullOrWhiteSpace(attributeName)) throw new ArgumentException("attributeName must contain a value.");
            Name = attributeName;
        }

        public string Write() {
            var values = GetCurrentValues();

            if (values.Any()) {
                // Double-quoted output is HTML-attribute-encoded. Other quote styles are
                // HTML-encoded, which also encodes single quotes.
                var valuesJoined = QuoteStyle == QuoteStyle.DoubleQuote ? HttpUtility.HtmlAttributeEncode(string.Join(Separator, values)) : HttpUtility.HtmlEncode(string.Join(Separator, values));
                return $"{Name}={(char)QuoteStyle}{valuesJoined}{(char)QuoteStyle}";
            } else return WriteWhenEmpty ? Name : string.Empty;
        }

        public override string ToString() => Write();

        protected static Func<string> CreateDefaultValueBuilder(string value) {
            return () => value ?? string.Empty;
        }
    }
}
