/*
 * Plain settable holder for a line item id and a string proxy of it, with no logic.
 */
namespace Renlerio.MPC.Common.UI.PostbackPayloads {
    public class ConfigurationDuplicationPayload {
        public string LineItemIdProxy { get; set; }
        public int LineItemId { get; set; }
    }
}
