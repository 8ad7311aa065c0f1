/*
 * Receives keyed notify-evaluation data, returning a bool, and removes stored values by client id;
 * PropChangeNotifyAction.Default equals Increment.
 */
using Renlerio.CalcEngine;
using Renlerio.MPC.Common.BoolExprParser;
using Renlerio.MPC.Common.Properties;

namespace Renlerio.MPC.Common.CustomFunctions
{
    internal interface INotifyEval
    {
        bool Notify(string key, NotifyEvalData value);
        void RemoveValuesByClientId(string clientId);
    }

    internal enum PropChangeNotifyAction
    {
        Increment = 0,
        Default = Increment,
        Toggle
    }
}
