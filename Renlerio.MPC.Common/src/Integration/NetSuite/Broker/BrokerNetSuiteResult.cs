using Renlerio.MPC.Common.Integration.NetSuite.Service.DataContracts;

namespace Renlerio.MPC.Common.Integration.NetSuite.Broker
{
    /// <summary>
    /// Represents a result of a call to the Renlerio Integrator.
    /// </summary>
    public class BrokerNetSuiteResult
    {
        /// <summary>
        /// True if the configuration is found to exist; false otherwise.
        /// </summary>
        public bool Success { get; internal set; }

        /// <summary>
        /// Provides the type of the result.
        /// </summary>
        public string ResultType
        {
            get;
            internal set;
        }

        /// <summary>
        /// Provides additional details about the result.
        /// </summary>
        public string Message
        {
            get;
            internal set;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BrokerNetSuiteResult"/> class.
        /// </summary>
        public BrokerNetSuiteResult()
        {
            
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BrokerNetSuiteResult"/> class.
        /// </summary>
        /// <param name="success">Indicates whether the configuration was found to exist.</param>
        /// <param name="resultType">Indicates the type of the result.</param>
        /// <param name="message">Provides additional details about the result.</param>
        public BrokerNetSuiteResult(bool success, string resultType, string message)
        {
            Success = success;
            ResultType = resultType;
            Message = message;
        }

        /// <summary>
        /// Converts the broker result entity to its service analog.
        /// </summary>
        public ExpNetSuiteResult ToServiceResult()
        {
            // This maps field by field to the service contract. The setters are internal, so this
            // conversion must stay in the same assembly.
            return new ExpNetSuiteResult
            {
                Success = Success,
                ResultType = ResultType,
                Message = Message
            };
        }

        /// <summary>
        /// Converts a service result to a broker result object.
        /// </summary>
        /// <param name="entity">Entity to convert</param>
        /// <returns>A broker analog of the provided service entity.</returns>
        public static BrokerNetSuiteResult FromServiceEntity(ExpNetSuiteResult entity)
        {
            // A null entity throws NullReferenceException. Null strings are carried over
            // unchanged.
            return new BrokerNetSuiteResult
            {
                Success = entity.Success,
                ResultType = entity.ResultType,
                Message = entity.Message,
            };
        }
    }
}
