using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Renlerio.MPC.Common.FormulaParsing.TypeChecking
{
    /// <summary>
    /// Represents a grammer for an argument of a function signature.
    /// Contains pattern information about an argument's type, repetition, array, and optionality.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{_patternString}")]
    internal sealed class ArgumentTypePattern
    {
        #region Formal Types

        /// <summary>
        /// Occurring pattern of repetition in an argument (none, one-or-more, or zero-or-more)
        /// </summary>
        public enum ArgumentRepetitionType
        {
            /// <summary>
            /// Optionality is held apart in IsOptional; a "?" modifier leaves this as None.
            /// </summary>
            None, ZeroOrMore, OneOrMore
        }

        #endregion



        #region Fields & Properties

        /// <summary>
        /// Gets the original full, raw pattern string.
        /// </summary>
        private readonly string _patternString;

        /// <summary>
        /// Gets the list of types accepted by this pattern.  If empty, the argument should be ignored (*ignore parameter* from schema).
        /// </summary>
        public DeclaredTypeInfo[] Types { get; set; }

        /// <summary>
        /// Gets the occuring repetition-type pattern for this argument.
        /// </summary>
        public ArgumentRepetitionType RepetitionType { get; set; }

        /// <summary>
        /// Gets whether this argument is optional or not.
        /// </summary>
        public bool IsOptional { get; set; }

        /// <summary>
        /// Gets whether this argument is a repetition, and not a simple argument or optional argument.
        /// </summary>
        public bool IsRepetition
        {
            get
            {
                return RepetitionType != ArgumentRepetitionType.None;
            }
        }

        public bool IsSimpleArg
        {
            get
            {
                // A simple argument must occur exactly once, being neither optional nor repeated.
                return !IsRepetition && !IsOptional;
            }
        }

        #endregion



        #region Construction

        private ArgumentTypePattern(string patternString)
        {
            this._patternString = patternString;
        }

        /// <summary>
        /// Builder pattern for fleshing out a pattern string.
        /// </summary>
        public static ArgumentTypePattern FromPatternString(string patternString)
        {
            string typeChars, array, modifier;
            extractParts(patternString, out typeChars, out array, out modifier);

            // The same "[]" flag applies to every type character, so "BN[]" declares both Boolean
            // and Number as arrays.
            return new ArgumentTypePattern(patternString)
            {
                Types = typeChars.Select(c => new DeclaredTypeInfo(c, array == "[]")).ToArray(),
                RepetitionType = getRepetitionType(modifier),
                IsOptional = modifier == "?"
            };
        }

        #endregion



        #region Public Members

        /// <summary>
        /// Provides the distinct observed types accepted by any of the declared types of this pattern.
        /// </summary>
        public IEnumerable<ObservedTypeInfo> GetTypesAccepted()
        {
            // Distinct stops two declared types that accept the same observed type from adding
            // duplicate transitions.
            return Types.SelectMany(type => type.GetObservedTypesAcceptedByThis()).Distinct(ObservedTypeInfo.EqualityComparer);
        }

        public static FiniteStateMachine_NFA<ObservedTypeInfo> GetNoArgsNFA()
        {
            // One state that is both start and final accepts only the empty input, so an empty
            // argument list matches and any argument does not.
            var nfa = new FiniteStateMachine_NFA<ObservedTypeInfo>(1, 0, new[] { 0 },
                ObservedTypeInfo.AllTypes, ObservedTypeInfo.EqualityComparer);
            return nfa;
        }

        public FiniteStateMachine_NFA<ObservedTypeInfo> GetNFA()
        {
            FiniteStateMachine_NFA<ObservedTypeInfo> nfa = null;

            var typesAccepted = GetTypesAccepted().ToArray();

            // Optional is checked first, so a pattern with both an optional flag and a repetition
            // would build the optional automaton; the regex only allows one modifier.
            if (IsOptional)
            {
                // start +--(S)--> final
                nfa = new FiniteStateMachine_NFA<ObservedTypeInfo>(2, 0, new[] { 1 },
                    ObservedTypeInfo.AllTypes, ObservedTypeInfo.EqualityComparer);
                nfa.AddTransitions(0, typesAccepted, 1);
                // The epsilon edge lets the argument be skipped, so the fragment accepts zero or
                // one accepted type.
                nfa.AddEpsilonTransition(0, 1);
            }
            else if (RepetitionType == ArgumentRepetitionType.ZeroOrMore)
            {
                // 0 --e--> 1 --(S)--> 2 --e--> 3 (final);  0 --e--> 3;  3 --e--> 1
                nfa = new FiniteStateMachine_NFA<ObservedTypeInfo>(4, 0, new[] { 3 },
                    ObservedTypeInfo.AllTypes, ObservedTypeInfo.EqualityComparer);
                nfa.AddTransitions(1, typesAccepted, 2);
                nfa.AddEpsilonTransition(0, 1);
                // The edge from 0 straight to 3 is what allows zero occurrences; without it at
                // least one argument would be needed.
                nfa.AddEpsilonTransition(0, 3);
                nfa.AddEpsilonTransition(2, 3);
                // Looping back from final state 3 to 1 permits any number of further repeats.
                nfa.AddEpsilonTransition(3, 1);
            }
            else if (RepetitionType == ArgumentRepetitionType.OneOrMore)
            {
                // 0 --(S)--> 1 --e--> 4 (final);  1 --e--> 2 --(S)--> 3 --e--> 4;  4 --e--> 2
                nfa = new FiniteStateMachine_NFA<ObservedTypeInfo>(5, 0, new[] { 4 },
                    ObservedTypeInfo.AllTypes, ObservedTypeInfo.EqualityComparer);
                nfa.AddTransitions(0, typesAccepted, 1);
                // The first occurrence is consumed from 0 to 1 and later ones from 2 to 3, so one
                // match is always required.
                nfa.AddTransitions(2, typesAccepted, 3);
                nfa.AddEpsilonTransition(1, 2);
                nfa.AddEpsilonTransition(1, 4);
                nfa.AddEpsilonTransition(3, 4);
                nfa.AddEpsilonTransition(4, 2);
            }
            else // no repetition, exact 1-to-1 match
            {
                // start +--(S)--> final
                nfa = new FiniteStateMachine_NFA<ObservedTypeInfo>(2, 0, new[] { 1 },
                    ObservedTypeInfo.AllTypes, ObservedTypeInfo.EqualityComparer);
                // An empty typesAccepted, as when the pattern has no type characters, leaves no
                // way out of the start state, so no argument sequence reaches the final state.
                nfa.AddTransitions(0, typesAccepted, 1);
            }
            return nfa;
        }

        public FiniteStateMachine_DFA<ObservedTypeInfo> GetDFA()
        {
            return GetNFA().ConvertToDFA();
        }

        #endregion



        #region Helper Methods

        private static void extractParts(string pattern, out string typeChars, out string array, out string modifier)
        {
            // Type characters must be in B, N, T order, each at most once; "NB" fails to match and
            // raises ArgumentException.
            var regex = new Regex(@"^ (?'CHARS'B?N?T?) (?'ARRAY'\[\])? (?'MOD'[?*+])? $",
                RegexOptions.ExplicitCapture | RegexOptions.IgnorePatternWhitespace);
            var match = regex.Match(pattern);
            if (!match.Success)
                throw new ArgumentException("Unable to match argument parts for pattern:  " + pattern, "pattern");
            typeChars = match.Groups["CHARS"].Value;
            // Absent groups become null rather than an empty string, which is why callers compare
            // with "[]" and "?" directly.
            array = (match.Groups["ARRAY"].Success) ? match.Groups["ARRAY"].Value : null;
            modifier = (match.Groups["MOD"].Success) ? match.Groups["MOD"].Value : null;
        }

        private static ArgumentRepetitionType getRepetitionType(string patternPart)
        {
            switch (patternPart)
            {
                case "*":
                    return ArgumentRepetitionType.ZeroOrMore;
                case "+":
                    return ArgumentRepetitionType.OneOrMore;
                default:
                    return ArgumentRepetitionType.None;
            }
        }
        #endregion
    }
}
