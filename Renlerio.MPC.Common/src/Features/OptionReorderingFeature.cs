/*
 * Supports user reordering of selected options within a category. OptionReorderingFeatureBond
 * decides, per category and user, whether the feature is on; only then does it hand out markup
 * from OptionReorderingFeature. That markup consists of tagged table bodies, indicator and handle
 * spans, and retain and revert links that call client script with the category's client id.
 * HandleClientMessage applies SORT_AT, REVERT and RETAIN messages to the category found by its
 * client id, then replies with the message type plus _COMPLETE.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renlerio.Common.Security;
using Renlerio.MPC.Common.Controls;
using Renlerio.MPC.Common.UI;
using Renlerio.MPC.Common.UI.Components;
using Renlerio.MPC.Common.UI.PostbackPayloads;
using Renlerio.MPC.Common.Web;
using static Renlerio.MPC.Common.UI.Components.FluentExtensions;

namespace Renlerio.MPC.Common.Features
{
    public sealed class OptionReorderingFeatureBond
    {
        private readonly IUserCategory _category;
        private readonly UserAccess _userAccess;

        public OptionReorderingFeatureBond(IUserCategory category, UserAccess userAccess)
        {
            _category = category;
            _userAccess = userAccess;
        }

        public CategorySorting Settings => _category?.DisplaySettings?.Sorting;

        /// <summary>
        /// Requires a multi-select category, the reordering setting explicitly true, edit rights,
        /// and no joined merge categories. A null category gives false before _userAccess is
        /// touched.
        /// </summary>
        public bool IsEnabled =>
            _category is { IsMultiSelect: true } && Settings?.AllowOptionReordering == true && _userAccess.CanEdit() && _category.JoinedMergeCats.Count == 0;

        /// <summary>
        /// The table bodies come back null when disabled, while the control and menu methods return
        /// an empty sequence.
        /// </summary>
        public FluentHtmlElement GenerateSelectedTableBody() => IsEnabled ? OptionReorderingFeature.SelectedTableBody : null;

        public FluentHtmlElement GenerateUnselectedTableBody() => IsEnabled ? OptionReorderingFeature.UnselectedTableBody : null;

        public IEnumerable<FluentHtmlElement> GenerateFeatureControls() => IsEnabled ? OptionReorderingFeature.GetFeatureControls() : Enumerable.Empty<FluentHtmlElement>();

        public IEnumerable<FluentHtmlElement> GenerateFeatureMenu() => IsEnabled ? OptionReorderingFeature.GetFeatureMenu(_category.ClientId) : Enumerable.Empty<FluentHtmlElement>();
    }

    public static class OptionReorderingFeature
    {
        public const string FeatureName = "OPTION_REORDERING";

        private static StringCacheEntry Strings => StringCache.GetStrings();

        /// <summary>
        /// The two bodies differ only in their data-grouptype value.
        /// </summary>
        public static FluentHtmlElement SelectedTableBody => "tbody".AsHtmlElement().Having("data-grouptype".AsAttribute().WithValue("selected"));

        public static FluentHtmlElement UnselectedTableBody => "tbody".AsHtmlElement().Having("data-grouptype".AsAttribute().WithValue("unselected"));
        public static IEnumerable<FluentHtmlElement> GetFeatureControls()
        {
            yield return "span".AsHtmlElement().Having("class".AsAttribute().WithValue("xSort-indicator"));
            yield return "span".AsHtmlElement().Having("class".AsAttribute().WithValue("xSort-handle"));
        }

        public static IEnumerable<FluentHtmlElement> GetFeatureMenu(string categoryClientId)
        {
            // The category client id is embedded in single quotes inside each onclick script call,
            // and the titles are resolved from string cache tokens.
            yield return "a".AsHtmlElement().Having("class".AsAttribute().WithValue("xSort-retain")).Having("title".AsAttribute().WithValue(Strings.ResolveRawToken("TT_REORDER_RETAIN"))).Having("onclick".AsAttribute().WithValue($"expRetainOptSort('{categoryClientId}')"))
                            .WithContent("span".AsHtmlElement().Having("class".AsAttribute().WithValue("xSort-img")));

            yield return "a".AsHtmlElement().Having("class".AsAttribute().WithValue("xSort-revert")).Having("title".AsAttribute().WithValue(Strings.ResolveRawToken("TT_REORDER_REVERT"))).Having("onclick".AsAttribute().WithValue($"expRevertOptSort('{categoryClientId}')"))
                            .WithContent("span".AsHtmlElement().Having("class".AsAttribute().WithValue("xSort-img")));
        }

        /// <summary>
        /// This is an iterator, so the category lookup and sorting run only while the result is
        /// enumerated.
        /// </summary>
        public static IEnumerable<(string FeatureName, IUIAction Action)> HandleClientMessage(CompatEngine engine, IUIAction<ExplicitOptionSortAction> action)
        {
            if (action.Payload == null) throw new ArgumentException("Payload must not be null.", nameof(action));

            var sortAction = action.Payload;
            var category = engine.CategoryOptionInfo.GetCategoryByClientId(sortAction.CategoryClientId);

            switch (action.Type)
            {
                case "SORT_AT":
                    // Keeps the category's own order of selections rather than the order of ids in
                    // the message; ids that match no selection are dropped.
                    var sortingOptions = category.EnumSelectionsForSort().Where(selection => sortAction.OptionClientIds.Contains(selection.ClientId));
                    category.SortSelectionsAtIndex(sortingOptions.ToArray(), sortAction.TargetIndex);
                    break;

                case "REVERT":
                    // If any draft index differs from the committed one, the drafts are reset;
                    // otherwise they are cleared.
                    if (category.EnumSelections().Any(selection => selection.DraftExplicitSortIndex != selection.ExplicitSortIndex))
                        category.ResetDraftSortIndexes();
                    else category.ClearDraftSortIndexes();

                    break;

                case "RETAIN":
                    // RETAIN reindexes the category's full sort order.
                    category.FullSortReindex();
                    break;
            }

            // Unrecognised types change nothing but still get a reply; for example, RETAIN answers
            // RETAIN_COMPLETE and FOO answers FOO_COMPLETE.
            yield return (FeatureName, new UIAction(action.Type + "_COMPLETE"));
        }

        /// <summary>
        /// Wraps a grid id in an "apply to table" action under this feature's name.
        /// </summary>
        public static (string FeatureName, OptionReorderApplyAction Action) ApplyToGridId(string gridId) => (FeatureName, new OptionReorderApplyAction(gridId));

        public class OptionReorderApplyAction : UIAction<string>
        {
            public const string ActionType = "apply to table";

            public OptionReorderApplyAction(string gridId) : base(ActionType, gridId) { }
        }
    }
}
