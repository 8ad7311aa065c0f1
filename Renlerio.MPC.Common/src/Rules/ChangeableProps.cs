/*
 * A set of user properties that lazily assigns itself a response id, which Reset discards together
 * with the contents.
 */
using System;
using System.Collections.Generic;

namespace Renlerio.MPC.Common.Rules
{
    public class ChangeableProps : HashSet<UserProperty> {
        private string _msgResponseId;
        public string MsgResponseId => _msgResponseId ?? (_msgResponseId = Guid.NewGuid().ToString());

        public void Reset() {
            Clear();
            // Clearing the id means the next read of MsgResponseId makes a fresh GUID for the next
            // batch of properties.
            _msgResponseId = null;
        }
    }
}
