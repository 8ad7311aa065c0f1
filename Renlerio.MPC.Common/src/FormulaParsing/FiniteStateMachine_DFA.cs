using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Renlerio.MPC.Common.FormulaParsing
{
    /// <summary>
    /// A DFA machine.
    /// </summary>
    /// <typeparam name="T">The input character type.</typeparam>
    class FiniteStateMachine_DFA<T>
    {
        #region Private members

        /// <summary>
        /// Marks a missing transition; reaching it rejects the input.
        /// </summary>
        private const int NullState = -1;
        private readonly int _stateCount;
        private readonly int _initialStateIndex;
        private readonly HashSet<int> _finalStateIndexes;
        private readonly T[] _possibleInputSymbols;
        private readonly IEqualityComparer<T> _symbolComparer;
        private readonly Dictionary<T, int> _inputSymbolIndexes;
        private readonly int[,] _transitionTable;

        #endregion Private members

        #region  Constructor

        /// <summary>
        /// Creates a new DFA instance.
        /// </summary>
        /// <param name="stateCount">The total number of states.</param>
        /// <param name="initialStateIndex">The initial state index.</param>
        /// <param name="finalStateIndexes">The list of final state indexes.</param>
        /// <param name="possibleInputSymbols">The list of possible (character) input symbols.</param>
        /// <param name="symbolComparer">Determines if two symbols are equal.</param>
        public FiniteStateMachine_DFA(int stateCount, int initialStateIndex, int[] finalStateIndexes, T[] possibleInputSymbols, IEqualityComparer<T> symbolComparer = null)
        {
            this._stateCount = stateCount;
            this._initialStateIndex = initialStateIndex;
            this._finalStateIndexes = new HashSet<int>(finalStateIndexes);
            this._possibleInputSymbols = possibleInputSymbols;
            this._symbolComparer = symbolComparer;

            // Symbols are indexed by their order in possibleInputSymbols, and a duplicate symbol
            // under the comparer makes Add throw.
            _inputSymbolIndexes = symbolComparer != null ? new Dictionary<T, int>(symbolComparer) : new Dictionary<T, int>();
            for (int index = 0; index < possibleInputSymbols.Length; index++)
                _inputSymbolIndexes.Add(possibleInputSymbols[index], index);

            // Every cell starts as NullState, so any pair without a transition rejects the input.
            _transitionTable = new int[stateCount, possibleInputSymbols.Length];
            for (int state = 0; state < stateCount; state++)
            {
                for (int symIndex = 0; symIndex < possibleInputSymbols.Length; symIndex++)
                    _transitionTable[state, symIndex] = NullState;
            }
        }

        #endregion Constructor

        #region Static methods

        /// <summary>
        /// Builds the specified DFA from the NFA.
        /// </summary>
        /// <param name="nfa">The NFA machine.</param>
        /// <param name="symbolComparer">Determines if two symbols are equal.</param>
        /// <returns>An equivalent DFA machine, built from the NFA.</returns>
        public static FiniteStateMachine_DFA<T> BuildFromNFA(FiniteStateMachine_NFA<T> nfa, IEqualityComparer<T> symbolComparer = null)
        {
            T[] possibleInputSymbols = nfa.PossibleInputSymbols;
            ClosureStateArray closures = nfa.ComputeEpsilonClosures();
            List<SubsetState[]> transitionTable = new List<SubsetState[]>();
            List<SubsetState> subsetStates = new List<SubsetState>();
            Queue<SubsetState> unmarkedStates = new Queue<SubsetState>();

            // The start state is the epsilon closure of the NFA start state and gets DFA index 0.
            SubsetState dfaStart = new SubsetState(closures.Array[nfa.InitialStateIndex], 0);
            subsetStates.Add(dfaStart);
            unmarkedStates.Enqueue(dfaStart);

            // Subset construction: each dequeued subset gets the next row of the table, so row
            // order matches the NewStateIndex order given on creation.
            while (unmarkedStates.Count > 0)
            {
                SubsetState[] subsetStateRow = new SubsetState[possibleInputSymbols.Length];
                transitionTable.Add(subsetStateRow);

                SubsetState subsetStateFrom = unmarkedStates.Dequeue();
                for (int i = 0; i < possibleInputSymbols.Length; i++)
                {
                    HashSet<int> subsetTransitions = nfa.GetTransitionsFrom(subsetStateFrom.SourceStateIndexes, i);
                    HashSet<int> states = closures.GetTransitionFrom(subsetTransitions);
                    // An empty target set leaves the cell null, which later stays as NullState.
                    if (states.Count > 0)
                    {
                        // A linear search for an existing equal subset keeps each set of NFA
                        // states to exactly one DFA state.
                        SubsetState resultingSubsetState = subsetStates.FirstOrDefault(s => s.Matches(states));
                        if (resultingSubsetState == null)
                        {
                            resultingSubsetState = new SubsetState(states, subsetStates.Count);
                            subsetStates.Add(resultingSubsetState);
                            unmarkedStates.Enqueue(resultingSubsetState);
                        }
                        subsetStateRow[i] = resultingSubsetState;
                    }
                }
            }
            HashSet<int> finalStates = new HashSet<int>();
            for (int i = 0; i < subsetStates.Count; i++)
            {
                // A DFA state is accepting if any NFA state it contains is accepting.
                if (subsetStates[i].SourceStateIndexes.Any(s => nfa.FinalStateIndexes.Contains(s)))
                    finalStates.Add(i);
            }

            FiniteStateMachine_DFA<T> dfa = new FiniteStateMachine_DFA<T>(transitionTable.Count, 0, finalStates.ToArray(), possibleInputSymbols, symbolComparer);
            for (int fromStateIndex = 0; fromStateIndex < subsetStates.Count; fromStateIndex++)
            {
                SubsetState state = subsetStates[fromStateIndex];
                for (int inputIndex = 0; inputIndex < possibleInputSymbols.Length; inputIndex++)
                {
                    SubsetState toState = transitionTable[fromStateIndex][inputIndex];
                    if (toState != null && !toState.IsEmpty)
                        dfa.SetTransitionByIndex(state.NewStateIndex, inputIndex, toState.NewStateIndex);
                }
            }
            return dfa;
        }

        #endregion Static methods

        #region Methods

        /// <summary>
        /// Sets the transition state of the target DFA.
        /// </summary>
        /// <param name="fromState">The source state.</param>
        /// <param name="forInputSymbol">Mark the transition as being on the specified symbol.</param>
        /// <param name="toState">The target state.</param>
        public void SetTransition(int fromState, T forInputSymbol, int toState)
        {
            // Throws KeyNotFoundException if the symbol is not among the possible input symbols.
            int forInputSymbolIndex = _inputSymbolIndexes[forInputSymbol];
            SetTransitionByIndex(fromState, forInputSymbolIndex, toState);
        }

        /// <summary>
        /// Sets the transition state of the target DFA.
        /// </summary>
        /// <param name="fromState">The source state.</param>
        /// <param name="forInputSymbolIndex">Mark the transition as being on the symbol at the specified index.</param>
        /// <param name="toState">The target state.</param>
        public void SetTransitionByIndex(int fromState, int forInputSymbolIndex, int toState)
        {
            // No bounds check beyond the array's own; an out-of-range state or index throws
            // IndexOutOfRangeException.
            _transitionTable[fromState, forInputSymbolIndex] = toState;
        }

        /// <summary>
        /// Determines whether the specified input source is acceptable to the DFA.
        /// </summary>
        /// <param name="inputs">The list of input tokens.</param>
        /// <returns><see langword="true" /> if the input source is accepted; otherwise <see langword="false" />.</returns>
        public bool Accepts(IEnumerable<T> inputs)
        {
            // The input is enumerated here and again by the loop below, so a one-pass sequence is
            // used up before the check.
            Debug.WriteLine(string.Format("Recognizing:  {{ {0} }}...", string.Join(", ", inputs.Select(i => i.ToString()))));
            int currState = _initialStateIndex;
            foreach (T input in inputs)
            {
                Debug.WriteLine("  state: {0,2}  input: '{1}'", currState, input);
                int inputIndex;
                if (!_inputSymbolIndexes.TryGetValue(input, out inputIndex))
                {
                    Debug.WriteLine("Encountered invalid input symbol: {0}. Input is rejected.", input);
                    return false;
                }
                int newState = _transitionTable[currState, inputIndex];
                // Rejection happens as soon as a transition is missing, without reading the
                // remaining input.
                if (newState == NullState)
                {
                    Debug.WriteLine("premature null state encountered. Input is rejected.");
                    return false;
                }
                currState = newState;
            }
            Debug.WriteLine("  final state: {0}", currState);
            // Empty input is accepted only if the initial state is final.
            bool accept = _finalStateIndexes.Contains(currState);
            Debug.WriteLine(string.Format("All input consumed. Input is {0}.", accept ? "accepted" : "rejected"));
            return accept;
        }

        #endregion Methods
    }
}
