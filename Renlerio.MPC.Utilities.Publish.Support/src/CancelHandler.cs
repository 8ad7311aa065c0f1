/*
 * Declares the callback signature that receives a cancellation message and its exception.
 */
using System;

namespace Renlerio.MPC.Utilities.Publish.Support {
    internal delegate void CancelCallbackMethod (string message, Exception er);
}
