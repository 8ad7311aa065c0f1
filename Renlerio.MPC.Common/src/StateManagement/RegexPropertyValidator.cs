/*
 * Tests a string against a regular expression: a match passes, a mismatch returns the stored
 * message, and an evaluation error is logged.
 */
using System;
using System.Text.RegularExpressions;

using Renlerio.Common.Utility;

namespace Renlerio.MPC.Common.StateManagement
{
    class RegexPropertyValidator : PropertyValidatorBase
    {
        private readonly Regex _regex;

        public RegexPropertyValidator(string validationId, string pattern, RegexOptions options, string message)
            : base(validationId, message)
        {
            // The two-second timeout makes a slow match throw RegexMatchTimeoutException, which
            // the catch below turns into a failure.
            _regex = new Regex(pattern, options, TimeSpan.FromSeconds(2));
        }

        public override bool TryValidate(string value, out string errorMessage)
        {
            try
            {
                if (_regex.IsMatch(value))
                {
                    errorMessage = null;

                    return true;
                }
                else
                {
                    errorMessage = Message;

                    return false;
                }
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, "Error evaluating regular expression in property validation");

                // Unlike a mismatch, an exception such as a timeout or a null value fails with a
                // null error message.
                errorMessage = null;

                return false;
            }
        }
    }
}
