/*
 * Flags that choose when messages show; All combines Live, Create and Edit into 7.
 */
using System;

namespace Renlerio.MPC.Common.StateManagement
{
    [Flags]
    public enum ShowMessageBehavior
    {
        None = 0,
        Live = 1,
        Create = 2,
        Edit = 4,
        All = Live | Create | Edit
    };
}
