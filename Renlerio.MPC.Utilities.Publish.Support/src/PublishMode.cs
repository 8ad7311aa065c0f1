/*
 * Publish modes numbered from 1, with a display label and an order of 0 to 5. The selective modes
 * use the numbers 2 to 6, the same numbers as the matching PublishSelectiveType members.
 */
using Renlerio.Common;
using Renlerio.Core.Utility;

namespace Renlerio.MPC.Utilities.Publish.Support {
    public enum PublishMode {
        [EnumDisplay("Standard",0)]
        Standard = 1,
        [EnumDisplay("Selective: Lists",1)]
        SelectiveLists = 2,
        [EnumDisplay("Selective: Lookup Tables",2)]
        SelectiveLookupTables = 3,
        [EnumDisplay("Selective: Mappings",3)]
        SelectiveMappings = 4,
        [EnumDisplay("Selective: Rules",4)]
        SelectiveRules = 5,
        [EnumDisplay("Selective: Formulas",5)]
        SelectiveFormulas = 6
    }
}
