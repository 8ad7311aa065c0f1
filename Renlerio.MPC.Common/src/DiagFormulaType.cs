using System;
using Renlerio.Core.Utility;

namespace Renlerio.MPC.Common
{
    /// <summary> The DiagFormulaType enumeration. </summary>
    public enum DiagFormulaType
    {
        /// <summary> No formula logic is used. </summary>
        [EnumDisplay("None", 0)]
        None = 0,

        /// <summary> Representative of a logical scenario. </summary>
        [EnumDisplay("Boolean", 0)]
        B,

        /// <summary> Representative of a number. </summary>
        [EnumDisplay("Number", 0)]
        N,

        /// <summary> Representative of a string. </summary>
        [EnumDisplay("Text", 0)]
        T
    }
}
