using System;
using System.Collections.Generic;
using System.Linq;

namespace Renlerio.MPC.Common.FormulaParsing
{
    /// <summary>
    /// Nondeterministic state machine stored as one row per state; each row has column 0 for
    /// epsilon transitions and one column per input symbol, each cell a set of destination states.
    /// </summary>
    internal class FiniteStateMachine_NFA<T>
    {
        /// <summary>
        /// Column 0 of every row is reserved for epsilon, so symbol index i lives in column i + 1.
        /// </summary>
        private const int EpsilonSymbolIndex = 0;
        private int _stateCount;
        private readonly IEqualityComparer<T> _symbolComparer;

        public HashSet<int> FinalStateIndexes;
        public int InitialStateIndex { get; }
        public T[] PossibleInputSymbols { get; }
        private readonly Dictionary<T, int> _inputSymbolIndexes;
        private readonly List<HashSet<int>[]> _transitionTable;
        /// <summary>
        /// Extra column is the epsilon column; with 3 input symbols each row has 4 cells.
        /// </summary>
        private int TransitionTableColumnCount { get => PossibleInputSymbols.Length + 1; }

        public FiniteStateMachine_NFA(int stateCount, int initialStateIndex, int[] finalStateIndexes, T[] possibleInputSymbols, IEqualityComparer<T> symbolComparer = null)
        {
            this._stateCount = stateCount;
            this.InitialStateIndex = initialStateIndex;
            this.FinalStateIndexes = new HashSet<int>(finalStateIndexes);
            this.PossibleInputSymbols = possibleInputSymbols;
            this._symbolComparer = symbolComparer;

            this._inputSymbolIndexes = (symbolComparer != null) ? 
                new Dictionary<T, int>(symbolComparer) :
                new Dictionary<T, int>();
            // Symbols that are equal under the comparer throw on Add, so the symbol list must hold
            // no duplicates.
            for (int i = 0; i < possibleInputSymbols.Length; i++)
                this._inputSymbolIndexes.Add(possibleInputSymbols[i], i);

            this._transitionTable = new List<HashSet<int>[]>();
            int columnCount = possibleInputSymbols.Length + 1;
            // Every cell gets an empty set up front so lookups and Add calls never meet a null
            // cell.
            for (int i = 0; i < stateCount; i++)
            {
                this._transitionTable.Add(new HashSet<int>[columnCount]);
                for (int j = 0; j < columnCount; j++)
                    this._transitionTable[i][j] = new HashSet<int>();
            }
        }

        public void AddTransitions(int fromState, IEnumerable<T> forInputSymbols, int toState)
        {
            foreach (var forInputSymbol in forInputSymbols)
                AddTransition(fromState, forInputSymbol, toState);
        }

        public void AddTransition(int fromState, T forInputSymbol, int toState)
        {
            // Throws KeyNotFoundException for a symbol not listed in PossibleInputSymbols.
            var inputSymbolIndex = this._inputSymbolIndexes[forInputSymbol];
            AddTransitionByIndex(fromState, inputSymbolIndex, toState);
        }

        public void AddTransitionByIndex(int fromState, int forInputSymbolIndex, int toState)
        {
            // Shift by one past the epsilon column; passing -1 would write into the epsilon
            // column.
            this._transitionTable[fromState][forInputSymbolIndex + 1].Add(toState);
        }

        public void AddEpsilonTransition(int fromState, int toState)
        {
            this._transitionTable[fromState][EpsilonSymbolIndex].Add(toState);
        }

        public FiniteStateMachine_DFA<T> ConvertToDFA()
        {
            return FiniteStateMachine_DFA<T>.BuildFromNFA(this, _symbolComparer);
        }

        /// <summary>
        /// "Append" the <paramref name="incomingNfa"/> by linking this NFA's final state to the <paramref name="incomingNfa"/>'s initial state with an epsilon-transition. This NFA will be modified to incorporate the states and transitions contained within <paramref name="incomingNfa"/>.
        /// </summary>
        /// <param name="incomingNfa"></param>
        public void AppendNFA(FiniteStateMachine_NFA<T> incomingNfa)
        {
            // Linking needs exactly one final state to hang the epsilon transition from; zero or
            // several throw.
            if (FinalStateIndexes.Count != 1)
            {
                throw new NotImplementedException($"AppendNFA() not implemented for {nameof(this.FinalStateIndexes)}.{nameof(FinalStateIndexes.Count)} of {FinalStateIndexes.Count}.");
            }

            // Incoming states are renumbered after this machine's states; with 5 states here,
            // incoming state 0 becomes 5.
            int stateIndexOffset = _stateCount;
            _stateCount += incomingNfa._stateCount;

            // add new rows to the transition table
            for (int i = 0; i < incomingNfa._transitionTable.Count; i++)
            {
                // Rows use this machine's column count, so the incoming machine is assumed to
                // share the same symbol list in the same order.
                var newRow = new HashSet<int>[this.TransitionTableColumnCount];
                for (int j = 0; j < this.TransitionTableColumnCount; j++)
                {
                    newRow[j] = new HashSet<int>();
                }
                this._transitionTable.Add(newRow);
            }

            // add an epsilon transition from this NFA's final state to the incoming NFA's initial state (offset)
            int currentNfaFinalState = FinalStateIndexes.First(); // by this point, we've verified there's only one, but we don't need 100% unique/consistent behavior for bailing out of this method
            // stateIndexOffset is the renumbered initial state only when the incoming machine's
            // initial state is 0.
            AddEpsilonTransition(currentNfaFinalState, stateIndexOffset);

            // link new source/target states together with the offset
            for (int fromState = 0; fromState < incomingNfa._stateCount; fromState++)
            {
                int newFromState = fromState + stateIndexOffset;

                var sourceEpsilonTransitions = incomingNfa._transitionTable[fromState][0];
                foreach (int epsilonTransitionState in sourceEpsilonTransitions)
                {
                    _transitionTable[newFromState][0].Add(epsilonTransitionState + stateIndexOffset);
                }

                // Starting at 1 skips the epsilon column, which was copied just above.
                for (int columnIndex = 1; columnIndex < this.TransitionTableColumnCount; columnIndex++)
                {
                    var sourceInputSymbolTransitions = incomingNfa._transitionTable[fromState][columnIndex];
                    foreach (int transitionState in sourceInputSymbolTransitions)
                    {
                        this._transitionTable[newFromState][columnIndex].Add(transitionState + stateIndexOffset);
                    }
                }
            }

            // move this NFA's final states to the end of the incoming NFA's final states
            FinalStateIndexes.Remove(currentNfaFinalState);
            // Only the incoming machine's final states remain final, renumbered by the offset.
            foreach (int incomingNfaFinalState in incomingNfa.FinalStateIndexes)
            {
                this.FinalStateIndexes.Add(incomingNfaFinalState + stateIndexOffset);
            }
        }

        /// <summary>
        /// Returns an array containing sets of indexes of states that can be transitioned to through epsilon-transition(s) followed from a given state.
        /// </summary>
        /// <returns></returns>
        public ClosureStateArray ComputeEpsilonClosures()
        {
            // Every state gets a set, so GetTransitionFrom can index any state without null
            // checks.
            var result = new ClosureStateArray(this._stateCount);

            for (int currentState = 0; currentState < this._stateCount; currentState++)
            {
                var destinationStates = followEpsilonTransitions(currentState);
                result.Array[currentState] = destinationStates;
            }

            return result;
        }

        /// <summary>
        /// inputSymbolIndex is a symbol position, not a column; the union of all destinations is
        /// returned and an empty input gives an empty set.
        /// </summary>
        public HashSet<int> GetTransitionsFrom(HashSet<int> fromStateIndexes, int inputSymbolIndex)
        {
            var resultSet = new HashSet<int>();

            var allDestinationStates = fromStateIndexes.SelectMany(fromState => this._transitionTable[fromState][inputSymbolIndex + 1] /*+1 so that epsilon transitions are not accessible without specifically referencing them*/);
            foreach (var dest in allDestinationStates)
                resultSet.Add(dest);

            return resultSet;
        }

        /// <summary>
        /// Does a search of states accessible from <paramref name="startState"/> and returns the set of (zero or more) states accessible from <paramref name="startState"/> by following 0 or more epsilon-transitions (NOT including <paramref name="startState"/> itself). Taken together with <paramref name="startState"/>, this result is known as an "epsilon-closure set".
        /// </summary>
        /// <param name="startState"></param>
        /// <returns></returns>
        private HashSet<int> followEpsilonTransitions(int startState)
        {
            // Despite the summary, startState is always in the result.
            var result = new HashSet<int>() { startState };
            var q = new Queue<int>();

            q.Enqueue(startState);
            while (q.Count > 0)
            {
                int state = q.Dequeue();
                var destinationStates = this._transitionTable[state][EpsilonSymbolIndex];

                // Each state is enqueued only the first time it is seen, so an epsilon cycle
                // cannot keep the loop running.
                foreach (var toState in destinationStates.Where(s => s != startState)) // making sure we don't loop back to startState. we always include startState in the result set by default. if true loops are followed, then we end up with buggy/strange/leaky behavior as a result.
                {
                    if (result.Add(toState))
                        q.Enqueue(toState);
                }
            }

            return result;
        }
    }

    /// <summary>
    /// A set of source states that stands for one state of the converted machine.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{IsEmpty?\"(Empty)\":ToString()}")]
    internal sealed class SubsetState
    {
        public HashSet<int> SourceStateIndexes { get; }
        public int NewStateIndex { get; }
        public bool IsEmpty { get => SourceStateIndexes.Count == 0; }

        public SubsetState(int stateIndex, int indexOfNewState)
        {
            this.SourceStateIndexes = new HashSet<int> { stateIndex };
            this.NewStateIndex = indexOfNewState;
        }

        public SubsetState(IEnumerable<int> sourceStateIndex, int indexOfNewState)
        {
            this.SourceStateIndexes = new HashSet<int>(sourceStateIndex);
            this.NewStateIndex = indexOfNewState;
        }

        /// <summary>
        /// Order-independent comparison; {1,2} matches {2,1}.
        /// </summary>
        public bool Matches(HashSet<int> compareStates)
        {
            return SourceStateIndexes.SetEquals(compareStates);
        }

        public override string ToString()
        {
            return String.Join<int>(",", SourceStateIndexes);
        }
    }

    internal sealed class ClosureStateArray
    {
        private readonly int _stateCount; // for sanity checking
        public HashSet<int>[] Array;

        public ClosureStateArray(int stateCount)
        {
            _stateCount = stateCount;
            this.Array = new HashSet<int>[stateCount];
        }

        public HashSet<int> GetTransitionFrom(HashSet<int> fromStateIndexes)
        {
            var resultSet = new HashSet<int>();

            // Result is the union of closures; any state index with no closure set assigned makes
            // SelectMany throw.
            var allDestinationStates = fromStateIndexes.SelectMany(fromState => this.Array[fromState]);
            foreach (var dest in allDestinationStates)
                resultSet.Add(dest);

            return resultSet;
        }
    }
}
