/*
 * Collects UI elements through AddItemIfUnique under prefixed keys. Categories use "C:" plus their
 * client id and options use "O:" plus their id, so the two kinds never share a key.
 */
using System.Collections.Generic;
using Renlerio.Common;

namespace Renlerio.MPC.Common
{
    internal sealed class UIElementCollection : IndexedDictionaryBase<IUIElement>
    {
        internal UIElementCollection()
            : base(true)
        {
        }

        /// <summary>
        /// Elements that are neither a UserCategory nor a UserOption are ignored. With
        /// addParentAlso the option's category is added too, and the cast throws if that category
        /// is not a UserCategory.
        /// </summary>
        public void Add(IUIElement value, bool addParentAlso)
        {
            UserCategory cat = value as UserCategory;
            if (cat != null)
            {
                add(cat);
                return;
            }

            UserOption opt = value as UserOption;
            if (opt != null)
            {
                add(opt);
                if (addParentAlso)
                    add((UserCategory)opt.Category);
            }
        }

        private void add(UserCategory cat)
        {
            AddItemIfUnique(("C:" + cat.ClientId), cat);
        }

        private void add(UserOption opt)
        {
            AddItemIfUnique(("O:" + opt.Id), opt);
        }

        public IEnumerable<IUIElement> EnumElements()
        {
            return GetValues();
        }
    }
}
