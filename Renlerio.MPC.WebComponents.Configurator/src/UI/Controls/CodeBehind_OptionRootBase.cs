/*
 * Base user control that renders one configurator option. SetOptionData binds the option and its
 * rendering context, and it must run before Render or any property that reads Option. Most state
 * flags come from testing the option's runtime type against the category, line item, series and
 * model option classes. Render first fills the image and selector children: the selector becomes a
 * search box, an emphasized description or a raw input from GetSelectorText. It then wraps an
 * optional line-item info bar and the base content in a div whose attributes carry the option's
 * state. WrapInLabel builds the clickable label spans used by label controls.
 */
namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
    using Common;
    using Common.UI;
    using Common.UI.Components;
    using Renlerio.Common.AbstractDataTypes;
    using System;
    using System.Text;
    using System.Web;
    using System.Web.UI;
    using System.Xml.XPath;

    public abstract class CodeBehind_OptionRootBase : UserControl
    {
        protected OptionImage oi;
        protected OptionSelector os;

        /// <summary>
        /// Null until SetOptionData runs, and nearly every member below dereferences it.
        /// </summary>
        protected internal UIOptionBase Option { get; private set; }

        /// <summary>
        /// Only this method sets these fields. optionSettings may be null and is passed on to the
        /// tooltip cache.
        /// </summary>
        protected internal virtual void SetOptionData(UIOptionBase option, Renlerio.Common.Security.UserAccess userAccess, ControlIdPrefix optionControlPrefix, bool isMultiSelect, string groupName, Common.Web.LocalizableTokenStringData locData, OptionSettings optionSettings = null)
        {
            Option = option;
            _userAccess = userAccess;
            SelectorControlIdPrefix = optionControlPrefix;
            IsMultiSelect = isMultiSelect;
            _groupName = groupName;
            _locData = locData;
            _optionSettings = optionSettings;
        }

        /// <summary>
        /// decimal.MinValue means no price and is shown as zero: MinValue gives 0, while 12.5 stays
        /// 12.5.
        /// </summary>
        protected internal decimal Price => Option.Price == decimal.MinValue
                    ? decimal.Zero
                    : Option.Price;

        /// <summary>
        /// Used as the input type in GetSelectorText. Only radio inputs also get a name, so options
        /// sharing a group name form one exclusive group.
        /// </summary>
        protected string ControlType => IsMultiSelect ? "CHECKBOX" : "RADIO";
        protected bool IsMultiSelect { get; private set; }
        /// <summary>
        /// Empty for multi-select, since checkboxes are not grouped by name.
        /// </summary>
        protected string GroupId => IsMultiSelect ? string.Empty : _groupName;
        protected internal ControlIdPrefix SelectorControlIdPrefix { get; private set; }
        protected internal string ControlId => Option.ClientId;
        protected internal UIDefnOptionPageSectionBase PageSection => Option.PageSection;

        protected internal string DisplayId
        {
            get
            {
                // Keeps only the text after the last colon, HTML-encoded: "A:B:X12" gives "X12",
                // and an id with no colon is used whole. Needs a current HttpContext.
                string id = Option.Id;
                int pos = id.LastIndexOf(':');
                return HttpContext.Current.Server.HtmlEncode(pos < 0 ? id : id.Substring(pos + 1));
            }
        }

        protected internal string Description => Option.Description;

        protected string ImageUrl
        {
            get
            {
                // With no image control, the option's own image is used. For model and series
                // sources the UI definition metadata comes first, then the line item's own URL. A
                // non-line-item option with no metadata yields null.
                switch (oi?.ImageSourceType ?? OptionImageSourceType.Option)
                {
                    case OptionImageSourceType.Model: return Option.UIDefn.ModelMetadata?.ImageUrl ?? (Option as LineItemOption)?.ModelImageUrl;
                    case OptionImageSourceType.Series: return Option.UIDefn.SeriesMetadata?.ImageUrl ?? (Option as LineItemOption)?.SeriesImageUrl;
                    case OptionImageSourceType.Option:
                    default: return Option.ImageUrl;
                }
            }
        }
        protected bool IsSelected => Option.Selected;
        /// <summary>
        /// Category-only flags; every other option type counts as enabled and visible.
        /// </summary>
        protected bool IsDisabled => !(Option is CategoryOption catOpt) ? false : catOpt.Disabled;
        protected bool IsHidden => !(Option is CategoryOption catOpt) ? false : catOpt.Hidden;
        /// <summary>
        /// -1 marks an option that is not a line item.
        /// </summary>
        protected int PublishSetId => !(Option is LineItemOption lineOpt) ? -1 : lineOpt.PublishSetId;
        private bool hasConsolidatedPubSets => Option is SeriesOption opt && opt.PageSection.HasConsolidatedPubSets;
        /// <summary>
        /// Series options without consolidated publish sets are disabled when the section's user
        /// cannot edit. With consolidated sets, the option's own PublishRequired decides. Model
        /// options follow the section's edit right, and every other type gives false.
        /// </summary>
        protected internal bool DisabledPublishRequired => (Option is SeriesOption seriesOption && !hasConsolidatedPubSets)
                    ? seriesOption.PageSection.UserAccess.CanEdit() == false
                    : (Option is SeriesOption seriesOptionCases && hasConsolidatedPubSets)
                    ? seriesOptionCases.PublishRequired
                    : Option is ModelOption modelOption && modelOption.PageSection.UserAccess.CanEdit() == false;
        /// <summary>
        /// For category options this is true when the section's user cannot edit. For line items it
        /// is true when the line item's own user can edit. Other types give false.
        /// </summary>
        protected bool EnabledPublishRequired => Option is CategoryOption opt ? opt.PageSection.UserAccess.CanEdit() == false : Option is LineItemOption lineOpt && lineOpt.UserAccess.CanEdit();
        /// <summary>
        /// A category option's own setting wins. Other options read it from a CategoryPageSection
        /// section, or get false; HideIncompatOptions below follows the same rule.
        /// </summary>
        protected bool AllowIncompatOption => Option is CategoryOption catOpt
                    ? catOpt.AllowIncompat
                    : this.PageSection is CategoryPageSection optGroup && optGroup.AllowIncompatOption;
        protected bool HideIncompatOptions => Option is CategoryOption catOpt
                    ? catOpt.HideIncompat
                    : this.PageSection is CategoryPageSection optGroup && optGroup.HideIncompatOption;
        protected bool IsError => Option is CategoryOption catOpt && catOpt.Error;
        protected bool IsLocked => Option is CategoryOption catOpt && catOpt.Locked;
        CodeBehind_PageSectionRootBase _pageSectionCtl;
        /// <summary>
        /// The parent lookup runs once, on first access, and is then cached.
        /// </summary>
        protected CodeBehind_PageSectionRootBase PageSectionControl => _pageSectionCtl ?? (_pageSectionCtl = WebControlUtil.GetParentPageSection(this));
        protected bool UseSearchBox => PageSectionControl is CodeBehind_PageSectionBase c && c.UseSearchBoxSelection;
        /// <summary>
        /// Null when there is no selector control.
        /// </summary>
        internal string SelectorId => ((IActiveClientControl)os)?.ClientControlId;

        /// <summary>
        /// Sets the image and selector text before building the wrapper. base.Render is deferred
        /// into the wrapper's content, so child output is written through the element. For line
        /// items the info bar's content is registered before the children.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            UIDefnOptionPageSectionBase sec = Option.PageSection;
            if (null != oi && oi.Visible)
            {
                oi.SetImageUrl(ImageUrl);
            }
            // The selector is filled only when the control exists and is visible, and the option
            // itself allows a selector.
            if (null != os && os.Visible && Option.SelectorVisible)
            {
                // A single-select section in Popup mode with search box selection replaces the
                // radio with a search box. Users who cannot edit see only an emphasized
                // description instead.
                if (!IsMultiSelect && CategorySelectMode.Popup == sec.SelectMode && UseSearchBox)
                {
                    // Callers without edit rights get plain emphasized text and no input.
                    if (!this._userAccess.CanEdit())
                    {
                        os.Text = ControlUtil.RenderToString(new OptionDesc()
                        {
                            OptionControl = this
                            ,
                            Emphasis = LabelEmphasis.ForceOn
                            ,
                            Text = this.Option.Description
                        });
                    }
                    else
                    {
                        // The cast assumes a popup single-select section is a CategoryPageSection.
                        // AllowNone is true when the section is not required.
                        CategorySearchBox search = new CategorySearchBox()
                        {
                            IsOptionSelector = true
                            ,
                            ID = sec.ClientId
                            ,
                            LocData = _locData
                            ,
                            Placeholder = string.Empty
                            ,
                            AllowNone = !((CategoryPageSection)sec).IsRequired
                            ,
                            AutoAdvance = os.AutoAdvance
                            ,
                            SelectedId = Option.ClientId
                            ,
                            SelectedText = (os.PrimaryField == SearchBoxPrimaryField.Description
                                ? Option.Description
                                : os.PrimaryField == SearchBoxPrimaryField.HostOptionID
                                ? Option.HostOptionId ?? Option.Description
                                : Option.Id == "_NOSEL"
                                ? null
                                : Option.Id)
                            ,
                            PageSize = os.PageSize
                            ,
                            SearchDelay = os.SearchDelay
                            ,
                            ExcludedOptions = os.ExcludedOptions
                            ,
                            PrimaryField = os.PrimaryField
                            ,
                            MatchType = os.MatchType
                            ,
                            SearchSort = os.SearchSort
                        };
                        // Width is copied only when set on the selector, so the search box
                        // otherwise keeps its own default.
                        if (os.Width != System.Web.UI.WebControls.Unit.Empty)
                        {
                            search.Width = os.Width;
                        }
                        os.Text = ControlUtil.RenderToString(search);
                    }
                }
                else
                {
                    os.Text = GetSelectorText(os);
                }
            }

            // Cached in locals because each property repeats its type tests, and several are used
            // in more than one attribute condition.
            bool isDisabled = IsDisabled;
            bool disabledPublishRequired = DisabledPublishRequired;
            bool isSelected = IsSelected;
            bool allowIncompatOption = AllowIncompatOption;

            var lOpt = Option as LineItemOption;
            // The class is xOBErr for errors, else xOBDis when disabled or publish-disabled, else
            // xOB. The div is hidden when category-hidden, or when it is disabled, not selected
            // and incompatible options are hidden.
            FluentHtmlElement element = "div".AsHtmlElement()
                .Having("id".AsAttribute(ControlId))
                .Having("class".AsAttribute("xOBErr".If(IsError).Else("xOBDis".If(isDisabled || disabledPublishRequired)).Else("xOB")))
                .Having("opt".AsAttribute())
                .Having("std".AsAttribute().If(Option.IsStandard))
                .Having("bstd".AsAttribute().If(Option.IsBaseStandard))
                .Having("vstd".AsAttribute().If(Option.IsVariantStandard))
                .Having("selected".AsAttribute().If(isSelected))
                .Having("isconfigurable".AsAttribute().If(Option.PageSection.IsConfigurable && !Option.IsNoneOption))
                .Having("allow".AsAttribute().If(allowIncompatOption && isDisabled))
                .Having("joinedCatId".AsAttribute(Option.JoinedToCatClientId).UnlessNoValues())
                .Having("catId".AsAttribute(Option.CategoryClientId).UnlessNoValues())
                .Having("data-isnoneoption".AsAttribute(Option.IsNoneOption.ToString().ToLowerInvariant()).If(Option.IsNoneOption))
                .Having("display".InStyle("none").If(IsHidden || isDisabled && !isSelected && HideIncompatOptions))
                .Having("snapshot".AsAttribute().WithValue(delegate { return $"{lOpt.SnapshotDate:f}"; }).If(lOpt?.SnapshotDate != null))
                .Having("obid".AsAttribute(Option.DebugId).UnlessNoValues());

            // modelVariantId is written only for model options that have a non-empty variant id.
            if (Option is ModelOption mopt && !string.IsNullOrEmpty(mopt.ModelVariantId))
            {
                element.Having("modelVariantId".AsAttribute(mopt.ModelVariantId));
            }

            // The tooltip is keyed on "tfo" plus the category client id. The mouse handlers are
            // added only when a formatted tip is available.
            if (TooltipHelper.TryCache(() => "tfo" + Option.CategoryClientId, _optionSettings, out string fmtcat))
            {
                element.Having("onmouseover".AsAttribute($"tip.show(event, \"{fmtcat}\");"))
                    .Having("onmouseout".AsAttribute("tip.hide();"));
            }

            if (null != lOpt)
            {
                // Assumes line items live in a LineItemPageSection. The line item's node is found
                // by id in the full configuration XML.
                var configXmlNav = ((LineItemPageSection)PageSection).FullConfigurationXmlNav;
                XPathNavigator SelNav = configXmlNav.SelectSingleNode($"/mpcconfiguration/lineitem[@id='{lOpt.Id}']");

                var seriesId = Core.Utility.Xml.XmlCommon.GetAttributeValue(SelNav, "seriesid", (string)null);
                var modelId = Core.Utility.Xml.XmlCommon.GetAttributeValue(SelNav, "modelid", (string)null);
                var modelIdfier = Common.StateManagement.IdentifiersUtil.GetModelFromCache(seriesId, modelId);
                // When the series and model attributes do not resolve to a model, the price list
                // is left unspecified instead of being tied to a model.
                var priceListId = modelIdfier.Unresolved ? Renlerio.Common.PriceListModelIdentifier.Unspecified : new Renlerio.Common.PriceListModelIdentifier(modelIdfier, null);
                var barSettings = PageSectionInfoBarSettings.ForLineItemScreen(lOpt, priceListId, SelNav);

                element.WithPureContent(w =>
                {
                    PageSectionInfoBar.Render(writer, barSettings, sec.UserAccess, lOpt.UserAccess, lOpt);
                });
            }

            element.WithPureContent(w =>
            {
                base.Render(writer);
            });

            writer.RenderElement(element);
        }

        /// <summary>
        /// The result is built once per control and cached in _inputText, so later calls return the
        /// first result. Markup is produced when the user can edit and neither publish flag blocks,
        /// or when the user cannot edit but the series option has consolidated publish sets.
        /// Otherwise the result is an empty string.
        /// </summary>
        protected string GetSelectorText(OptionSelector selector)
        {
            IActiveClientControl clientControlSelector = selector;
            if (_inputText == null)
            {
                if (this._userAccess.CanEdit() && !this.DisabledPublishRequired && !this.EnabledPublishRequired
                    || !this._userAccess.CanEdit() && this.hasConsolidatedPubSets)
                {
                    StringBuilder strb = new StringBuilder();
                    strb.Append("<input id=");
                    strb.Append(clientControlSelector.ClientControlId);
                    var ctlType = this.ControlType;
                    strb.Append($" type={ctlType}");
                    // Only radios get a name, matching GroupId being empty for checkboxes.
                    if (ctlType == "RADIO")
                    {
                        strb.Append(" name=");
                        strb.Append(this.GroupId);
                    }
                    strb.Append(" onclick='");
                    strb.Append(clientControlSelector.ClientActionJSFunction);          // call the client action routine from selector
                    strb.Append("'");
                    if (this.IsSelected)
                    {
                        strb.Append(" checked");
                    }
                    // Disabled when locked or publish-disabled, or when disabled for
                    // incompatibility, unless the option is in error or incompatible options are
                    // allowed.
                    if (this.IsLocked || (this.IsDisabled && !this.IsError && !this.AllowIncompatOption) || this.DisabledPublishRequired)
                    {
                        strb.Append(" disabled");
                    }
                    if (selector.Hidden)
                    {
                        strb.Append(" hidden");
                    }
                    strb.Append(">");
                    _inputText = strb.ToString();
                }
                else
                {
                    _inputText = string.Empty;
                }
            }
            return _inputText;
        }

        string _groupName;
        /// <summary>
        /// Null means GetSelectorText has not run yet; empty means no input is rendered.
        /// </summary>
        string _inputText;
        Renlerio.Common.Security.UserAccess _userAccess;
        OptionSettings _optionSettings;
        Common.Web.LocalizableTokenStringData _locData;

        /// <summary>
        /// The same span as WrapInLabel, but with canEdit false, so it has no click or keyboard
        /// handlers.
        /// </summary>
        internal string WrapInSpan(SelectableLabelBase ctl, StringBuilder style)
        {
            return WrapInLabel(ctl, style, false);
        }

        /// <summary>
        /// Returns null when the label has no formatted text, so callers can skip it. Click and key
        /// handlers are added only when both canEdit and the user's edit right allow it, and
        /// focusable labels also get tabindex.
        /// </summary>
        internal string WrapInLabel(SelectableLabelBase ctl, StringBuilder style, bool canEdit = true)
        {
            string text = ctl.GetFormattedText();
            if (text != null)
            {
                StringBuilder strb = new StringBuilder();
                strb.Append("<span");
                if (canEdit && _userAccess.CanEdit())
                {
                    strb.Append(" onclick=\"selOpt(event);\"");
                    if (ctl.CanFocus)
                    {
                        strb.Append(" tabindex=0 onkeydown=\"chgKey(event);\"");
                    }
                }

                // Creates and adds title popup control for text to strb.
                if (TooltipHelper.TryCache(() => "tf" + ctl.TooltipKeyToken + Option.PageSection.ClientId, ctl, out string fmt))
                {
                    strb.AppendFormat(" onmousemove=\"tip.show(event, '{0}');\" onmouseout=\"tip.hide();\"", fmt);
                }

                strb.Append(" class=xL");

                if (LabelEmphasis.ForceOn == ctl.Emphasis)
                {
                    strb.Append(" emphasis");
                }

                if (null != style)
                {
                    // The caller's style text is inserted into the attribute as given.
                    strb.Append(string.Format(" style=\"{0}\" ", style));
                }

                // ct carries the label control's ID into the markup.
                strb.Append(" ct=\"" + ctl.ID + "\" >");
                strb.Append(text + "</span>");
                return strb.ToString();
            }
            return null;
        }

        /// <summary>
        /// False for three combo prefixes and true for every other prefix. It is virtual, so
        /// derived controls can widen or narrow the set.
        /// </summary>
        protected virtual bool DoesControlTypeSupportPropGrid(ControlIdPrefix controlType)
        {
            return controlType != ControlIdPrefix.idcboOptLong
                              && controlType != ControlIdPrefix.idcboValues
                              && controlType != ControlIdPrefix.idcboStep;
        }

    }
}
