/*
 * Builds a validator from an id, regular expression pattern, options and message; every call
 * returns a new RegexPropertyValidator.
 */
using System.Text.RegularExpressions;

namespace Renlerio.MPC.Common.StateManagement
{
    static class PropertyValidatorFactory
    {
        public static PropertyValidatorBase Create(string validationId, string regexPattern, RegexOptions regexOptions, string message)
        {
            return new RegexPropertyValidator(validationId, regexPattern, regexOptions, message);
        }
    }
}
