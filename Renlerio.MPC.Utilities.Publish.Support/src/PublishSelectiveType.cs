/*
 * Selective publish targets. Their values, 2 to 6, match the selective PublishMode members, and
 * each has display order 0.
 */
using Renlerio.Common;
using Renlerio.Core.Utility;

namespace Renlerio.MPC.Utilities.Publish.Support {
    public enum PublishSelectiveType {
        [EnumDisplay("Lists",0)]
        Lists = 2,
        [EnumDisplay("Lookup Tables",0)]
        LookupTables = 3,
        [EnumDisplay("Mappings",0)]
        Mappings = 4,
        [EnumDisplay("Rules",0)]
        Rules = 5,
        [EnumDisplay("Formulas",0)]
        Formulas = 6,
    }
}
