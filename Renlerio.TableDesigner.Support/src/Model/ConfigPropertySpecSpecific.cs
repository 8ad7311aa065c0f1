/*
 * Models a property reference qualified by a category, written as "[Category.Name]", with category
 * metadata and at most one source. Instances come from the internal constructors, from Parse, or
 * from GetSystemProperty and GetContextProperty, which place built-in properties in the "MPC"
 * category with category sequence number int.MaxValue. The source queries treat a null Source as
 * no source, and HasSources also treats a None source as none. Clone copies every field and clones
 * the Source, so the copy holds its own source object.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Renlerio.MPC.Common;

namespace Renlerio.TableDesigner.Support.Model
{
    [DebuggerDisplay("{debuggerDisplay,nq}")]
    public sealed class ConfigPropertySpecSpecific : ConfigPropertySpecBase
    {
        /// <summary>
        /// The source defaults to ConfigPropertySource.None, so HasSources is false until a real
        /// source is supplied.
        /// </summary>
        internal ConfigPropertySpecSpecific(
            ConfigDataType propertyType,
            string propertyName,
            string propertyLabel,
            int propertySeqNo,
            string propertyDisplayName,
            string categoryName,
            string categoryDescription,
            int categorySeqNo)
            : this(propertyType, propertyName, propertyLabel, propertySeqNo, propertyDisplayName,
                   categoryName, categoryDescription, categorySeqNo, ConfigPropertySource.None)
        {
        }

        internal ConfigPropertySpecSpecific(
            ConfigDataType propertyType,
            string propertyName,
            string propertyLabel,
            int propertySeqNo,
            string propertyDisplayName,
            string categoryName,
            string categoryDescription,
            int categorySeqNo,
            ConfigPropertySource propertySource)
            : base(ConfigPropertySpecType.Specific, propertyType, propertyName, propertyLabel, propertySeqNo, propertyDisplayName)
        {
            CategoryName = categoryName;
            CategoryDescription = categoryDescription;
            CategorySeqNo = categorySeqNo;
            Source = propertySource;
        }

        /// <summary>
        /// Only Parse calls this constructor, and it leaves Source null, so a parsed specification
        /// reports no sources of any type.
        /// </summary>
        private ConfigPropertySpecSpecific()
            : base(ConfigPropertySpecType.Specific, ConfigDataType.Reserved, null, null, 0, null)
        {
        }

        private ConfigPropertySpecSpecific(ConfigPropertySpecSpecific copySource)
            : this(
            copySource.PropertyType,
            copySource.PropertyName,
            copySource.PropertyLabel,
            copySource.PropertySeqNo,
            copySource.PropertyDisplayName,
            copySource.CategoryName,
            copySource.CategoryDescription,
            copySource.CategorySeqNo,
            copySource.Source.Clone())
        {
        }

        public string CategoryName { get; private set; }
        public string CategoryDescription { get; private set; }
        public int CategorySeqNo { get; private set; }
        public ConfigPropertySource Source { get; private set; }

        private string debuggerDisplay
        {
            get
            {
                return string.Format("{0}: {1}, {2}, Source: {3}",
                                     SpecifierType, SpecifierText, PropertyType,
                                     (Source == null) ? "NULL" : Source.SourceType.ToString());
            }
        }

        /// <summary>
        /// For CategoryName "Layout" and PropertyName "Width" this gives "[Layout.Width]".
        /// </summary>
        public override string SpecifierText { get { return string.Format("[{0}.{1}]", CategoryName, PropertyName); } }

        protected override string SpecifierTextRegex
        {
            // The category allows word characters and hyphens, the name only word characters, with
            // no spaces around the dot. For example, "[ Table-1.Width ]" matches with CATID
            // "Table-1", while "[Table 1.Width]" does not.
            get { return @"\s*[[]\s*(?'CATID'[\w-]+)[.](?'PROPID'\w+)\s*[]]\s*"; }
        }

        /// <summary>
        /// A None source counts as no source here, yet HasSourcesOfType(None) still returns true
        /// for it.
        /// </summary>
        public override bool HasSources { get { return (Source != null && Source.SourceType != ConfigPropertySourceType.None); } }

        public override bool HasSourcesOfType(ConfigPropertySourceType sourceType)
        {
            return (Source != null && Source.SourceType == sourceType);
        }

        public override IEnumerable<T> GetSourcesOfType<T>(ConfigPropertySourceType sourceType)
        {
            // Yields the single Source when its type matches. The cast through object lets the
            // compiler accept a conversion to the open type T, and it throws during enumeration if
            // the source is not a T.
            if (Source != null && Source.SourceType == sourceType)
                yield return (T)(object)Source;
        }

        /// <summary>
        /// Unlike GetContextProperty, this sets no display name and tags the source as System
        /// rather than Context.
        /// </summary>
        internal static ConfigPropertySpecSpecific GetSystemProperty(ConfigDataType propertyType,
            string propertyName, int propertySeqNo)
        {
            return new ConfigPropertySpecSpecific(propertyType, propertyName, null, propertySeqNo, null,
                "MPC", null, int.MaxValue, ConfigPropertySource.System);
        }

        internal static ConfigPropertySpecSpecific GetContextProperty(ConfigDataType propertyType,
            string propertyName, string propertyDisplayName, int propertySeqNo)
        {
            return new ConfigPropertySpecSpecific(propertyType, propertyName, null, propertySeqNo, propertyDisplayName,
                "MPC", null, int.MaxValue, ConfigPropertySource.Context);
        }

        /// <summary>
        /// Throws ArgumentException on a mismatch. On success only PropertyName and CategoryName
        /// are set, and PropertyType stays Reserved.
        /// </summary>
        internal static ConfigPropertySpecSpecific Parse(string specifierText)
        {
            var prop = new ConfigPropertySpecSpecific();
            var m = prop.GetSpecifierTextRegexMatch(specifierText);
            if (m.Success)
            {
                prop.PropertyName = m.Groups["PROPID"].Value;
                prop.CategoryName = m.Groups["CATID"].Value;
            }
            else
                throw new ArgumentException(
                    string.Format("Argument doesn't match pattern for Specific dependencies: \"{0}\".", specifierText),
                    "specifierText");
            return prop;
        }

        public override ConfigPropertySpecBase Clone()
        {
            return new ConfigPropertySpecSpecific(this);
        }
    }
}
