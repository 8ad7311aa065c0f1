/*
 * A base user control for configurator page sections that wraps a subclass's output between a
 * start block and an end block. InternalInit builds that pair from a section definition: it reads
 * editability, user access, lock state and join behavior into the start block. Most section
 * properties read from or write to the start block, so InternalInit must run before they are used.
 * Rendering then writes the start block, the subclass content and the end block. A token callback
 * supplies publish-set values to localized strings.
 */
using Renlerio.Common.Utility;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common;
using Renlerio.MPC.Common.Configurator;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.Web;
using Renlerio.MPC.Common.UI;
using System;
using System.Web.UI;

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
    public abstract class CodeBehind_PageSectionRootBase : UserControl
    {
        protected PageSectionSettings pss;
        private StartSectionBlock _ssb;
        private EndSectionBlock _esb;

        protected ToolbarSettings tbs;
        protected CategorySettings cs;
        protected OptionSettings opt;

        protected internal virtual void InternalInit(bool categoriesOnly, UIDefnPageSectionBase secDefn)
        {
            // The settings control is created and added to Controls only on the first call, so a
            // repeated InternalInit reuses it instead of adding a second one.
            if (pss == null)
            {
                pss = new PageSectionSettings();
                Controls.Add(pss);
            }
            if (tbs == null) { tbs = new ToolbarSettings(); }

            SelectMode = CategorySelectMode.Classic;
            // True only for series or model sections whose user access allows editing; see
            // isSectionEditable.
            PublishRequired = isSectionEditable(secDefn);
            UserAccess = secDefn.UserAccess;
            PageSectionDefn = secDefn;
            CategoryUIDefn = secDefn as CategoryPageSection;
            // Null unless the definition is an option page section; it becomes the start block's
            // RegionId.
            string debugId = (secDefn as UIDefnOptionPageSectionBase)?.DebugId;
            // JoinBehavior starts as None and is replaced below only for category sections;
            // LayoutType is read here, so a subclass override takes effect at init.
            _ssb = new StartSectionBlock() { PageSectionSettings = pss, CategoriesOnly = categoriesOnly, LayoutType = LayoutType,
                TokenReplacementCallback = ChildControlTokenReplacement, RegionId = debugId, JoinBehavior = JoinBehavior.None };
            if (CategoryUIDefn != null)
            {
                _ssb.JoinBehavior = CategoryUIDefn.JoinBehavior;
                _ssb.DisplayState = CategoryUIDefn.DisplayState;
                // Display states other than these three leave LockedState at its default value.
                switch (CategoryUIDefn.DisplayState)
                {
                    case ClientDisplayState.CategoryLocked:
                        _ssb.LockedState = SectionLockedState.Full;
                        break;
                    case ClientDisplayState.CategoryOptionLocked:
                        _ssb.LockedState = SectionLockedState.Options;
                        break;
                    case ClientDisplayState.CategoryPropertyLocked:
                        _ssb.LockedState = SectionLockedState.Properties;
                        break;
                }
            }
            _esb = new EndSectionBlock();
        }

        /// <summary>
        /// Builds a new instance on every read, pairing the section's strings with the token
        /// callback below.
        /// </summary>
        protected LocalizableTokenStringData LocalizationData => new LocalizableTokenStringData(Strings, ChildControlTokenReplacement);

        /// <summary>
        /// Returns null for any token other than the two below, and for every token when
        /// PublishSetId is 0. A data value equal to "url" URL-encodes the name; the id is never
        /// encoded. For example, token "$pubsetid" with PublishSetId 42 yields "42".
        /// Server.UrlEncode is read from HttpContext.Current, so this needs an active request.
        /// </summary>
        protected virtual string ChildControlTokenReplacement(string token, string data)
        {
            bool urlEncode = (data.AreEqual("url"));
            IPublishSetIdentifier identifier = PageSectionDefn.PublishSet;
            Func<string, string> encode = System.Web.HttpContext.Current.Server.UrlEncode;
            Func<string, string> eval = s => { return urlEncode ? encode(s) : s; };
            Func<string, bool> isToken = t => token.AreEqual(t);

            string rslt = null;
            if (identifier.PublishSetId != 0)
            {
                if (isToken("$pubsetname"))
                {
                    rslt = eval(identifier.PublishSetName);
                }
                else if (isToken("$pubsetid"))
                {
                    rslt = identifier.PublishSetId.ToString();
                }
            }
            return rslt;
        }

        public string ControlPath { get; set; }
#pragma warning disable CS0108, CS0114 // Member hides inherited member; missing new keyword
        /// <summary>
        /// UserState and Strings come from the section definition's UI definition, so they need
        /// PageSectionDefn, which InternalInit sets.
        /// </summary>
        public Renlerio.MPC.Common.StateManagement.UserState UserState { get { return PageSectionDefn.UIDefn.UserState; } }
        public StringCacheEntry Strings { get { return PageSectionDefn.UIDefn.Strings; } }

        protected string SectionId { get { return _ssb.SectionId; } set { _ssb.SectionId = value; } }
        protected bool IsSuppressed
        {
            get { return _ssb.IsSuppressed; }
            // Suppression is copied to both blocks so the start and end markers are dropped
            // together.
            set { _ssb.IsSuppressed = value; _esb.IsSuppressed = value; }
        }
        protected bool IsHidden { get { return _ssb.IsHidden; } set { _ssb.IsHidden = value; } }
        /// <summary>
        /// Stored on this control only, not forwarded to the start block.
        /// </summary>
        protected internal bool IsHeaderSuppressed { get; set; }
        protected internal bool IsGhosted { get { return _ssb.IsGhosted; } set { _ssb.IsGhosted = value; } }
        protected internal bool IsMessage { get { return _ssb.IsMessage; } set { _ssb.IsMessage = value; } }
        protected internal bool IsConfirmOptionDeselect { get { return _ssb.IsConfirmOptionDeselect; } set { _ssb.IsConfirmOptionDeselect = value; } }
        protected internal bool IsForPopOutWindow { get { return _ssb.IsForPopOutWindow; } set { _ssb.IsForPopOutWindow = value; } }
        protected internal PopOutOption PopOut { get { return _ssb.PopOut; } set { _ssb.PopOut = value; } }
        protected internal InitialPopOutState InitialPopOutState { get { return _ssb.InitialPopOutState; } set { _ssb.InitialPopOutState = value; } }
        protected internal PopOutState? CurrentPopOutState { get { return _ssb.CurrentPopOutState; } set { _ssb.CurrentPopOutState = value; } }
        protected internal string PopupJavascript { get { return _ssb.PopupJavascript; } set { _ssb.PopupJavascript = value; } }
        protected internal PinOption Pin { get { return _ssb.Pin; } set { _ssb.Pin = value; } }
        protected internal InitialPinState InitialPinState { get { return _ssb.InitialPinState; } set { _ssb.InitialPinState = value; } }
        protected internal PinState? CurrentPinState { get { return _ssb.CurrentPinState; } set { _ssb.CurrentPinState = value; } }
        protected internal OptionDisplayOrientation DisplayOrientation { get { return _ssb.DisplayOrientation; } set { _ssb.DisplayOrientation = value; } }
        protected internal UserConfigTab ConfigTab
        {
            get { return _ssb.ConfigTab; }
            set { _ssb.ConfigTab = value; }
        }
        protected string FilePrefix { get { return _ssb.FilePrefix; } set { _ssb.FilePrefix = value; } }
        protected CategorySelectMode SelectMode { get; set; }
        protected bool IsInErrorState { get { return _ssb.IsInErrorState; } set { _ssb.IsInErrorState = value; } }
        private bool PublishRequired { get; set; }

        /// <summary>
        /// Any section type other than series or model counts as not editable.
        /// </summary>
        private static bool isSectionEditable(UIDefnPageSectionBase secDefn)
        {
            if (secDefn is SeriesPageSection sec) { return sec.UserAccess.CanEdit(); }
            if (secDefn is ModelPageSection mps) { return mps.UserAccess.CanEdit(); }
            return false;
        }

        internal PageSection HostPage { get; set; }
        protected Renlerio.Common.Security.UserAccess UserAccess { get; private set; }
        internal UIDefnPageSectionBase PageSectionDefn { get; private set; }
        internal CategoryPageSection CategoryUIDefn { get; private set; }

        protected internal virtual DisplayLayoutType LayoutType { get { return DisplayLayoutType.Flow; } }
        
        public void RegisterScriptBlock(string key, string script)
        {
            // Throws ArgumentException when HostPage has not been assigned.
            if (HostPage == null) { throw new System.ArgumentException("HostPage for section not defined.  A script block cannot be registered."); }
            HostPage.RegisterScriptBlock(key, script);
        }

        protected virtual void InternalRender(HtmlTextWriter writer) { }

        /// <summary>
        /// The start block is always written first. Exceptions from InternalRender are logged with
        /// the section id and not rethrown. The finally block still writes the end block, so the
        /// markup stays closed even if the content is partly written.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            _ssb.RenderControl(writer);
            try
            {
                InternalRender(writer);
            }
            catch (Exception x)
            {
                Log.WriteException(x, "Error rendering section " + _ssb.SectionId);
            }
            finally
            {
                _esb.RenderControl(writer);
            }
        }
    }

    /// <summary>
    /// Adds only a SelectModelLink field for subclasses and no behavior of its own.
    /// </summary>
    public abstract class CodeBehind_CustomPageSectionBase : CodeBehind_PageSectionRootBase
    {
        protected SelectModelLink sml;
    }
}
