/*
 * Plain settable holder for a category client id, option client ids and a target index.
 */
namespace Renlerio.MPC.Common.UI.PostbackPayloads {
    public class ExplicitOptionSortAction {
        public string CategoryClientId { get; set; }
        public string[] OptionClientIds { get; set; }
        public int TargetIndex { get; set; }
    }
}
