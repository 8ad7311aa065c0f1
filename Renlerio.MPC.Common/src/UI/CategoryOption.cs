/*
 * Wraps one selectable option of a category for the UI page, together with the property values
 * attached to it. A CategoryOption can be built from a user sort option, from a selection, or as a
 * synthetic "none" entry through GetNoneOption. Whichever source object it is built from is handed
 * to UIOptionBase for later identity and display-state checks. Property values are appended with
 * AddProperty and read back in insertion order, or looked up by id. CategoryOptionHelper buckets
 * any sequence of options into lists keyed by their Group, with options that have no group under
 * "_NOGROUP".
 */
using System.Collections.Generic;
using Renlerio.Common.Configuration;
using Settings = Renlerio.Common.Configuration.Settings;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Collections;

namespace Renlerio.MPC.Common.UI
{
    public sealed class CategoryOption : UIOptionBase
    {
        private readonly List<OptionProp> _props = new List<OptionProp>();

        /// <summary>
        /// Builds from a sort option. The client id is derived through Selection.GetSelectionId
        /// from the wrapped option, and the instance id is passed only when the sort option carries
        /// a selection. The sort option itself becomes the source object.
        /// </summary>
        public CategoryOption(CategoryPageSection pageSection, UserSortOption opt)
            : base(pageSection, opt.Id, Selection.GetSelectionId(opt.Option), opt.Selection?.InstanceId, opt, opt.Category.Id, opt.Category.ClientId, opt.Category.JoinedToCat?.ClientId)
        {
            Category = opt.Category;
        }
        /// <summary>
        /// Builds from a selection, which supplies every id and becomes the source object.
        /// ChildControlDisplayState can therefore read the selection's own state when it is a
        /// Selection.
        /// </summary>
        public CategoryOption(CategoryPageSection pageSection, ISelection sel)
    : base(pageSection, sel.Id, sel.ClientId, sel.InstanceId, sel, sel.Category.Id, sel.Category.ClientId, sel.Category.JoinedToCat?.ClientId)
        {
            Category = sel.Category;
        }
        /// <summary>
        /// Builds a synthetic option with no selection id, no source object and no joined-category
        /// client id. GetNoneOption uses it this way.
        /// </summary>
        public CategoryOption(CategoryPageSection pageSection, UserCategory cat, string id, string clientId) : base(pageSection, id, clientId, null, null, cat.Id, cat.ClientId)
        {
            Category = cat;
        }


        /// <summary>
        /// Builds the "none" entry for a category and derives its three standard flags by inverting
        /// the other options. A flag stays true only if no option of the category has it. For
        /// example, if any option is IsStandard, the none option is not standard; if none is, it
        /// is.
        /// </summary>
        public static CategoryOption GetNoneOption(CategoryPageSection pageSection, UserCategory cat)
        {
            var isStandard = true;
            var isBaseStandard = true;
            // The variant flag can only be true when the category's model has a non-empty variant
            // id; without one it stays false whatever the options say.
            var isVariantStandard = !string.IsNullOrEmpty(cat.CategoryOptionInfo.Model.ModelVariantId);
            foreach(var op in cat.EnumOptions())
            {
                if (op.IsStandard)
                {
                    isStandard= false;
                }
                if (op.IsBaseStandard)
                {
                    isBaseStandard = false;
                }
                if (op.IsVariantStandard)
                {
                    isVariantStandard = false;
                }
            }

            // The id "_NOSEL" is what UIOptionBase.IsNoneOption checks for. The entry is
            // pre-selected only when the section has no selections, and it is locked when the
            // section shows either the option-locked or the category-locked state.
            return new CategoryOption(pageSection, cat, "_NOSEL", pageSection.ClientId)
            {
               Description = "_NOSEL", Group = "_NOSEL",Selected = !pageSection.HasSelections, IsStandard = isStandard, IsBaseStandard = isBaseStandard, IsVariantStandard = isVariantStandard, Locked = pageSection.DisplayState == ClientDisplayState.CategoryOptionLocked || pageSection.DisplayState == ClientDisplayState.CategoryLocked
            };
        }

        public IUserCategory Category { get; }

        /// <summary>
        /// Returns null unless the debug id settings include options; otherwise it returns the id
        /// with a "co:" prefix, e.g. Id "A1" gives "co:A1".
        /// </summary>
        public override string DebugId =>  UIDefn.DebugIds.HasFlag(Settings.DebugIdInclusion.Options) ? "co:" + Id : null;

        public bool Error { get; internal set; }
        public bool Disabled { get; internal set; }
        public bool Locked { get; internal set; }
        public bool LockedProps { get; internal set; }
        public bool AllowIncompat { get; internal set; }
        public bool HideIncompat { get; internal set; }
        public bool Hidden { get; internal set; }

        public int ExplicitSortIndex { get; internal set; }

        public int DraftExplicitSortIndex { get; internal set; }





        public void AddProperty(OptionProp prop)
        {
            _props.Add(prop);
        }

        /// <summary>
        /// Returns the live list in the order the properties were added, so callers see later
        /// AddProperty calls too.
        /// </summary>
        public IEnumerable<OptionProp> EnumProps()
        {
            return _props;
        }

        /// <summary>
        /// The option's property of the given id (ignoring case), or null when the option has none.
        /// </summary>
        public OptionProp ResolvePropertyValue(string propertyId)
        {
            return _props.Find(p => p.PropertyId.IsEqualTo(propertyId));
        }

        public override string ClientJS()
        {
            return "chg(event);";
        }
    }

    public static class CategoryOptionHelper
    {
        /// <summary>
        /// Groups category options. It shares byGroupImpl with the base-type overload below so that
        /// callers keep their element type.
        /// </summary>
        public static CaseInsensitiveDictionary<List<CategoryOption>> ByGroup(this IEnumerable<CategoryOption> options)
        {
            return byGroupImpl(options);
        }

        public static CaseInsensitiveDictionary<List<UIOptionBase>> ByGroup(this IEnumerable<UIOptionBase> options)
        {
            return byGroupImpl(options);
        }

        /// <summary>
        /// Options keep their input order within each group's list.
        /// </summary>
        private static CaseInsensitiveDictionary<List<T>> byGroupImpl<T>(this IEnumerable<T> options) where T : UIOptionBase
        {
            var dict = new CaseInsensitiveDictionary<List<T>>();

            foreach (var opt in options)
                dict.Add(opt.Group ?? "_NOGROUP", opt);

            return dict;
        }

        /// <summary>
        /// Creates the list the first time a key is seen and then appends, so repeated keys gather
        /// into one list instead of throwing on a duplicate key.
        /// </summary>
        private static void Add<T>(this CaseInsensitiveDictionary<List<T>> dict, string key, T value) where T : UIOptionBase
        {
            List<T> list;
            if (!dict.TryGetValue(key, out list))
            {
                list = new List<T>();
                dict.Add(key, list);
            }
            list.Add(value);
        }
    }
}
