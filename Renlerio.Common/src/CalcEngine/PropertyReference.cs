using System;
using System.Text.RegularExpressions;

namespace Renlerio.CalcEngine
{
    /// <summary>
    /// Marks a reference to a property rather than its value. A formula node whose value type is
    /// this interface passes the reference itself to an external function.
    /// </summary>
    public interface IPropertyReference
    {
        string CategoryKey { get; }

        string PropertyKey { get; }
    }

    /// <summary>
    /// A category/property pair as written in formulas: "[Cat.Prop]", or "[.Prop]" for the
    /// category of the selection being calculated (CategoryKey null). Keys compare ignoring case.
    /// </summary>
    [CLSCompliant(false)]
    public sealed class PropertyReference : IPropertyReference, IEquatable<PropertyReference>
    {
        // "[Cat.Prop]", "[.Prop]", "Cat.Prop" or "Prop"; the category may hold hyphens.
        private static readonly Regex _regPropCode = new Regex(@"^\s*(\[\s*(?'CAT'[^.\[\]]*)\.(?'PROP'[^\[\]]+?)\s*\]|(?'CAT2'[^.\[\]]*)\.(?'PROP2'[^\[\]]+)|(?'PROP3'[^.\[\]]+))\s*$",
            RegexOptions.ExplicitCapture);

        public PropertyReference(string categoryKey, string propertyKey) : this(categoryKey, propertyKey, true)
        {
        }

        /// <summary>
        /// With validate set, a key holding '[' or ']' is refused, since the reference could not be
        /// written back as "[Cat.Prop]"; generated ids skip the check.
        /// </summary>
        public PropertyReference(string categoryKey, string propertyKey, bool validate)
        {
            if (validate && (hasBracket(categoryKey) || hasBracket(propertyKey)))
                throw new ArgumentException($"Invalid property reference key: \"{categoryKey}.{propertyKey}\".");
            CategoryKey = string.IsNullOrEmpty(categoryKey) ? null : categoryKey;
            PropertyKey = propertyKey;
        }

        /// <summary>
        /// Parses a property code such as "[Cat.Prop]" or "Cat.Prop"; throws FormatException when
        /// the text is not one.
        /// </summary>
        public PropertyReference(string propCode)
        {
            if (!tryParseParts(propCode, out var cat, out var prop))
                throw new FormatException($"\"{propCode}\" is not a property reference.");
            CategoryKey = cat;
            PropertyKey = prop;
        }

        public string CategoryKey { get; }

        public string PropertyKey { get; }

        public static bool TryParse(string propCode, out PropertyReference reference)
        {
            reference = tryParseParts(propCode, out var cat, out var prop) ? new PropertyReference(cat, prop, false) : null;
            return reference != null;
        }

        private static bool tryParseParts(string propCode, out string categoryKey, out string propertyKey)
        {
            categoryKey = propertyKey = null;
            if (propCode == null) return false;
            var m = _regPropCode.Match(propCode);
            if (!m.Success) return false;
            string cat = m.Groups["CAT"].Success ? m.Groups["CAT"].Value : m.Groups["CAT2"].Value;
            string prop = m.Groups["PROP"].Success ? m.Groups["PROP"].Value : m.Groups["PROP2"].Success ? m.Groups["PROP2"].Value : m.Groups["PROP3"].Value;
            categoryKey = string.IsNullOrWhiteSpace(cat) ? null : cat.Trim();
            propertyKey = prop.Trim();
            return propertyKey.Length > 0;
        }

        private static bool hasBracket(string key) => key != null && key.IndexOfAny(new[] { '[', ']' }) >= 0;

        public bool IsRelative => CategoryKey == null;

        public PropertyReference ChangeCategory(string categoryKey) => new PropertyReference(categoryKey, PropertyKey, false);

        public PropertyReference ChangeProperty(string propertyKey) => new PropertyReference(CategoryKey, propertyKey, false);

        public PropertyReference ChangeProperty(Func<string, string> changePropertyKey) => ChangeProperty(changePropertyKey(PropertyKey));

        public bool Equals(PropertyReference other) =>
            other != null && string.Equals(CategoryKey, other.CategoryKey, StringComparison.OrdinalIgnoreCase)
                          && string.Equals(PropertyKey, other.PropertyKey, StringComparison.OrdinalIgnoreCase);

        public override bool Equals(object obj) => Equals(obj as PropertyReference);

        public override int GetHashCode() =>
            StringComparer.OrdinalIgnoreCase.GetHashCode(CategoryKey ?? string.Empty) * 31 + StringComparer.OrdinalIgnoreCase.GetHashCode(PropertyKey ?? string.Empty);

        /// <summary>
        /// The formula form, which TryParse reads back: "[Cat.Prop]" or "[.Prop]".
        /// </summary>
        public override string ToString() => "[" + CategoryKey + "." + PropertyKey + "]";
    }
}
