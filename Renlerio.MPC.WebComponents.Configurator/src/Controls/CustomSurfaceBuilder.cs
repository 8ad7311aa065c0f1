/*
 * Maps the child tag names found inside a surface's markup to the control types the page parser
 * should create for them. Tags it does not know get no type from this builder.
 */
using System;
using System.Collections;
using System.Web.UI;
using Renlerio.MPC.Common.StateManagement;

namespace Renlerio.MPC.WebComponents.Configurator.Controls
{
    /// <summary>
    /// The Custom Surface Builder is capable of creating a Browse Surface
    /// </summary>
    sealed class CustomSurfaceBuilder : ControlBuilder
    {
        public override Type GetChildControlType(string tagName, IDictionary attribs)
        {
            // The tag is upper-cased first, so matching ignores case. BROWSEBAR and CATEGORYBAR
            // both give CategoryBar, and any other tag returns null.
            switch (tagName.ToUpper())
            {
                case "CONTENT":
                    return typeof(CustomBody);
                case "STATUSBAR":
                    return typeof(StatusBar);
                case "BROWSEBAR":
                case "CATEGORYBAR":
                    return typeof(CategoryBar);
                case "TOOLBAR":
                    return typeof(ToolBar);
                default:
                    return null;
            }
        }
    }
}
