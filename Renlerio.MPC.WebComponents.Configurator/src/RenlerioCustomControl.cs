/*
 * Lists the kinds of custom control, from None through the header and message kinds, as plain enum
 * values with no behavior.
 */
using System.Web.Compilation;
using System.CodeDom.Compiler;
using System.Web.UI;

namespace Renlerio.MPC.WebComponents.Configurator
{
    internal enum RenlerioCustomControl
    {
        None,
        SeriesHeader,
        ModelHeader,
        ConfigurationHeader,
        SelectLineItemHeader,
        CustomModelSelectorHeader,
        ReadOnlyMessage,
        AccessDeniedMessage
    }
}
