/*
 * Base for validators of string property values, holding a validation id and a failure message
 * fixed at construction.
 */
namespace Renlerio.MPC.Common.StateManagement
{
    abstract class PropertyValidatorBase
    {
        protected PropertyValidatorBase(string validationId, string message)
        {
            ValidationId = validationId;
            Message = message;
        }

        public string ValidationId { get; }

        public string Message { get; }

        /// <summary>
        /// The default accepts every value and reports no error; RegexPropertyValidator overrides
        /// this.
        /// </summary>
        public virtual bool TryValidate(string value, out string errorMessage)
        {
            errorMessage = null;

            return true;
        }
    }
}
