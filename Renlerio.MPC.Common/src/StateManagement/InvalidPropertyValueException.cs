using System;
using System.Runtime.Serialization;

namespace Renlerio.MPC.Common.StateManagement
{
    /// <summary>
    /// Marked serializable so the exception can cross serialization boundaries, which the protected
    /// constructor below supports.
    /// </summary>
    [Serializable]
    public class InvalidPropertyValueException : Exception
    {
        private const string DefaultErrorMessage = "The specified property value could not be assigned.";

        public InvalidPropertyValueException()
        { }

        /// <summary>
        /// A null message falls back to DefaultErrorMessage rather than the base type's generic
        /// text.
        /// </summary>
        public InvalidPropertyValueException(string message)
            : base(message ?? DefaultErrorMessage)
        { }

        public InvalidPropertyValueException(string message, Exception inner)
            : base(message ?? DefaultErrorMessage, inner)
        { }

        /// <summary>
        /// The runtime calls this constructor to rebuild the exception from serialized data; it
        /// restores only the base state.
        /// </summary>
        protected InvalidPropertyValueException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }

        /// <summary>
        /// The <see cref="Property"/> object's category identification value.
        /// </summary>
        public string CatId { get; set; }
        /// <summary>
        /// The <see cref="Property"/> object's property identification value.
        /// </summary>
        public string PropId { get; set; }
        /// <summary>
        /// An <see cref="IConfigurationPortal"/> control's identification value.
        /// This value represents the user interface component that is associated with the <see cref="Property"/> value.
        /// </summary>
        public string ControlId { get; set; }
        /// <summary>
        /// Describes the exact nature why the value could not be assigned.
        /// This message could be derived from the <see cref="ValidationResults"/> class.
        /// </summary>
        public string ValidationMessage { get; set; }
        /// <summary>
        /// The original <see cref="Property"/> value.
        /// </summary>
        public string OriginalValue { get; set; }
    }
}
