/*
 * Models a property reference written as "[.Name]", which names a property without a category, and
 * gathers sources for that name. FillSources appends the non-None sources of every
 * category-qualified specification with the same PropertyName to the list given at construction.
 * HasSources and HasSourcesOfType treat a null list as having no sources. Clone copies the name
 * fields and clones each source into a new list, so the copy's list can change on its own.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Renlerio.MPC.Common;

namespace Renlerio.TableDesigner.Support.Model
{
    [DebuggerDisplay("{debuggerDisplay,nq}")]
    public class ConfigPropertySpecRelative : ConfigPropertySpecBase
    {
        private readonly List<ConfigPropertySource> _sources;

        internal ConfigPropertySpecRelative(
            ConfigDataType propertyType,
            string propertyName,
            string propertyLabel,
            int propertySeqNo,
            List<ConfigPropertySource> sources = null)
            : base(ConfigPropertySpecType.Relative, propertyType, propertyName, propertyLabel, propertySeqNo, null)
        {
            // A null argument becomes an empty list, so instances built here can take the appends
            // made by FillSources.
            _sources = sources ?? new List<ConfigPropertySource>();
        }

        private ConfigPropertySpecRelative()
            : base(ConfigPropertySpecType.Relative, ConfigDataType.Reserved, null, null, 0, null)
        {
        }

        /// <summary>
        /// Each source is cloned into a new list, so edits to the copy's sources do not reach the
        /// original; a null list stays null.
        /// </summary>
        private ConfigPropertySpecRelative(ConfigPropertySpecRelative copySource)
            : this(
            copySource.PropertyType,
            copySource.PropertyName,
            copySource.PropertyLabel,
            copySource.PropertySeqNo,
            (copySource._sources == null)
                ? null
                : copySource._sources.Select(s => s.Clone()).ToList())
        {
        }

        private string debuggerDisplay
        {
            get
            {
                return string.Format("{0}: {1}, {2}, SourceCount: {3}",
                                     SpecifierType, SpecifierText, PropertyType,
                                     Sources == null ? "0 (NULL)" : Sources.Count.ToString());
            }
        }

        /// <summary>
        /// For PropertyName "Width" this gives "[.Width]", which the regex below reads back as
        /// PROPID "Width".
        /// </summary>
        public override string SpecifierText { get { return string.Format("[.{0}]", PropertyName); } }

        protected override string SpecifierTextRegex
        {
            // Whitespace is allowed around the brackets and before the dot, so " [ .Width ] "
            // matches, but the name must follow the dot directly and use word characters only.
            get { return @"\s*[[]\s*[.](?'PROPID'\w+)\s*[]]\s*"; }
        }

        public List<ConfigPropertySource> Sources { get { return _sources; } }

        public override bool HasSources { get { return _sources != null && _sources.Count > 0; } }

        public override bool HasSourcesOfType(ConfigPropertySourceType sourceType)
        {
            return (_sources == null) ? false : _sources.Any(s => s.SourceType == sourceType);
        }

        /// <summary>
        /// When the list is null this returns null, not an empty sequence; otherwise it skips null
        /// entries and casts each match to T, which throws during enumeration if a source is not a
        /// T.
        /// </summary>
        public override IEnumerable<T> GetSourcesOfType<T>(ConfigPropertySourceType sourceType)
        {
            if (_sources == null) return null;

            return _sources.Where(s => s != null && s.SourceType == sourceType).Cast<T>();
        }

        /// <summary>
        /// Matches on PropertyName alone, ignoring category, and drops sources of type None;
        /// entries already in the list are not checked, so calling this twice appends the same
        /// sources again.
        /// </summary>
        internal void FillSources(IEnumerable<ConfigPropertySpecSpecific> props_Specific)
        {
            var newSources = props_Specific.Where(p => p.PropertyName == PropertyName && p.Source.SourceType != ConfigPropertySourceType.None).Select(p => p.Source);

            _sources.AddRange(newSources);
        }

        /// <summary>
        /// Throws ArgumentException when the text doesn't match. On success only PropertyName is
        /// set, so PropertyType stays Reserved and the sequence number stays 0, as the private
        /// constructor leaves them.
        /// </summary>
        internal static ConfigPropertySpecRelative Parse(string specifierText)
        {
            var prop = new ConfigPropertySpecRelative();
            var m = prop.GetSpecifierTextRegexMatch(specifierText);
            if (m.Success)
                prop.PropertyName = m.Groups["PROPID"].Value;
            else
                throw new ArgumentException(
                    string.Format("Argument doesn't match pattern for Relative dependencies: \"{0}\".", specifierText),
                    "specifierText");
            return prop;
        }

        public override ConfigPropertySpecBase Clone()
        {
            return new ConfigPropertySpecRelative(this);
        }
    }
}
