using System.Collections.Generic;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.StateManagement;

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
    /// <summary>
    /// Abstract class representing a web control that is rendered to
    /// client-side code via javascript.
    /// </summary>
    abstract class JavascriptControlBase
    {
        /// <summary>
        /// Render control properties via an action delegate
        /// </summary>
        /// <param name="writer">The writer to which the control should be rendered</param>
        internal abstract void RenderControl(
            JavascriptStringWriter writer,
            string forOptionClientId,
            PropertyStyleBase style,
            List<StringPair> customAttributes,
            bool insideMergedCell,
            PropertyGridValue value,
            bool forPreview = false,
            PropGridType gridLayout = PropGridType.Flow,
            PropertyRenderContext renderContext = null);
    }
}
