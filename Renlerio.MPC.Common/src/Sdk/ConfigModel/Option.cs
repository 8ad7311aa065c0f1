/*
 * Holds an option chosen within a category and the selections made for it, in creation order. Id
 * must be set before CreateSelection, because the Selection constructor throws for an option
 * without an Id.
 */
using System.Collections.Generic;

namespace Renlerio.MPC.Common.Sdk.ConfigModel
{
    public sealed class Option : IOption
    {
        private readonly List<Selection> _selections;

        internal Option(Category category)
        {
            this.Category = category;
            _selections = new List<Selection>();
        }

        /// <summary>
        /// Returns null for any index outside the list instead of throwing.
        /// </summary>
        private Selection getSelection(int index)
        {
            return index >= 0 && index < _selections.Count ? _selections[index] : null;
        }

        ICategory IOption.Category => this.Category;

        public string Id { get; set; }

        public string RuntimeId { get; set; }

        IEnumerable<ISelection> IOption.Selections => _selections;

        public int SelectionCount => _selections.Count;

        ISelection IOption.this[int index] => getSelection(index);

        public Selection CreateSelection()
        {
            var ret = new Selection(this);
            _selections.Add(ret);
            return ret;
        }

        /// <summary>
        /// Removes this exact instance, if present, and leaves the rest in order.
        /// </summary>
        internal void DeleteSelectionInternal(Selection selection)
        {
            _selections.Remove(selection);
        }

        public Category Category { get; }

        public IEnumerable<Selection> Selections => _selections;

        public Selection this[int index] => getSelection(index);
    }
}
