/*
 * Parses a compact function signature string into a name, an optional instance id, a return type
 * letter and a list of argument patterns. Any text the pattern rejects makes the constructor throw
 * ArgumentException.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

using Renlerio.Core.Utility;


namespace Renlerio.MPC.Common.FormulaParsing.TypeChecking
{
    [System.Diagnostics.DebuggerDisplay("{_signatureCode}")]
    internal sealed class FunctionSignatureModel
    {
        private readonly string _signatureCode;

        public string Name { get; }

        public string InstanceId { get; }

        public string ReturnTypePattern { get; }
        public string[] ArgumentPatterns { get; }

        public FunctionSignatureModel(string signatureCode)
        {
            _signatureCode = signatureCode;

            // Format is NAME[@INSTANCE]:R(args). R is one of B, N, T or U. Each argument is
            // letters drawn from B, N, T in that order. The first argument takes either one of ?*+
            // or []. Later arguments may take [] followed by one of ?*+.
            var reg = new Regex(@"^\s*(?'NAME'\w+)\s*(@(?'INSTANCE'\w+))?\s*:\s*(?'RETURNS'[BNTU])\s*\(\s*(?'ARG0'(B?N?T?)([?*+]|\[\])?)?\s*(,\s*(?'ARG'(B?N?T?)(\[\])?[?*+]?)\s*)*\s*\)\s*$", RegexOptions.ExplicitCapture);
            var m = reg.Match(signatureCode);
            if (!m.Success)
                throw new ArgumentException("Unable to parse signature code:  " + signatureCode);

            Name = m.Groups["NAME"].Value;

            string instanceId = m.Groups["INSTANCE"].Value;
            InstanceId = string.IsNullOrWhiteSpace(instanceId) ? null : instanceId;

            ReturnTypePattern = m.Groups["RETURNS"].Value;

            string arg0 = m.Groups["ARG0"].Value;
            // The first argument is placed before the later captures, and blank entries are
            // dropped. "SUM:N(N+)" gives ["N+"], and "F:N()" gives an empty array.
            ArgumentPatterns = arg0.ToEnumerable().Concat(m.Groups["ARG"].Captures.Cast<Capture>().Select(c => c.Value)).Where(a => !string.IsNullOrWhiteSpace(a)).ToArray();
        }
    }
}
