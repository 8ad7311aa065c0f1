/*
 * Property specifiers. A factory checks a specifier type and text, then passes the text to the
 * Parse method of the Relative or Specific class. ConfigPropertyInfo carries a property's type,
 * name, label and sequence number. ConfigPropertySpecBase adds the specifier type and text, a
 * regex match helper for subclasses, abstract source queries and cloning. Two specifiers are equal
 * when their types match and their texts match ignoring case.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Renlerio.Common.Utility;
using Renlerio.MPC.Common;

namespace Renlerio.TableDesigner.Support.Model
{
    public static class ConfigPropertySpecFactory
    {
        public static ConfigPropertySpecBase GetProperty(ConfigPropertySpecType specifierType, string specifierText)
        {
            // Argument checks
            if (specifierType == ConfigPropertySpecType.None)
            {
                throw new ArgumentException("New ConfigPropertySpecifier instance with ConfigPropertySpecType.None is not allowed. " +
                        "Use static ConfigPropertySpecNone.Instance property instead.", nameof(specifierType));
            }

            // Rejects every type other than the two that can be parsed, including out-of-range
            // values; None is caught first so it gets its own message.
            if (specifierType != ConfigPropertySpecType.Relative && specifierType != ConfigPropertySpecType.Specific)
            {
                throw new ArgumentException("Invalid ConfigPropertySpecType: " + specifierType, nameof(specifierType));
            }

            // Null and empty text are rejected, but whitespace-only text goes on to the parser.
            if (string.IsNullOrEmpty(specifierText))
            {
                throw new ArgumentException("specifierText must not be null nor empty.");
            }

            // Instantiation
            return ConfigPropertySpecType.Relative == specifierType ? ConfigPropertySpecRelative.Parse(specifierText) : ConfigPropertySpecSpecific.Parse(specifierText);
        }

        /// <summary>
        /// Returns null for null input. Otherwise it builds a new specifier by parsing the existing
        /// one's SpecifierText again, and unlike GetProperty it does not check that text for null
        /// or empty first.
        /// </summary>
        internal static ConfigPropertySpecBase CreateWithIds(ConfigPropertySpecBase baseSpec)
        {
            if (baseSpec == null)
            {
                return null;
            }

            switch (baseSpec.SpecifierType)
            {
                case ConfigPropertySpecType.Relative:
                    return ConfigPropertySpecRelative.Parse(baseSpec.SpecifierText);
                case ConfigPropertySpecType.Specific:
                    return ConfigPropertySpecSpecific.Parse(baseSpec.SpecifierText);
                default:
                    throw new ArgumentException("Invalid ConfigPropertySpecType: " + baseSpec.SpecifierType, nameof(baseSpec));
            }
        }
    }

    [System.Diagnostics.DebuggerDisplay("{PropertyName}: {PropertyType}")]
    public class ConfigPropertyInfo
    {
        #region Properties

        public ConfigDataType PropertyType { get; internal set; }

        public string PropertyName { get; internal set; }

        public string PropertyLabel { get; internal set; }

        public int PropertySeqNo { get; internal set; }

		#endregion
    }

    public abstract class ConfigPropertySpecBase : ConfigPropertyInfo, IEquatable<ConfigPropertySpecBase>, ICloneable
    {
        private readonly string _specifierText;
        private readonly ConfigPropertySpecType _specifierType;

        #region Properties

        protected abstract string SpecifierTextRegex { get; }

        public ConfigPropertySpecType SpecifierType => _specifierType;

        public virtual string SpecifierText => _specifierText;

        /// <summary>
        /// Set only by the constructor that takes property fields; it stays null for specifiers
        /// built from text.
        /// </summary>
        public string PropertyDisplayName { get; private set; }

        public abstract bool HasSources { get; }

        #endregion

        #region Construction

        protected ConfigPropertySpecBase(ConfigPropertySpecType specifierType, string specifierText)
        {
            _specifierType = specifierType;
            _specifierText = specifierText;
        }

        /// <summary>
        /// Passes null text, so SpecifierText is null here unless a subclass overrides it.
        /// </summary>
        protected ConfigPropertySpecBase(ConfigPropertySpecType specifierType, ConfigDataType propertyType, string propertyName, string propertyLabel, int propertySeqNo, string propertyDisplayName) : this(specifierType, null)
        {
            PropertyType = propertyType;
            PropertyName = propertyName;
            PropertyLabel = propertyLabel;
            PropertySeqNo = propertySeqNo;
            PropertyDisplayName = propertyDisplayName;
        }

        #endregion

        #region Methods

        protected Match GetSpecifierTextRegexMatch(string matchCandidate)
        {
            // Builds a new Regex from the subclass pattern on each call; ExplicitCapture makes
            // only named groups capture.
            Regex regex = new Regex(SpecifierTextRegex, RegexOptions.ExplicitCapture);
            return regex.Match(matchCandidate);
        }

        public abstract bool HasSourcesOfType(ConfigPropertySourceType sourceType);

        public abstract IEnumerable<T> GetSourcesOfType<T>(ConfigPropertySourceType sourceType) where T : ConfigPropertySource;

        public bool Equals(ConfigPropertySpecBase other)
        {
            // Example: "Abc" and "ABC" of the same type are equal; the comparison also treats two
            // null texts as equal, so field-built specifiers of one type match whatever their
            // property fields.
            return other != null && SpecifierType == other.SpecifierType && String.Equals(SpecifierText, other.SpecifierText, StringComparison.InvariantCultureIgnoreCase);
        }

        public override bool Equals(object obj)
        {
            bool result = false;

            ConfigPropertySpecBase spec = obj as ConfigPropertySpecBase;
            if (spec != null)
            {
                result = Equals(spec);
            }

            return result;
        }

        public override int GetHashCode()
        {
            // A constant hash stays consistent with the case-insensitive Equals; every specifier
            // shares one hash bucket, so hashed lookups rely on Equals for each comparison.
            return 0;
        }

        object ICloneable.Clone()
        {
            // Explicit ICloneable member that calls the typed abstract Clone.
            return Clone();
        }

        public abstract ConfigPropertySpecBase Clone();

        #endregion
    }
}
