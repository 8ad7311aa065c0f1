#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Renlerio.MPC.Common;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.UI;
using Renlerio.MPC.Common.Web;
using Renlerio.MPC.WebComponents.Configurator.Controls;
using Renlerio.MPC.WebComponents.Configurator.Handlers;

using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.Utility;
using Renlerio.Common.Web;
using Renlerio.MPC.Common.Exceptions;
using Renlerio.Core.Utility;

#endregion

namespace Renlerio.MPC.WebComponents.Configurator.UI
{
    /// <summary>
    ///		An ASPX-based web page that distinctly supports displaying the messages
    ///		generated while using the active session's compat engine.
    /// </summary>
    public class ConfigurationMsg : ConfigPageBase
    {
        /// <summary>The panel where all messages will be rendered.</summary>
        protected Panel pnlAllMsgs;
        /// <summary>The panel where only error messages will be rendered.</summary>
        protected Panel pnlOnlyErrMsgs;

        /// <summary>
        ///		On the load event of this page, this method determines the active state
        ///		information for the session and the additional information provided in the
        ///		request so that all appropriate messages may be rendered.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            // Messages dialog; any failure while gathering messages is logged and the page falls
            // back to the "no messages" notice.
            base.OnLoad(e);

            // suppress caching -- this page is not editable in any manner
            Response.Expires = -1;

            // add the UI style link
            pnlAllMsgs.Parent.Controls.Add(ConfigSurfaceHelper.GetInjectableUIStyleScript());

            // things we plan to render
            UserState state = null;
            // Starts as an empty array so the Length check below works even after an exception.
            var messages = new UIMessage[0];
            UIMessage[] priorityMessages = null;
            var messageDisplayType = InitialMessageDisplay.All;
            HashSet<UIMessageType> messageTypesToShow = null;
            var usePriorityToggle = false;
            // Assigned on both branches below, so the compiler accepts it without an initial
            // value.
            int renderCntAll;
            int renderCntErr = 0;

            try
            {
                state = UserState.Get();
                // extract the requested compat engine ID, if any
                var reqEngId = WebCommon.GetRequestValue("engineId");

                // use the current engine unless a specific one is requested
                var eng = (String.IsNullOrWhiteSpace(reqEngId)) ? MPC.Common.StateManagement.UserState.Util.GetEngine(state) : state.CompatEngineGraph.GetCompatEngine(reqEngId);

                if (eng == null)
                {
                    throw new Exception("The compatibility engine is not accessible or has not been initialized.");
                }

                // extract category and selection IDs that may come from the request
                var catId = WebCommon.GetRequestValue("catId");
                var selId = WebCommon.GetRequestValue("selId");
                if (String.IsNullOrEmpty(catId))
                {
                    catId = null;
                }
                if (String.IsNullOrEmpty(selId))
                {
                    selId = null;
                }

                // clean up the category IDs if they exist
                if (catId != null)
                {
                    catId = buildCategoryIds(eng.CategoryOptionInfo.GetCategoryByClientId, catId);
                }

                // check if this view is scoped to neither a category nor a selection
                var bypassInitialErrorFilter = catId == null && selId == null;

                // check if there are errors to display
                var hasErrors = checkHasErrors(eng, catId, selId);

                // check to see if initial error filter is turned on
                var initialErrorFilter = ExpSettings.Site.UserInterface.Dialogs.MessageDialog.InitialErrorFilter;

                // check if there are any priority messages
                var hasPriorityMessages = ExpSettings.Site.UserInterface.Dialogs.MessageDialog.MessageSettings.Priority.Count > 0;

                // determine what will be rendered initially
                var showErrors = !hasPriorityMessages || initialErrorFilter || hasErrors;
                // An unscoped view always starts on priority messages. A scoped one starts on
                // errors when errors exist, the error filter is on, or no priority types are
                // configured, otherwise on priority messages. All is never picked here.
                messageDisplayType = bypassInitialErrorFilter ? InitialMessageDisplay.PriorityMessages
                    : (showErrors ? InitialMessageDisplay.Errors
                    : (hasPriorityMessages ? InitialMessageDisplay.PriorityMessages
                    : InitialMessageDisplay.All));

                // build the set of messages starting from the least complicated target UI first
                if (selId != null)
                {
                    messages = MessageHelper.EnumOptionMessages(eng, selId).ToArray();
                }
                else if (catId != null)
                {
                    messages = MessageHelper.EnumCategoryMessages(eng, catId, false, false).ToArray();
                    // The non-short-circuit | evaluates both sides; the result matches || since
                    // both are bools.
                    if (messageDisplayType == InitialMessageDisplay.Errors | hasErrors)
                    {
                        priorityMessages = MessageHelper.EnumCategoryMessages(eng, catId, true, true).ToArray();
                    }
                }
                else
                {
                    messages = MessageHelper.EnumMessages(eng).ToArray();
                }
            }
            catch (Exception ex)
            {
                Renlerio.Common.Utility.Log.WriteException(ex, "Error displaying configuration message.");
            }

            // After an exception the type is still All, so no priority filter is built.
            if (InitialMessageDisplay.PriorityMessages == messageDisplayType)
            {
                messageTypesToShow = new HashSet<UIMessageType>(MessageHelper.GetUIMessagePriority());
                // Error is added to the priority set only when some priority message is present,
                // so errors appear alongside them.
                if (MessageHelper.HasPriorityMessagesToShow(priorityMessages ?? messages, messageTypesToShow))
                {
                    messageTypesToShow.Add(UIMessageType.Error);
                }
                usePriorityToggle = messageTypesToShow.Count > 0;
            }

            if (messages.Length != 0)
            {
                renderCntAll = MessageHelper.RenderMessages(pnlAllMsgs, messages);
                // Without a priority filter, null is passed and the second panel renders the same
                // messages, making both counts equal.
                renderCntErr = MessageHelper.RenderMessages(pnlOnlyErrMsgs, priorityMessages ?? messages, messageTypesToShow);
            }
            else
            {
                // nothing to show, so render the "no messages" notice instead
                renderCntAll = MessageHelper.RenderMessages(pnlAllMsgs,
                    new[] { new UIMessage(UIMessageType.General, StringCache.GetString("ACTION_MESSAGES_NOMESSAGES", state), (UIMessageItem)null, false, null, null) });
            }

            // Determine whether to show the error filter:
            bool showErrFilterToggle = ((renderCntAll > 0 && renderCntErr > 0)
                && renderCntAll != renderCntErr) // means we are showing errors filter at startup
                || (priorityMessages != null && priorityMessages.Length > 0);
            // This reduces to showErrFilterToggle alone; the first clause only adds conditions to
            // an or with it.
            string showErrFilterToggleForJs = (((messageTypesToShow?.Count > 0) && renderCntErr > 0
                                                && showErrFilterToggle)
                                               || showErrFilterToggle)
                ? "true"
                : "false";
            // Determine whether to show the front-and-center priority toggle
            string showPriorityToggleForJs =
                ((usePriorityToggle && renderCntErr > 0)) ? "true" : "false";
            // With nothing rendered in the filtered panel the client starts on all messages
            // whatever type was chosen.
            string initialShowAllMessages = !(renderCntErr > 0) || InitialMessageDisplay.All == messageDisplayType ? "true" : "false";

            string errToggleVars =
                "<script type=\"text/javascript\">allowErrorToggle = " + showErrFilterToggleForJs + "; " +
                "defaultErrorToggleToShowAll = " + initialShowAllMessages + "; " +
                "usePriorityToggle = " + showPriorityToggleForJs
                + ";</script>";
            var litErrToggleVars = new LiteralControl(errToggleVars);
            pnlAllMsgs.Parent.Controls.Add(litErrToggleVars);
        }

        /// <summary>
        /// Expands each requested id with its joined merge categories unless joining is disallowed,
        /// then removes duplicates. Example: "a,b" where a merges c gives "a,c,b".
        /// </summary>
        private string buildCategoryIds(Func<string, UserCategory> fnGetCategory, string catId)
        {
            // allow explosion of multiple rows only where allowed
            var catIds = new List<string>();
            foreach (var cId in catId.Split(','))
            {
                catIds.Add(cId);
                // check for the presence of "merged" category messages to filter against an explicit ID
                var userCat = fnGetCategory(cId);
                if (userCat != null && userCat.JoinBehavior != JoinBehavior.Disabled &&
                    userCat.JoinedMergeCats.Count > 0)
                {
                    foreach (var mergeCat in userCat.JoinedMergeCats)
                    {
                        catIds.Add(mergeCat.ClientId);
                    }
                }
            }

            return
                DelimitedString.Build(
                    catIds.Distinct(),
                    ",", NullEmptyTreatment.IncludeDelimiter);
        }

        private bool checkHasErrors(CompatEngine eng, string catId, string selId)
        {
            bool hasErrors = false;
            if (catId != null)
            {
                var catIds = catId.Split(',');
                foreach (var cId in catIds)
                {
                    // category 0 means check the whole engine
                    if ("0" == cId)
                    {
                        hasErrors |= eng.HasErrors;
                    }
                    else
                    {
                        var cat = eng.CategoryOptionInfo.GetCategoryByClientId(cId);
                        // An unknown category id returns null here and throws, which the caller's
                        // catch logs.
                        hasErrors |= cat.Error;
                    }
                }
            }
            else if (selId != null)
            {
                // The option id is taken from the selection id, so errors are checked on the
                // option, not the single selection.
                var optId = Selection.ExtractOptionId(selId);
                var opt = eng.CategoryOptionInfo.GetOptionByClientId(optId);
                hasErrors = opt.Error;
            }
            return hasErrors;
        }
    }
}
