/*
 * Declares three small internal enums. Result kinds and compare modes belong to the Handlers
 * namespace, and an initial message filter belongs to the UI namespace.
 */
using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.Identity;
using Renlerio.Common.Utility;
using Renlerio.MPC.WebComponents.Configurator.Controls;
using Renlerio.MPC.WebComponents.Configurator.Handlers;
using System.Web;
using System.Web.SessionState;

namespace Renlerio.MPC.WebComponents.Configurator.Handlers
{
    internal enum CompareHandlerResultType
    {
        Content,
        Custom,
        Error
    }

    internal enum CompareMode
    {
        LineItem,
        ConfigureItem
    }
}

namespace Renlerio.MPC.WebComponents.Configurator.UI
{
    /// <summary>
    /// Declared in the UI namespace although it sits beside the handler enums, so code reaches it
    /// as UI.InitialMessageDisplay.
    /// </summary>
    internal enum InitialMessageDisplay
    {
        All,
        Errors,
        PriorityMessages
    }
}
