using Renlerio.Common;
using Renlerio.Common.Messaging;
using Renlerio.Core.Utility;
using System;
using System.Diagnostics;

namespace Renlerio.MPC.Common.StateManagement.Undo
{
    /// <summary>
    /// An individual unit of undoable change for the configurator
    /// </summary>
    public abstract class HistoryItemChangeBase
    {
        /// <summary>
        /// Apply the change of this instance and report messaging information via the messaging channel argument
        /// </summary>
        public abstract void Apply(CompatEngine engine, IMessageChannel channel);

        /// <summary>
        /// Returns the change kind name for this change
        /// </summary>
        protected internal abstract string ChangeKind
        {
            get;
        }

        /// <summary>
        /// Returns a description of this change
        /// </summary>
        protected internal abstract string ChangeDesc
        {
            get;
        }

        /// <summary>
        /// Returns a flag indicating whether applying changes requires a full reload of the configuration
        /// </summary>
        protected internal virtual bool RequiresFullReload => false;
    }

    /// <summary>
    /// Represents an input change to a property value.
    /// </summary>
    public sealed class SetPropertyChange : HistoryItemChangeBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="property">The initial property value</param>
        /// <param name="category">The category</param>
        /// <param name="origValue">The original value</param>
        /// <param name="newValue">The new value</param>
        public SetPropertyChange(UserProperty property, UserCategory? category, object origValue, object newValue)
        {
            Category = category;
            Property = property;
            OriginalValue = origValue;
            NewValue = newValue;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="property">The initial property value</param>
        /// <param name="selection">The selection</param>
        /// <param name="origValue">The original value</param>
        /// <param name="newValue">The new value</param>
        public SetPropertyChange(UserProperty property, Selection? selection, object origValue, object newValue)
        {
            Property = property;
            Selection = selection;
            // Requires a non-null selection; the category comes from it.
            Category = selection.Category;
            OriginalValue = origValue;
            NewValue = newValue;
        }

        public string FullyQualifiedPropId => Category.Id + "." + Property.Id;

        public UserProperty Property { get; }

        public Selection? Selection { get; }

        public IUserCategory? Category { get; }

        public object OriginalValue { get; }

        public object NewValue { get; }

        protected internal override string ChangeKind => "Set Property";

        protected internal override string ChangeDesc => (null == this.Selection
            ? $"[{FullyQualifiedPropId}] ({Property.ClientId}), Value: {NewValue}"
            : $"[{FullyQualifiedPropId}] ({Property.ClientId}), Option {Selection.Id} ({Selection.ClientId}), Value: {NewValue}");

        /// <summary>
        /// Does nothing here; the property value is put back by the snapshot restore.
        /// </summary>
        public override void Apply(CompatEngine engine, IMessageChannel channel)
        {
        }
    }

    /// <summary>
    /// Represents a change in Draft Mode.
    /// </summary>
    public sealed class DraftModeChange : HistoryItemChangeBase
    {
        public DraftModeChange(bool origValue, bool newValue)
        {
            OriginalValue = origValue;
            NewValue = newValue;
        }

        public bool OriginalValue { get; }

        public bool NewValue { get; }

        protected internal override string ChangeKind => "Change Draft Mode";

        protected internal override string ChangeDesc => $"{OriginalValue} --> {NewValue}";

        /// <summary>
        /// Undo the change of the IsDraft property of the engine.
        /// </summary>
        public override void Apply(CompatEngine engine, IMessageChannel channel)
        {
            engine.IsDraft = OriginalValue;
        }
    }

    /// <summary>
    /// Represents adding an option
    /// </summary>
    public sealed class AddSelectionChange : HistoryItemChangeBase
    {
        public AddSelectionChange(ISelection selection)
        {
            Debug.Assert(selection != null, "Invalid selection object for Undo History (AddSelectionChange); cannot be NULL.");
            Selection = selection;
        }

        public ISelection Selection { get; }

        protected internal override string ChangeKind => "Add Selection";

        protected internal override string ChangeDesc => Selection.Id + " (" + Selection.ClientId + ")";

        /// <summary>
        /// Remove the added option.
        /// </summary>
        public override void Apply(CompatEngine engine, IMessageChannel channel)
        {
            // Looks up the live category and selection by id, because the stored selection object
            // may be stale after later changes.
            UserCategory category = engine.CategoryOptionInfo.GetCategoryById(Selection.Category.Id);
            Selection selection2 = category.Selections.GetById(Selection.ClientId);
            selection2.Option.DeleteFromConfig(Selection.ClientId);
        }
    }

    /// <summary>
    /// Represents removing an option
    /// </summary>
    public sealed class RemoveSelectionChange : HistoryItemChangeBase
    {
        public RemoveSelectionChange(Selection selection)
        {
            Debug.Assert(selection != null, "Invalid selection object for Undo History (RemoveSelectionChange); cannot be NULL.");
            Selection = selection;
        }

        public Selection Selection { get; }

        protected internal override string ChangeKind => "Remove Selection";

        protected internal override string ChangeDesc => Selection.Id + " (" + Selection.ClientId + ")";

        public override void Apply(CompatEngine engine, IMessageChannel channel)
        {
            // The current process for removing selections from a category does not use "delete from config" for any category.
        }
    }

    /// <summary>
    /// Represents removing an option
    /// </summary>
    public sealed class RemoveOptionChange : HistoryItemChangeBase
    {
        public RemoveOptionChange(UserOption option)
        {
            Debug.Assert(option != null, "Invalid option object for Undo History (RemovOptionChange); cannot be NULL.");
            Option = option;
        }

        public UserOption Option { get; }

        protected internal override string ChangeKind => "Remove Option";

        protected internal override string ChangeDesc => Option.Id + " (" + Option.ClientId + ")";

        public override void Apply(CompatEngine engine, IMessageChannel channel)
        {
            // The current process for removing selections from a category does not use "delete from config" for any category.
        }
    }

    /// <summary>
    /// Represents a change to the None option in Category Dependencies
    /// </summary>
    public sealed class NoneOptionChange : HistoryItemChangeBase
    {
        public NoneOptionChange(UserCategory cat)
        {
            Debug.Assert(cat != null, "Invalid category object for history (NoneOptionChange); cannot be NULL.");
            Category = cat;
        }

        public UserCategory Category { get; }

        protected internal override string ChangeKind => "None Selection";

        protected internal override string ChangeDesc => Category.Id + " (" + Category.ClientId + ")";

        public override void Apply(CompatEngine engine, IMessageChannel channel)
        {
            // For now, we can't undo this. Not having an undo function has
            // never been an issue because allowing this would be a
            // misrepresentation of what would actually be happening.
            // The revert only reverts the visuals of a nonexistent change,
            // meaning that the actual options selected are still different
            // than what is shown. It would be more for UI consistency than
            // functionality. So we're only doing this to get the None Option
            // changes show up in the "Undo things" list and thus not confuse
            // the user who sees the list after an "undo operation."
        }
    }

    /// <summary>
    /// Represents a change resulting from Fixing compatibility errors.
    /// </summary>
    public sealed class FixErrorsChange : HistoryItemChangeBase
    {
        protected internal override string ChangeKind => "Action";

        protected internal override string ChangeDesc => "Fix compatibility errors";

        public override void Apply(CompatEngine engine, IMessageChannel channel)
        {
            // For now, we can't undo this. Not having an undo function has
            // never been an issue because allowing this would be a misrepresentation
            // of what would actually be happening. The revert only reverts the
            // visuals of a nonexistent change, meaning that the actual options
            // selected are still different than what is shown. It would be
            // more for UI consistency than functionality. So we're only doing this
            // to get these changes show up in the "Undo things" list
            // and thus not confuse the user who sees the list after an "undo operation."
        }
    }

    /// <summary>
    /// Represents a reset of the Property Selections
    /// </summary>
    public sealed class ResetPropertyChange : HistoryItemChangeBase
    {
        public ResetPropertyChange(Selection selection, UserProperty property)
        {
            Selection = selection;
            Property = property;
        }

        public string FullyQualifiedPropId => Selection.Category.Id + "." + Property.Id;

        public UserProperty Property { get; }

        public Selection Selection { get; }

        protected internal override string ChangeKind => "Action";

        protected internal override string ChangeDesc => "Reset property [" + FullyQualifiedPropId + "] (" + Property.ClientId + ")";

        public override void Apply(CompatEngine engine, IMessageChannel channel)
        {
            // For now, we can't undo this. Not having an undo function has
            // never been an issue because we have no way to re-select the option.
        }
    }

    /// <summary>
    /// Represents a reset of all Selections in the Category
    /// </summary>
    public sealed class ResetCategoryChange : HistoryItemChangeBase
    {
        public ResetCategoryChange(UserCategory category)
        {
            Category = category;
        }

        public UserCategory Category { get; }

        protected internal override string ChangeKind => "Action";

        protected internal override string ChangeDesc => ("Reset category [" + Category.Id + "] (" + Category.ClientId + ")");

        public override void Apply(CompatEngine engine, IMessageChannel channel)
        {
            // For now, we can't undo this. Not having an undo function has
            // never been an issue because we have no way to re-select the options.
        }
    }

    /// <summary>
    /// Represents a reset of all Selections in the Category
    /// </summary>
    public sealed class ResetAllSelectionsChange : HistoryItemChangeBase
    {
        public ResetAllSelectionsChange(UserCategory category)
        {
            Category = category;
        }

        public UserCategory Category { get; }

        protected internal override string ChangeKind => "Action";

        protected internal override string ChangeDesc => ("Reset all selections in category [" + Category.Id + "] (" + Category.ClientId + ")");

        public override void Apply(CompatEngine engine, IMessageChannel channel)
        {
            // For now, we can't undo this. Not having an undo function has
            // never been an issue because we have no way to re-select the options.
        }
    }

    /// <summary>
    /// Represents a change in Model
    /// </summary>
    public sealed class SetModelChange : HistoryItemChangeBase
    {
        private readonly string _origConfigXml;

        public SetModelChange(PriceListModelIdentifier modelId, PriceListModelIdentifier originalModelId, string origConfigXml)
        {
            ModelId = modelId;
            OriginalModelId = originalModelId;
            _origConfigXml = origConfigXml;
        }

        public PriceListModelIdentifier OriginalModelId { get; }

        public PriceListModelIdentifier ModelId { get; }

        protected internal override string ChangeKind => "Set Model";

        protected internal override string ChangeDesc => $"{OriginalModelId} changed to {ModelId}";

        /// <summary>
        /// Reloading the saved configuration replaces the model, so the caller must reload the
        /// whole configuration.
        /// </summary>
        protected internal override bool RequiresFullReload => true;

        /// <summary>
        /// Undo user-level modifications on all categories (de-select old selections, select new ones).
        /// </summary>
        public override void Apply(CompatEngine engine, IMessageChannel channel)
        {
            // We need to restore the model ID to that which it was before,
            // which requires bringing the CPQ configuration back to PO state.
            // If you just call the method that resets the model, you'll clear
            // out the override values, which would go against the whole point
            // "Undo" functionality for CPQ.
            engine.ReloadConfiguration(_origConfigXml, false, resetConfigID: true);
        }
    }

    /// <summary>
    /// Represents a change in the Effective Configuration Date
    /// </summary>
    public sealed class EffectiveDateChange : HistoryItemChangeBase
    {
        private readonly string _origConfigXml;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="origConfigXml"></param>
        /// <param name="newDate"></param>
        public EffectiveDateChange(string origConfigXml, DateTime? newDate)
        {
            _origConfigXml = origConfigXml;
            NewDate = newDate;
        }

        public DateTime? NewDate { get; }

        protected internal override string ChangeKind => "Set Effective Configuration Date";

        protected internal override string ChangeDesc => "Configuration effective date " + (!NewDate.HasValue ? "reset to default." : string.Format("changed to {0:yyyy-MM-dd}", NewDate));

        protected internal override bool RequiresFullReload => true;

        /// <summary>
        /// Undo the change
        /// </summary>
        public override void Apply(CompatEngine engine, IMessageChannel channel)
        {
            // The configuration ID is not reset here, unlike the model undo.
            engine.ReloadConfiguration(_origConfigXml, false);
        }
    }
}
