/*
 * Defines enums for the look of configurator controls: button style, background image position and
 * repeat, and category expand/collapse mode and state.
 */
using Renlerio.Core.Utility.Xml;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
    public enum ButtonAppearance
    {
        Button,
        Link,
        Image,
        Graphical,
        ImageAndText
    }

    public enum BackgroundImagePosition
    {
        TopLeft,
        TopCenter,
        TopRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        BottomLeft,
        BottomCenter,
        BottomRight,
        /// <summary>
        /// NotConfigured is the last member, so it isn't the default value. An unset field reads as
        /// TopLeft.
        /// </summary>
        NotConfigured
    }

    public enum BackgroundImageRepeat
    {
        RepeatFill,
        NoRepeat,
        RepeatX,
        RepeatY,
        /// <summary>
        /// Here too an unset field reads as RepeatFill rather than NotConfigured.
        /// </summary>
        NotConfigured
    }

    /// <summary>
    /// Both equals HeaderText | HeaderButton (1 | 2 = 3), so a test such as HasFlag(HeaderText) is
    /// true for Both as well as for HeaderText.
    /// </summary>
    [Flags]
    public enum CategoryExpandCollapseMode
    {
        None = 0,
        HeaderText = 1,
        HeaderButton = 2,
        Both = 3
    }

    public enum CategoryExpandCollapseState
    {
        Expanded,
        Collapsed
    }
}
