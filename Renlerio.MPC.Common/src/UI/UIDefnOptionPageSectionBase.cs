/*
 * Base for page sections that list options and option groups. Derived sections fill the protected
 * option list with AddOption and register groups with AddGroup. The public members then read both
 * in insertion order, by index or by id. ResolveTemplates reads the section and item templates
 * from a data command, falling back to given defaults. The virtual members default to a
 * single-select, classic, non-configurable section with no client id, debug id or transform.
 */
using System.Collections.Generic;
using System.Linq;
using Renlerio.Common.DataAccess;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.Core.Utility;

namespace Renlerio.MPC.Common.UI
{
    public abstract class UIDefnOptionPageSectionBase : UIDefnPageSectionBase
    {
        /// <summary>
        /// Protected so derived sections can fill it directly as well as through AddOption.
        /// </summary>
        protected List<UIOptionBase> Options = new List<UIOptionBase>();
        private List<SectionGroup> _groups = new List<SectionGroup>();

        protected UIDefnOptionPageSectionBase(UIDefn uiDefn, string id, IPublishSetIdentifier publishSetIdentifier)
            : base(uiDefn, publishSetIdentifier)
        {
            Id = id;
        }

        public string Id { get; }

        public virtual string ClientId => null;

        public virtual string DebugId => null;

        public virtual ControlIdPrefix OptionIdPrefix => ControlIdPrefix.Unspecified;

        public virtual string HeadingText { get; protected internal set; }

        public bool HasConsolidatedPubSets { get; protected set; }

        #region StyleSheet properties

        public virtual string SectionTransformXsl => null;

        #endregion

        #region Options

        public bool HasOptions => Options.Count > 0;

        public int OptionCount => Options.Count;

        /// <summary>
        /// The null check matters because the field is not readonly; AddGroup recreates the list
        /// when it is null.
        /// </summary>
        public bool HasGroups => _groups != null && _groups.Count > 0;

        public UIOptionBase GetOptionByIndex(int index)
        {
            // Out-of-range indexes, including negatives, give null rather than throwing.
            return index >= 0 && index < Options.Count ? Options[index] : null;
        }

        public UIOptionBase GetOptionById(string id)
        {
            // Uses exact, case-sensitive comparison and returns the first match, or null when no
            // option has the id.
            return Options.FirstOrDefault(o => o.Id == id);
        }

        public IEnumerable<UIOptionBase> EnumOptions()
        {
            return Options;
        }

        public IEnumerable<SectionGroup> EnumGroups()
        {
            return _groups;
        }

        #endregion

        public virtual bool IsMultiSelect => false;

        public virtual bool IsRuntimeCategory => false;

        public virtual bool IsConfigurable => false;

        public virtual bool HasWebUploadDefinition => false;

        public virtual CategorySelectMode SelectMode => CategorySelectMode.Classic;

        public virtual OptionSelectability OptionSelectability => OptionSelectability.OneOption;

        protected void AddOption(UIOptionBase option)
        {
            Options.Add(option);
        }

        protected void AddGroup(SectionGroup group)
        {
            if (_groups == null) _groups = new List<SectionGroup>();
            // Groups are de-duplicated by id with StringExt.AreEqual, so the first group added
            // with an id is kept and later ones are ignored.
            if (_groups.Any(x => StringExt.AreEqual(x.Id, group.Id))) return;

            _groups.Add(group);
        }

        /// <summary>
        /// Only the first row is read. Column 0 gives the section template and column 1 the item
        /// template, each replacing its default only when not DB null. With no rows, both defaults
        /// are kept. The command is disposed here, so callers must not reuse it.
        /// </summary>
        protected void ResolveTemplates(DataCommand cm, string defaultSectionTemplate, string defaultItemTemplate)
        {
            string sectionTemplate = defaultSectionTemplate;
            string itemTemplate = defaultItemTemplate;
            using (cm)
            using (var dr = Data.GetDataReader(cm))
            if (dr.Read())
            {
                if (!dr.IsDBNull(0)) sectionTemplate = dr.GetString(0);
                if (!dr.IsDBNull(1)) itemTemplate = dr.GetString(1);
            }
            SectionTemplate = sectionTemplate;
            ItemTemplate = itemTemplate;
        }

        [System.Diagnostics.DebuggerDisplay("{SeqNo}, {Id}, {Description}")]
        public sealed class SectionGroup
        {
            internal SectionGroup(SectionGroup parent, int publishSetId, string id, string description, int seqNo = 0) : this(publishSetId, id, description, seqNo)
            {
                Parent = parent;
            }

            internal SectionGroup(int publishSetId, string id, string description, int seqNo)
            {
                PublishSetId = publishSetId;
                // A null or empty id becomes "_NOGROUP", the same bucket name CategoryOptionHelper
                // uses for options without a group, and the description falls back to the id.
                Id = string.IsNullOrEmpty(id) ? "_NOGROUP" : id;
                Description = description ?? Id;
                SeqNo = seqNo;
                OverviewUrl = string.Empty;
            }

            /// <summary>
            /// Follows Parent links up to the group that has none; a top-level group returns
            /// itself.
            /// </summary>
            public SectionGroup Root
            {
                get
                {
                    var group = this;
                    while (group.Parent != null)
                        group = group.Parent;
                    return group;
                }
            }

            public SectionGroup Parent { get; }
            /// <summary>
            /// Combines id and publish set id with invariant digits, e.g. id "_NOGROUP" with
            /// publish set 12 gives "_NOGROUP_12", so equal group ids from different publish sets
            /// stay distinct.
            /// </summary>
            public string ClientId => Id + "_" + PublishSetId.ToString(System.Globalization.CultureInfo.InvariantCulture);
            public string Id { get; }
            public string Description { get; }
            public int PublishSetId { get; }
            public int SeqNo { get; }
            public string OverviewUrl { get; }
        }
    }
}
