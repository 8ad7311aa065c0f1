/*
 * Lists nine property source kinds, numbered 0 (Constant) to 8 (Range) by declaration order, so
 * reordering renumbers them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Renlerio.MPC.Common.StateManagement
{
    public enum PropertySourceType
    {
        Constant,
        Field,
        Formula,
        Input,
        List,
        Lookup,
        Match,
        Query,
        Range
    }
}
