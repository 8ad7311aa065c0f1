using Renlerio.Core.Utility;
using Renlerio.MPC.Common.Features;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.UI;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Renlerio.MPC.Common
{
    public sealed class EffectTarget : IEquatable<EffectTarget>
    {
        public EffectTarget(string controlCode, string targetClientId, string targetId = null)
        {
            C = controlCode;
            T = targetClientId;
            Id = targetId;
        }

        #region API
        public static EffectTarget ForOption(IUserOption option, ISelection sel = null)
        {
            var resultMatrix = option.Category.CategoryOptionInfo.PropSheet;
            var info = option.Category.PropSheetInfo;

            // Determine if there are actually any effects that need to be sent (A very commonly occurring situation!)
            var uiChange = false;
            if (option is UserRuleOption) uiChange = ((UserRuleOption)option).UIChange;
            if (!option.Category.HideOptions && !uiChange && (sel == null || !sel.UIChange))
            {
                var stateChange = false;
                var childChange = false;
                var hasErrorChange = false;
                bool lockedChange;
                ICollection<(int, int)> modifiedCellRcs;
                if (sel != null)
                {
                    // There are no Column changes; but we need to know if locked changed.
                    lockedChange = sel.LockedChanged;
                    modifiedCellRcs = resultMatrix.GetModifiedRowsForSelection(sel);
                }
                else
                {
                    var cat = option.Category;
                    lockedChange = option.LockedChanged;
                    modifiedCellRcs = resultMatrix.GetModifiedRowsForCategory(cat);
                }

                foreach ((int row, int _) in modifiedCellRcs)
                {
                    stateChange |= row == info.OptionStateRow;
                    childChange |= row == info.ChildControlStateRow;
                    hasErrorChange |= row == info.HasErrorsRow;
                }
                if (!stateChange && !childChange && !hasErrorChange && !option.Category.UIChange && !option.Category.SelChange && !lockedChange &&
                    option.Category.Selections.EnumAddedSelections().All(s => s != sel) && option.Category.Selections.EnumDeletedSelections().All(s => s.Selection != sel)) return null;
            }

            var target = new EffectTarget(EffectTargetType.Option, sel?.ClientId ?? Selection.GetSelectionId(option))
            {
                State = sel != null ? getClientDisplayState(sel) : getClientDisplayState(option),
                ChildControlState = sel?.ChildControlDisplayState ?? 0,
                Sel = option.SelCount > 0,
                Err = option.Error || (option.Category.UIExcluded && option.Category.HasSelections),
                CatClientIdOverride = option.Category.JoinBehavior == JoinBehavior.Merge ? option.Category.ClientId : null
            };
            return target;
        }

        public static EffectTarget ForProperty(UserProperty prop, string targetClientId, Selection sel)
        {
            return forProperty(prop.Id, targetClientId, sel);
        }

        public static EffectTarget ForSpecialProperty(string propId, Selection sel)
        {
            return forProperty(propId, null, sel);
        }

        private static EffectTarget forProperty(string propId, string targetClientId, Selection sel)
        {
            var target = new EffectTarget(null, targetClientId);
            switch (propId)
            {
                case "SalesCode":
                    target.PropertyName = "$OptionID";
                    target.ParentClientId = sel.ClientId;
                    target.V = sel.Id;
                    break;

                case "Description":
                    target.PropertyName = "$OptionDesc";
                    target.ParentClientId = sel.ClientId;
                    target.V = sel.Description;
                    break;

                case "LongDescription":
                    target.PropertyName = "$OptionLongDesc";
                    target.ParentClientId = sel.ClientId;
                    target.V = sel.LongDescription;
                    break;

                case "OptionImage":
                    target.PropertyName = "$OptionImage";
                    target.ParentClientId = sel.ClientId;
                    if (!String.IsNullOrEmpty(sel.Option.ImageUrl))
                        target.V = WebPath.GetPath(WebPathEntry.SiteImagesFolder, $"{sel.Category.PublishSetGuid}_{sel.Option.ImageUrl}", WebPathType.Virtual);
                    break;

                case "Price":
                    target.PropertyName = "$OptionPrice";
                    target.ParentClientId = sel.ClientId;
                    var prop = sel.Category.GetProperty("Price");
                    if (prop != null)
                        target.V = prop.ApplyFormat(sel.Option.LastPrice);
                    break;
            }
            return target;
        }

        public static EffectTarget ForRange(UserProperty prop, string targetClientId, NumericRange<double> range)
        {
            var target = new EffectTarget(null, targetClientId);
            if (range.IsModified)
            {
                if (range.Min != null) target.L = range.Min.ToString();
                if (range.Max != null) target.U = range.Max.ToString();
            }
            return target;
        }

        public static EffectTarget ForAddedSelection(Selection sel)
        {
            var option = sel.Option;
            var cat = option.Category;

            var gridId = "G" + cat.ClientId;
            if (!sel.Category.CategoryOptionInfo.CompatEngine.UiActionQueue.Any(action => string.Equals(action.uiControlId, gridId, StringComparison.InvariantCulture)))
            {
                var orderingBond = new OptionReorderingFeatureBond(cat, cat.CategoryOptionInfo.CompatEngine.UserAccess);
                if (orderingBond.IsEnabled)
                {
                    sel.Category.CategoryOptionInfo.CompatEngine.UiActionQueue.Enqueue(OptionReorderingFeature.ApplyToGridId(gridId));
                }
            }

            var target = new EffectTarget(EffectTargetType.Option, sel.ClientId)
            {
                Action = cat.IsPopupCategory || cat.IsRuntimeCategory ? EffectTargetAction.AddCatSel : EffectTargetAction.AddSel,
                State = getClientDisplayState(option.Excluded || cat.Excluded, option.Locked, cat),
                ChildControlState = sel.ChildControlDisplayState,
                Err = option.Error,
                Sel = true,
                Index = sel.GetSortedSelectionIndex(),
                FeatureActions = cat.CategoryOptionInfo.CompatEngine.UiActionQueue.Count > 0 ? cat.CategoryOptionInfo.CompatEngine.DequeueUiActions() : null
            };
            return target;
        }

        public static EffectTarget ForDeletedSelection(DeletedSelection sel)
        {
            var option = sel.Selection.Option;
            var cat = option.Category;


            var gridId = "G" + cat.ClientId;
            if ( !sel.Selection.Category.CategoryOptionInfo.CompatEngine.UiActionQueue.Any(action => string.Equals(action.uiControlId, gridId, StringComparison.InvariantCulture)))
            {
                var orderingBond = new OptionReorderingFeatureBond(cat, cat.CategoryOptionInfo.CompatEngine.UserAccess);
                if (orderingBond.IsEnabled)
                {
                    sel.Selection.Category.CategoryOptionInfo.CompatEngine.UiActionQueue.Enqueue(OptionReorderingFeature.ApplyToGridId(gridId));
                }
            }
            var target = new EffectTarget(EffectTargetType.Option, sel.Selection.ClientId)
            {
                Action = cat.IsPopupCategory || cat.IsRuntimeCategory ? EffectTargetAction.DeleteCatSel : default(EffectTargetAction),
                State = getClientDisplayState(option.Excluded || cat.Excluded, option.Locked, cat),
                ChildControlState = sel.Selection.ChildControlDisplayState,
                Err = option.Error,
                Index = sel.SortedSelectionIndex,
                FeatureActions = cat.CategoryOptionInfo.CompatEngine.UiActionQueue.Count > 0 ? cat.CategoryOptionInfo.CompatEngine.DequeueUiActions() : null
            };
            return target;
        }

        public static EffectTarget ForSortedOption(int newSortIndex, IUserOption opt, ISelection sel = null)
        {
            return new EffectTarget(EffectTargetType.OptionSort, sel?.ClientId ?? Selection.GetSelectionId(opt))
            {
                Index = newSortIndex
            };
        }

        public static EffectTarget ForCategory(IUserCategory category)
        {
            if (!category.UIChange) return null;
            var target = new EffectTarget(EffectTargetType.Category, category.ClientId);
            if (category.DisplayStateChanged) target.State = category.DisplayState;
            target.Err = category.Error;
            return target;
        }

        public static EffectTarget ForNoneOption(UserCategory category)
        {
            var required = category.Required || category.EnumRuleOptions().Any(o => o.Required);
            var locked = category.DisplayState == ClientDisplayState.CategoryOptionLocked || category.DisplayState == ClientDisplayState.CategoryLocked;
            var target = new EffectTarget(EffectTargetType.NoneOption, category.ClientId)
            {
                State = getClientDisplayState(required, locked, category),
                Sel = category.SelCount == 0
            };
            return target;
        }
        #endregion

        private static ClientDisplayState getClientDisplayState(ISelection sel)
        {
            switch (sel.DisplayState)
            {
                case ClientDisplayState.Hidden:
                    return ClientDisplayState.Hidden;

                case ClientDisplayState.Locked:
                case ClientDisplayState.Checked:
                    return ClientDisplayState.Locked;
            }

            var option = sel.Option;
            return getClientDisplayState(option.SelCount == 0 && (option.Excluded || option.Category.Excluded), sel.Locked, option);
        }

        private static ClientDisplayState getClientDisplayState(bool disabled, bool locked, IUserCategory cat)
        {
            var state = getClientDisplayStateImpl(disabled, locked, () => cat.AllowIncompatOption, () => cat.ShowIncompatOption);
#if DEBUG
            Debug.WriteLine($"Category {cat.Id} ({cat.ClientId}), Dis: {disabled}, Lock: {locked}, Allow: {cat.AllowIncompatOption}, Show: {cat.ShowIncompatOption} ==> {state}");
#endif
            return state;
        }

        private static ClientDisplayState getClientDisplayState(IUserOption opt)
        {
            return getClientDisplayState(opt.SelCount == 0 && (opt.Excluded || opt.Category.Excluded), opt.Locked, opt);
        }

        private static ClientDisplayState getClientDisplayState(bool disabled, bool locked, IUserOption opt)
        {
            var state = getClientDisplayStateImpl(disabled, locked, () => opt.AllowIncompatOption, () => opt.ShowIncompatOption);
#if DEBUG
            Debug.WriteLine($"Option {opt.Id} ({opt.ClientId}), Dis: {disabled}, Lock: {locked}, Allow: {opt.AllowIncompatOption}, Show: {opt.ShowIncompatOption} ==> {state}");
#endif
            return state;
        }

        private static ClientDisplayState getClientDisplayStateImpl(bool disabled, bool locked, Func<bool> fnAllowIncompat, Func<bool> fnShowIncompat)
        {
            return disabled ?
                (fnAllowIncompat() ? ClientDisplayState.AllowIncompatOption : fnShowIncompat() ? ClientDisplayState.Disabled : ClientDisplayState.HideIncompatOption) :
                (locked ? ClientDisplayState.Locked : ClientDisplayState.Enabled);
        }

        [JsonProperty("c", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string C { get; }

        [JsonProperty("t")]
        public string T { get; }

        [JsonProperty("id", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Id { get; }

        [JsonProperty("cid", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string CatClientIdOverride { get; private set; }

        [JsonProperty("l", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string L { get; private set; }

        [JsonProperty("u", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string U { get; private set; }

        [JsonIgnore]
        public EffectTargetAction Action { get { return (EffectTargetAction)A; } set { A = (int)value; } }
        [JsonProperty("a", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int A { get; private set; }

        [JsonIgnore]
        public ClientDisplayState? State { get { return (ClientDisplayState?)S; } set { S = (int?)value; } }
        [JsonProperty("s", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int? S { get; private set; }

        [JsonIgnore]
        public int ChildControlState { get { return CCS; } set { CCS = value; } }
        [JsonProperty("ccs", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int CCS { get; set; }

        [JsonProperty("v", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string V { get; set; }

        [JsonProperty("sv", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool ShouldSkipValue { get; set; }
        
        [JsonProperty("ov", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string OV { get; set; }

        [JsonProperty("sel", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool Sel { get; set; }

        [JsonProperty("ovr", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool Overridden { get; set; }

        [JsonProperty("lockProps", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int LockProps { get; set; }

        [JsonProperty("err", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool Err { get; set; }

        [JsonProperty("idx", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int? Index { get; set; }

        [JsonProperty("pn", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string PropertyName { get; set; }

        [JsonProperty("pid", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string ParentClientId { get; set; }

        [JsonProperty("list", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string List { get; set; }

        [JsonProperty("headers", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string ListHeaders { get; set; }

        [JsonProperty("metadata", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string ListMetadata { get; set; }

        [JsonProperty("featureActions", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Dictionary<string, ICollection<UIAction>> FeatureActions { get; set; }

        #region Equality overrides
        public bool Equals(EffectTarget other)
        {
            if (other == null)
                return false;

            if ((C == null || C == EffectTargetType.Property) != (other.C == null || other.C == EffectTargetType.Property))
                return false;

            // Intentionally leave out Option in comparing equality
            if (
                T != other.T ||
                L != other.L ||
                U != other.U ||
                S != other.S ||
                CCS != other.CCS ||
                V != other.V ||
                Sel != other.Sel ||
                Overridden != other.Overridden ||
                LockProps != other.LockProps ||
                Err != other.Err ||
                List != other.List ||
                ListHeaders != other.ListHeaders ||
                ListMetadata != other.ListMetadata
            )
                return false;

            return true;
        }

        public override bool Equals(object other)
        {
            return Equals(other as EffectTarget);
        }

        public override int GetHashCode()
        {
            var h = 29;
            unchecked
            {
                h = (h * 17) + ((C == null || C == EffectTargetType.Property ? 0 : C.GetHashCode()));
                h = (h * 17) + (T?.GetHashCode() ?? 0);
                h = (h * 17) + (L?.GetHashCode() ?? 0);
                h = (h * 17) + (U?.GetHashCode() ?? 0);
                h = (h * 17) + S.GetHashCode();
                h = (h * 17) + CCS.GetHashCode();
                h = (h * 17) + (V?.GetHashCode() ?? 0);
                h = (h * 17) + Sel.GetHashCode();
                h = (h * 17) + Overridden.GetHashCode();
                h = (h * 17) + LockProps.GetHashCode();
                h = (h * 17) + Err.GetHashCode();
                h = (h * 17) + (List?.GetHashCode() ?? 0);
                h = (h * 17) + (ListHeaders?.GetHashCode() ?? 0);
                h = (h * 17) + (ListMetadata?.GetHashCode() ?? 0);
            }
            return h;
        }

        public static bool operator ==(EffectTarget @this, EffectTarget other)
        {
            return @this?.Equals(other) ?? (object)other == null;
        }

        public static bool operator !=(EffectTarget @this, EffectTarget other)
        {
            return !(@this == other);
        }
        #endregion
    }
}
