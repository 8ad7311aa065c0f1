/*
 * Plain settable holder for a config line id, a forwarding state string, a context and a held
 * flag.
 */
using System;

namespace Renlerio.MPC.Common.UI.PostbackPayloads {
    public class ConfigForwardingSetPayload {
        public Int32 ConfigLineId { get; set; }
        public String ForwardState { get; set; }
        public ConfigForwardingActionContext Context { get; set; }
        public Boolean InteractionHeld { get; set; }
    }
}
