/*
 * Builds a type-matching automaton from a function signature pattern and checks calls against it.
 * The constructor parses the pattern into a FunctionSignatureModel and turns each argument pattern
 * string into an ArgumentTypePattern. SignatureMatchingHelper chains their NFAs in argument order
 * and converts the result to a DFA once. TryMatch feeds a call's observed argument types through
 * that stored DFA.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Renlerio.MPC.Common.FormulaParsing.TypeChecking
{
    /// <summary>
    /// Provides processing and lookup of function signatures.
    /// </summary>
    [DebuggerDisplay("{_signaturePattern}")]
    internal sealed class FunctionSignature
    {
        #region Fields

        private readonly string _signaturePattern;
        private readonly FunctionSignatureModel _signatureModel;
        private readonly FiniteStateMachine_DFA<ObservedTypeInfo> _dfa;

        #endregion





        #region Properties

        public string FunctionName
        {
            get { return _signatureModel.Name; }
        }

        #endregion



        #region Construction

        public FunctionSignature(string signaturePattern)
        {
            this._signaturePattern = signaturePattern;
            this._signatureModel = new FunctionSignatureModel(signaturePattern);
            // Built once so every TryMatch reuses it; a malformed argument pattern makes
            // FromPatternString throw ArgumentException, so construction fails too.
            this._dfa = SignatureMatchingHelper.BuildDFA(GetArgumentPatterns());
        }
        #endregion



        #region Public Members

        public DeclaredTypeInfo GetReturnType()
        {
            // Only the first element of ReturnTypePattern is used, and a new DeclaredTypeInfo is
            // made on each call.
            return new DeclaredTypeInfo(_signatureModel.ReturnTypePattern[0]);
        }

        public IEnumerable<ArgumentTypePattern> GetArgumentPatterns()
        {
            // Deferred query: each enumeration parses the pattern strings again into new
            // ArgumentTypePattern objects.
            return _signatureModel.ArgumentPatterns.Select(s => ArgumentTypePattern.FromPatternString(s));
        }

        /// <summary>
        /// Matches inputArgTypes against this function signature.
        /// The result tells whether the inputArgTypes conform to the signature, and holds the return type of this FunctionSignature.
        /// </summary>
        public SignatureMatchResult TryMatch(IEnumerable<ObservedTypeInfo> inputArgTypes)
        {
            Debug.WriteLine("Attempting to match signature pattern:  " + _signaturePattern);
            var matched = _dfa.Accepts(inputArgTypes);
            // ReturnType is filled even when Success is false, so callers must check Success
            // before using it.
            return new SignatureMatchResult()
            {
                Success = matched,
                ReturnType = GetReturnType()
            };
        }

        #endregion
    }

    internal sealed class SignatureMatchResult
    {
        public bool Success { get; set; }
        public DeclaredTypeInfo ReturnType { get; set; }
    }

    internal static class SignatureMatchingHelper
    {
        public static FiniteStateMachine_DFA<ObservedTypeInfo> BuildDFA(IEnumerable<ArgumentTypePattern> argumentPatterns)
        {
            FiniteStateMachine_NFA<ObservedTypeInfo> nfa = null;
            foreach (var argtypePattern in argumentPatterns)
            {
                var argNfa = argtypePattern.GetNFA();
                if (argNfa == null)
                    continue;
                // The first NFA becomes the accumulator and is extended in place, so patterns [A,
                // B*] match one A-type argument followed by any number of B-type arguments.
                if (nfa == null)
                    nfa = argNfa;
                else
                    nfa.AppendNFA(argNfa);
            }
            // With no argument NFAs, a one-state machine that is both start and final, with no
            // transitions added, lets a zero-argument call match.
            if (nfa == null)
                nfa = ArgumentTypePattern.GetNoArgsNFA();
            var dfa = nfa.ConvertToDFA();
            return dfa;
        }
    }
}
