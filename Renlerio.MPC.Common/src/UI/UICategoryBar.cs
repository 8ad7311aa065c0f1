/*
 * Builds the list of entries for a category bar from one of two sources: a user's category option
 * info, or a set of option page section groups. Two adapters, CategoryItem and Item, wrap those
 * sources behind the ICategory interface. Each adapter reads through to the wrapped object on
 * every property access instead of copying values. The constructor decides grouping once and
 * passes that flag to each adapter. An adapter with grouping on builds a fresh ICategoryGroup when
 * Group is read, and one with grouping off returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Renlerio.Common.Security;

using Renlerio.MPC.Common.StateManagement;


namespace Renlerio.MPC.Common.UI
{

    public sealed class UICategoryBar
    {
        #region Fields

        /// <summary>
        /// Holds the adapters built by the constructor, in source order. No shown code adds to or
        /// removes from this list afterwards.
        /// </summary>
        private readonly List<ICategory> Categories;
        private readonly bool _groupCategories;

        #endregion


        #region Construction 

        public UICategoryBar(IUserCategoryOptionInfo categoryOptionInfo, UserAccess userAccess)
        {

            // A category is kept only if its heading and options are not hidden and it is not
            // merged into another category through JoinBehavior.Merge. It must also have options,
            // unless the user can edit. For example, a visible category with HasOptions false
            // appears only for editors.
            Categories = categoryOptionInfo.EnumCategoriesForDisplay()
                .Where(cat => !cat.HideHeading
                                && !cat.HideOptions
                                && (userAccess.CanEdit() || cat.HasOptions)
                                && cat.JoinBehavior != JoinBehavior.Merge)
                .Select(cat => new CategoryItem(cat, categoryOptionInfo.WillRenderSuperCategories))
                .Cast<ICategory>()
                .ToList();

            // The same flag goes to every CategoryItem, so either all items produce groups or none
            // do.
            _groupCategories = categoryOptionInfo.WillRenderSuperCategories;
        }
        /// <summary>
        /// Builds the bar from section groups. No filtering is applied, so every group becomes an
        /// Item.
        /// </summary>
        public UICategoryBar(IEnumerable<UIDefnOptionPageSectionBase.SectionGroup> items)
        {
            // The sequence is read twice (by Any and by Select), so a non-array source is copied
            // into an array once. A null items argument makes ToArray throw.
            var enumerable = items as UIDefnOptionPageSectionBase.SectionGroup[] ?? items.ToArray();

            // Grouping turns on if any group has a parent. For example, with three groups of which
            // one has a parent, all three get the flag, but the two without a parent still return
            // a null Group.
            _groupCategories = enumerable.Any(x => x.Parent != null);
            Categories = enumerable.Select(item => new Item(item, _groupCategories))
                .Cast<ICategory>().ToList();

        }

        #endregion


        #region Public properties and methods

        public bool GroupCategories => _groupCategories;

        public IEnumerable<ICategory> EnumCategories()
        {
            return Categories.Cast<ICategory>();
        }

        #endregion

        /// <summary>
        /// Common read-only view of a bar entry, so the two sources can be rendered the same way.
        /// </summary>
        public interface ICategory
        {
            String CategoryId { get; }
            String ClientId { get; }
            Boolean Disabled { get; }
            Boolean Error { get; }
            bool HasSel { get; }
            ClientDisplayState DisplayState { get; }
            String TabId { get; }
            InitialPinState InitialPinState { get; }
            ICategoryGroup Group { get; }
            String DisplayText { get; }
            bool HideIncompatOptions { get; }
            string OverviewUrl { get; }
        }

        /// <summary>
        /// Describes the heading a category is grouped under: a super-category or a parent section
        /// group.
        /// </summary>
        public interface ICategoryGroup
        {
            String Id { get; }
            String Description { get; }
            string OverviewUrl { get; }
        }

        /// <summary>
        /// Copies Id, Description and OverviewUrl when constructed, so later changes to the source
        /// object are not reflected.
        /// </summary>
        private class CategoryGroup : ICategoryGroup
        {
            #region Construction

            public CategoryGroup(SuperCategory superCategory)
            {
                Id = superCategory.Id;
                Description = superCategory.Description;
                OverviewUrl = superCategory.OverviewUrl;
            }

            public CategoryGroup(UIDefnOptionPageSectionBase.SectionGroup group)
            {
                Id = group.Id;
                Description = group.Description;
                OverviewUrl = group.OverviewUrl;
            }

            #endregion

            #region I/F ICategoryGroup
            
            public string Id { get; private set; }


            public string Description { get; private set; }


            public string OverviewUrl { get; private set; }


            #endregion
        }

        /// <summary>
        /// Adapter over a UserCategory. Each property returns the category's current value.
        /// </summary>
        private class CategoryItem : ICategory
        {
            #region Fields
            
            private readonly UserCategory _category;
            private readonly bool _useGrouping;

            #endregion
            
            
            #region Construction
            
            public CategoryItem(UserCategory category, bool useGrouping)
            {
                _category = category;
                _useGrouping = useGrouping;
            }
            
            #endregion


            #region I/F ICategory

            public string CategoryId
            {
                get { return _category.Id; }
            }

            /// <summary>
            /// True only when the category's incompatible-option behavior is Hide. Any other
            /// behavior yields false.
            /// </summary>
            public bool HideIncompatOptions { get { return _category.IncompatOptionBehavior == IncompatOptionBehavior.Hide; } }

            public bool Disabled
            {
                get { return _category.Excluded; }
            }

            public bool Error
            {
                get { return _category.Error; }
            }
            public bool HasSel
            {
                get { return _category.HasSelections; }
            }
            public ClientDisplayState DisplayState
            {
                get { return _category.DisplayState; }
            }

            public string ClientId
            {
                get { return _category.ClientId; }
            }

            public string TabId
            {
                get
                {
                    // A category with no config tab reports the id of the unassigned master tab.
                    return _category.ConfigTab != null
                               ? _category.ConfigTab.Id
                               : MasterConfigTab.Unassigned.Id;
                }
            }

            public InitialPinState InitialPinState
            {
                get { return _category.InitialPinState; }
            }

            public ICategoryGroup Group
            {
                get
                {
                    // Each read creates a new CategoryGroup, so two reads return distinct objects
                    // with equal values.
                    return !_useGrouping
                               ? null
                               : new CategoryGroup(_category.SuperCategory);
                }
            }

            public string DisplayText
            {
                get { return _category.Description; }
            }

            public string OverviewUrl => _category.OverviewUrl;

            #endregion
        }
        
        /// <summary>
        /// Adapter over a section group. Apart from ids, text and the overview link, it returns
        /// fixed values: enabled, not disabled, no error, no selection, normal pin state and the
        /// unassigned tab.
        /// </summary>
        private class Item : ICategory
        {
            #region Fields
            
            private readonly UIDefnOptionPageSectionBase.SectionGroup _item;
            private readonly bool _useGrouping;

            #endregion
            
            
            #region Construction
            
            public Item(UIDefnOptionPageSectionBase.SectionGroup item, bool useGrouping)
            {
                _item = item;
                _useGrouping = useGrouping;
            }
            
            #endregion


            #region I/F ICategory

            public string CategoryId
            {
                get { return _item.Id; }
            }

            /// <summary>
            /// Section groups carry no incompatible-option setting, so this is always false.
            /// </summary>
            public bool HideIncompatOptions { get { return false; } }


            public bool Disabled
            {
                get { return false; }
            }

            public bool Error
            {
                get { return false; }
            }
            public bool HasSel
            {
                get { return false; }
            }
            public ClientDisplayState DisplayState
            {
                get { return ClientDisplayState.Enabled; }
            }

            public string ClientId
            {
                get { return _item.ClientId; }
            }

            public string TabId
            {
                get { return MasterConfigTab.Unassigned.Id; }
            }

            public InitialPinState InitialPinState
            {

                get { return InitialPinState.Normal; }
            }

            public ICategoryGroup Group
            {
                get
                {
                    // Null either when grouping is off for the bar or when this group has no
                    // parent. Otherwise a new group is built from the parent on each read.
                    return !_useGrouping || _item.Parent == null
                               ? null
                               : new UICategoryBar.CategoryGroup(_item.Parent);
                }
            }

            public string DisplayText
            {
                get { return _item.Description; }
            }

            public string OverviewUrl => _item.OverviewUrl;

            #endregion
        }
        
    }

}
