/*
 * Carries a success flag, result type and message between broker code and the ExpAxResult data
 * contract, converting field by field in both directions. The setters are internal, so outside the
 * assembly the values come only from the constructors or FromServiceEntity.
 */
using Renlerio.MPC.Common.Integration.MSAx.Service.DataContracts;

namespace Renlerio.MPC.Common.Integration.MSAx.Broker
{
    public class BrokerAxResult
    {
        public BrokerAxResult()
        {
        }

        public BrokerAxResult(bool success, ExpAxResultType resultType, string message)
        {
            Success = success;
            ResultType = resultType;
            Message = message;
        }

        public bool Success { get; internal set; }

        public ExpAxResultType ResultType { get; internal set; }

        public string Message { get; internal set; }

        /// <summary>
        /// ExpAxResult takes its arguments in a different order: type, message, then success.
        /// </summary>
        public ExpAxResult ToServiceResult()
        {
            var ret = new ExpAxResult(this.ResultType, this.Message, this.Success);
            return ret;
        }

        public static BrokerAxResult FromServiceEntity(ExpAxResult entity)
        {
            var ret = new BrokerAxResult();
            ret.Success = entity.Success;
            ret.ResultType = entity.ResultType;
            ret.Message = entity.Message;

            return ret;
        }
    }
}
