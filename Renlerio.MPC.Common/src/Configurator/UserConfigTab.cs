/*
 * Tracks, per user, whether a configuration tab should be hidden or flagged with an error,
 * deriving both from the categories shown on that tab. Id, Description and SeqNo come from the
 * wrapped MasterConfigTab. UpdateState recomputes IsHidden and IsError and keeps the prior values,
 * so IsHiddenChanged and IsErrorChanged report what the latest call changed.
 */
using System.Diagnostics;
using Renlerio.MPC.Common.StateManagement;

namespace Renlerio.MPC.Common.Configurator
{
    [DebuggerDisplay("{Id} - {Description}")]
    public sealed class UserConfigTab
    {
        private readonly MasterConfigTab _masterConfigTab;
        private bool _lastIsHidden;
        private bool _lastIsError;

        internal UserConfigTab(MasterConfigTab masterConfigTab)
        {
            _masterConfigTab = masterConfigTab;
        }

        public void UpdateState(IUserCategoryOptionInfo catOptInfo)
        {
            // Snapshot taken before recomputing; the Changed properties compare against these
            // values.
            _lastIsHidden = IsHidden;
            _lastIsError = IsError;

            var isHidden = false;
            var isError = false;
            if (catOptInfo != null)
            {
                // With category info present the tab starts hidden and is shown only if some
                // category qualifies; with null info both flags end up false.
                isHidden = true;

                var categories = catOptInfo.EnumCategoriesForTab(Id);
                foreach (var cat in categories)
                {
                    // A joined category takes its docked, pin, visibility and hide-options state
                    // from the category it is joined to rather than from itself.
                    var isPinnedAndDocked = cat.JoinedToCat == null ? cat.PopOutState == PopOutState.Docked : cat.JoinedToCat.PopOutState == PopOutState.Docked;
                    var isAlwaysPinned = cat.JoinedToCat == null ? cat.Pin == PinOption.Always : cat.JoinedToCat.Pin == PinOption.Always;

                    if (isHidden)
                    {
                        var isVisible = cat.JoinedToCat == null ? cat.DisplayState != ClientDisplayState.Hidden : cat.JoinedToCat.DisplayState != ClientDisplayState.Hidden;
                        var hideOptions = cat.JoinedToCat?.HideOptions ?? cat.HideOptions;
                        if (isPinnedAndDocked && !isAlwaysPinned && !hideOptions && isVisible)
                        {
                            isHidden = false;
                        }
                    }

                    if (isPinnedAndDocked && !isAlwaysPinned && cat.Error)
                    {
                        isError = true;
                    }

                    // Once the tab is visible and in error neither flag can change back, so the
                    // remaining categories are skipped.
                    if (!isHidden && isError)
                        break;
                }
            }

            if (isError)
            {
                // An error always makes the tab visible, even when no category qualified as
                // visible.
                isHidden = false;
            }

            IsHidden = isHidden;
            IsError = isError;
        }

        public string Id => _masterConfigTab.Id;

        public string Description => _masterConfigTab.Description;

        public int SeqNo => _masterConfigTab.SeqNo;

        public bool IsHiddenChanged => !(_lastIsHidden == IsHidden);

        public bool IsErrorChanged => !(_lastIsError == IsError);

        public bool IsHidden { get; set; }

        public bool IsError { get; set; }
    }
}
