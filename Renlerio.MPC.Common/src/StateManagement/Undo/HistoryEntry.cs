using Renlerio.Common;
using Renlerio.Common.Messaging;
using Renlerio.Core.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Renlerio.Common.Utility;

namespace Renlerio.MPC.Common.StateManagement.Undo
{
    /// <summary>
    /// This class represents a single, discrete point of history for the Cpq configurator,
    /// capable of "undo" (rolling the CPQ configuration back to the state it was before the change this history item represents did).
    /// </summary>
    public class HistoryEntry : IHistoryEntry
    {
        private readonly List<HistoryItemChangeBase> _changes = new List<HistoryItemChangeBase>();

        public HistoryEntry(CompatEngine affectedEngine, ConfigurationSnapshot snapshot)
        {
            Timestamp = DateTime.UtcNow;
            Snapshot = snapshot;
            AffectedEngine = affectedEngine;
        }

        public DateTime Timestamp { get; }

        public CompatEngine AffectedEngine { get; }

        public ConfigurationSnapshot Snapshot { get; }

        /// <summary>
        /// An entry with no recorded changes is never appended to history; see UndoContext.Dispose.
        /// </summary>
        public bool IsValid => (_changes.Count > 0);

        public string Description
        {
            get
            {
                if (_changes.Count == 0) return "No changes present.";
                else if (1 == _changes.Count) return _changes[0].ChangeKind + ": " + _changes[0].ChangeDesc;
                else
                {
                    // With several kinds of change, the description gives one group per kind; for
                    // example 5 Add Selection and 1 Set Model give "Add Selection: a, b, c, ...;
                    // Set Model: x".
                    var groups = _changes.GroupBy(x => x.ChangeKind, x => x).ToArray();
                    if (1 == groups.Length) return describeChangeGroup(groups[0]);
                    else return DelimitedString.Build(groups.Select(describeChangeGroup), "; ");
                }
            }
        }

        /// <summary>
        /// Undo all changes in this history collection.
        /// </summary>
        /// <returns>Result of the undo operation.</returns>
        internal ApplyHistoryResult Apply()
        {
            bool requiresFullReload = false;
            CompatEngineGraph graph = UserState.Get(false)?.CompatEngineGraph;
            // Both checks run before anything is changed, so a failure leaves the configuration as
            // it was.
            if (graph == null) throw new Exception("Unable to undo configurator change; the compatibility engine Graph is unavailable or cannot be resolved.");
            else if (!graph.IsValidConfig(AffectedEngine))
            {
                throw new Exception("Unable to undo configurator change; the target compatibility engine cannot be resolved.");
            }

            IMessageChannel client = MessageHelper.GetClientChannel();
            client.Send(1, "Begin undo operation.");

            // Changes are applied in the order they were recorded; reload-type changes reload the
            // configuration first, and then the snapshot is laid on top.
            foreach (HistoryItemChangeBase change in _changes)
            {
                if (change.RequiresFullReload)
                {
                    requiresFullReload = true;
                }
                change.Apply(AffectedEngine, client);
            }
            // The snapshot restore runs after the individual changes, so its values take
            // precedence over whatever the changes left behind.
            restoreFromSnapshot();

            client.Send(1, "End undo operation.");

            return new ApplyHistoryResult(requiresFullReload);
        }

        /// <summary>
        /// After changes are removed, option selections may need to be removed, too.
        /// This happens when a category is changed from multi-select to single-select, for example.
        /// The logic that makes that change does not clean up unselected options, leaving that up to us to undo.
        /// </summary>
        private void restoreFromSnapshot()
        {
            CompatEngineGraph graph = AffectedEngine.Graph;

            // These hold the reader's current position; each item is resolved against the most
            // recent Config, Category and Option items before it.
            CompatEngine? compatEngine = null;
            IPropSheetCalc? propSheet = null;
            UserCategory? category = null;
            Selection? selection = null;

            HashSet<string> existingSelectionIds = new HashSet<string>();

            foreach (var item in Snapshot.Data.EnumItems())
            {
                int col;
                switch (item.Type)
                {
                    case SnapshotItemType.Config:
                        // Finish the previous configuration's last category before switching.
                        deleteRemainingSelections(category, existingSelectionIds);
                        compatEngine = graph.GetCompatEngine(item.Id);
                        propSheet = compatEngine.Fps;
                        category = null;
                        selection = null;
                        break;
                    case SnapshotItemType.Category:
                        // Before we start a new category, we need to delete any options that should not be here.
                        // Do this with a helper function; it's used repeatedly.
                        deleteRemainingSelections(category, existingSelectionIds);

                        // Switch to a new category.
                        category = compatEngine!.CategoryOptionInfo.GetCategoryByClientId(item.Id);
                        // Every selection now in the category starts as a candidate for deletion;
                        // selections found in the snapshot are removed from that set below.
                        addCurrentSelectionIds(category, existingSelectionIds);
                        selection = null;
                        break;
                    case SnapshotItemType.Option:
                        selection = category!.Selections.GetById(item.Id);
                        // A selection is re-created when it is missing, or when a single-select
                        // category holds a different option under a matching id.
                        if (selection == null || (!category.IsMultiSelect && selection.ClientId != item.Id))
                        {
                            UserOption option = category.CategoryOptionInfo.LoadOptionByClientId(Selection.ExtractOptionId(item.Id));
                            selection = option.AddToConfig(item.Id, null);
                            string data;
                            if (item.TryGetAttribute(ConfigurationSnapshot.XmlSnapshot.XMLATTRIB_RID, out data)) selection.RecordId = data;
                            if (category.IsRuntimeCategory)
                            {
                                if (item.TryGetAttribute(ConfigurationSnapshot.XmlSnapshot.XMLATTRIB_RT_ID, out data)) selection.UpdateProperty("SalesCode", data, propSheet!, category.PropSheetInfo);
                                if (item.TryGetAttribute(ConfigurationSnapshot.XmlSnapshot.XMLATTRIB_RT_DESC, out data)) selection.UpdateProperty("Description", data, propSheet!, category.PropSheetInfo);
                                if (item.TryGetAttribute(ConfigurationSnapshot.XmlSnapshot.XMLATTRIB_RT_LONGDESC, out data)) selection.UpdateProperty("LongDescription", data, propSheet!, category.PropSheetInfo);
                                if (item.TryGetAttribute(ConfigurationSnapshot.XmlSnapshot.XMLATTRIB_RT_SUBCAT, out data)) selection.UpdateProperty("SubCatID", data, propSheet!, category.PropSheetInfo);
                            }
                        }
                        else
                        {
                            // This option was present before we made any changes; remove from the to-be-deleted lookup.
                            existingSelectionIds.Remove(item.Id);
                        }
                        break;
                    case SnapshotItemType.Property:
                        // Properties with no current selection are static ones, written under
                        // column 3.
                        if (selection == null) col = 3;
                        else col = selection.Col;

                        // The property id is read as a base-36 row number and looked up within the
                        // current category.
                        UserProperty property = category!.GetProperty(MathUtil.FromBase36(item.Id));
                        if (item.TryGetAttribute(ConfigurationSnapshot.XmlSnapshot.XMLATTRIB_ISOVERRIDDEN, out string? overridden))
                        {
                            // An overridden value is put back as input; a value that was not
                            // overridden is reset so the engine calculates it again.
                            if (overridden == "true") compatEngine!.UndoInputProperty(item.Value, property.Row, col);
                            else propSheet!.ResetCalculatedProperty(property.Row, col);
                        }
                        else
                        {
                            compatEngine!.UndoInputProperty(item.Value, property.Row, col);
                        }
                        break;
                }
            }

            // Delete remaining (pre-existing) options. No new ones should be present.
            deleteRemainingSelections(category, existingSelectionIds);
        }

        internal static string describeChangeGroup(IGrouping<string, HistoryItemChangeBase> group)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(group.Key);
            builder.Append(": ");
            builder.Append(string.Join(", ", group.Take(3).Select(x => x.ChangeDesc)));    // we only want a few samples, not all of them
            if (group.Count() > 3) builder.Append(", ...");
            return builder.ToString();
        }

        private static void deleteRemainingSelections(UserCategory? c, HashSet<string> selections)
        {
            // A null category occurs before the first Category item; the candidate set is left as
            // it is and cleared later.
            if (c == null || selections.Count == 0) return;
            foreach (string id in selections)
            {
                var sel = c.CategoryOptionInfo.GetSelectionByClientId(id);
                if (sel == null)
                {
                    // does not exist; ignore
                }
                else
                {
                    if (!c.IsMultiSelect && sel.ClientId != id)
                    {
                        // a single-selected option has been replaced; do not remove it
                        continue;
                    }
                    sel.Option.DeleteFromConfig(id, null);
                }
            }
            // Cleared so the next category begins with an empty candidate set.
            selections.Clear();
        }

        internal static void addCurrentSelectionIds(UserCategory c, HashSet<string> selections)
        {
            selections.AddRange(c.EnumSelections().Select(s => s.ClientId));
        }

        public void Add(HistoryItemChangeBase change) => _changes.Add(change);
    }
}
