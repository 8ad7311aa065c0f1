using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.Exceptions;
using Renlerio.Common.Identity;
using Renlerio.Common.Service;
using Renlerio.Common.Utility;
using Renlerio.Common.Utility.Resource;
using Renlerio.Common.Utility.Web;
using Renlerio.Core.Utility.PropExt;
using Renlerio.MPC.Common.Services.Model;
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
    internal enum InitialMessageDisplay
    {
        All,
        Errors,
        PriorityMessages
    }
}
