/*
 * Runs named spreadsheet functions for the calc engine. Execute looks a name up in a table of
 * delegates and lets an optional per-name rewriter alter the arguments. It then resolves optional
 * arguments, calls the delegate and turns a FarPoint CalcError result into the matching
 * SpecialValue plus an error flag. The CustomFunction overload of Register also records the
 * function for argument-type queries, and wraps it so property references resolve against the
 * current property sheet. The sheet and data adapter are fields read at call time, so SetPropSheet
 * and SetDataAdapter should be called before anything executes. The nested Modifiers rewriters use
 * the positional Replace helpers defined at the end.
 */
using Renlerio.CalcEngine;
using Renlerio.CalcEngine.Context;
using Renlerio.CalcEngine.Formulas;
using Renlerio.CalcEngine.SpecialValues;
using Renlerio.Core.Utility.Collections;
using Renlerio.Imaging;
using Renlerio.MPC.Common.CustomFunctions;
using Renlerio.MPC.Common.PropSheetAbstractions;
using FarPoint.CalcEngine;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Renlerio.MPC.Common.CalcEngine
{
    /// <summary>
    /// Answers the IExternalFunctionExecutor queries from two tables filled by Register, and
    /// Execute reports any name absent from _functions as not present.
    /// </summary>
    internal class CustomFunctionExecutor : IExternalFunctionExecutor
    {
        /// <summary>
        /// Holds every registered function, whichever Register overload added it; Execute
        /// dispatches only through this table.
        /// </summary>
        private readonly IDictionary<string, Func<IConfigDataAdapter, ExternalFunctionContext, object[], object>> _functions;

        /// <summary>
        /// Holds only functions registered as CustomFunction objects, for argument type queries and
        /// lookup by name.
        /// </summary>
        private readonly IDictionary<string, CustomFunction> _customFunctionLookup;

        /// <summary>
        /// Read each time a wrapped CustomFunction runs and handed to argument rewriters, so
        /// replacing it also affects functions registered earlier.
        /// </summary>
        private PropSheetCalcEngine _propSheet;

        /// <summary>
        /// Passed unchanged as the first argument of every delegate Execute calls, and null until
        /// SetDataAdapter is called.
        /// </summary>
        private IConfigDataAdapter _dataAdapter;

        public CustomFunctionExecutor()
        {
            _functions = new CaseInsensitiveDictionary<Func<IConfigDataAdapter, ExternalFunctionContext, object[], object>>();
            _customFunctionLookup = new CaseInsensitiveDictionary<CustomFunction>();
        }

        IEnumerable<string> IExternalFunctionExecutor.RegisteredFunctions => _functions.Keys;

        /// <summary>
        /// Membership in _functions, not the CustomFunction lookup, decides registration, so names
        /// added through the delegate overload count.
        /// </summary>
        bool IExternalFunctionExecutor.IsRegistered(string functionName) => _functions.ContainsKey(functionName);

        public Type GetArgumentType(string functionName, int argumentIndex)
        {
            // Arguments that could be interpretated as a token must be declared as System.Object
            // so they are passed as literal values otherwise they are passed by reference and lack
            // of context could cause problems

            if (_customFunctionLookup.TryGetValue(functionName, out CustomFunction customFunction))
            {
                // argumentIndex may equal MaxArgs and still be accepted, so the comparison is
                // inclusive. Any index beyond it, or a function registered only through the
                // delegate overload, returns null. An argument the function accepts as a reference
                // gets the property reference, as the spreadsheet hands it a cell reference.
                if (argumentIndex <= customFunction.MaxArgs)
                {
                    return customFunction.AcceptsReference(argumentIndex) ? typeof(IPropertyReference) : typeof(object);
                }
            }

            return null;
        }

        (ExternalFunctionExecutionFlags, object) IExternalFunctionExecutor.Execute(ExternalFunctionContext context, string functionName, object[] functionArgs)
        {
            // Starts with no flags. Below, an unknown name adds only FunctionNotPresentFlag and
            // leaves result null, while a known one may add ErrorOccurred.
            ExternalFunctionExecutionFlags executionFlags = default;
            object result = null;

            if (_functions.TryGetValue(functionName, out var function))
            {
                // The rewrite runs before optional arguments are resolved, so a rewriter sees the
                // arguments as passed in, including any unresolved IOptional wrappers.
                if (FunctionLists.ReplaceArgsFuncs.TryGetValue(functionName, out var replaceArgsFunc))
                {
                    functionArgs = replaceArgsFunc(context, _propSheet, functionArgs);
                }

                // An optional argument with a value is unwrapped, and one without a value becomes
                // the per-function empty value. For example, a missing third LISTVALUE argument
                // becomes an empty string, and any other missing argument becomes null. The array
                // is rebuilt only when at least one optional is present.
                if (functionArgs.Any(x => x.IsOptional()))
                {
                    functionArgs = functionArgs.Select((a, i) =>
                    {
                        if (a is IOptional optional)
                        {
                            return optional.HasValue ? optional.ValueAsObject : getEmptyArgumentValue(functionName, i);
                        }

                        return a;
                    }).ToArray();
                }

                // The wrapper built by Register resolves property references through _propSheet at
                // this point, which is why the sheet has to be set before execution.
                result = function(_dataAdapter, context, functionArgs);

                //if is FP CalcError convert to Renlerio SpecialValue

                if (result is CalcError calcError)
                {
                    // Each FarPoint error maps to its SpecialValue counterpart, e.g.
                    // CalcError.DivideByZero yields SpecialValue.DivideByZeroError. A CalcError
                    // matching none of these branches is returned unchanged, but the error flag
                    // below is still set.
                    if (calcError == CalcError.DivideByZero)
                        result = SpecialValue.DivideByZeroError;
                    else if (calcError == CalcError.NotAvailable)
                        result = SpecialValue.NotAvailableError;
                    else if (calcError == CalcError.Name)
                        result = SpecialValue.NameError;
                    else if (calcError == CalcError.Null)
                        result = SpecialValue.Null;
                    else if (calcError == CalcError.Number)
                        result = SpecialValue.NumberError;
                    else if (calcError == CalcError.Reference)
                        result = SpecialValue.ReferenceError;
                    else if (calcError == CalcError.Value)
                        result = SpecialValue.ValueError;

                    executionFlags |= ExternalFunctionExecutionFlags.ErrorOccurred;
                }
            }
            else
            {
                executionFlags |= ExternalFunctionExecutionFlags.FunctionNotPresentFlag;
            }

            return (executionFlags, result);
        }

        (ExternalTokenEvaluationFlags, object) IExternalFunctionExecutor.EvaluateToken(ExternalFunctionContext context, string tokenText, FormulaNodeType nodeType)
        {
            // Tokens are not interpreted here: the text comes back unchanged with default flags.
            return (ExternalTokenEvaluationFlags.Default, tokenText);
        }

        /// <summary>
        /// Matched case-insensitively against the shared list, so a name in any casing is found.
        /// </summary>
        public bool IsAggregateFunction(string functionName) => FunctionLists.AggregateFunctions.Contains(functionName, StringComparer.InvariantCultureIgnoreCase);

        public bool IsAggregateArgument(string functionName, int argumentIndex)
        {
            // Returns false both when the function has no entry and when the index is not listed
            // for it.
            return FunctionLists.AggregateArgsPerFunction.TryGetValue(functionName, out var argIndexes) && argIndexes.Contains(argumentIndex);
        }

        public void SetPropSheet(PropSheetCalcEngine propSheetCalcEngine)
        {
            _propSheet = propSheetCalcEngine;
        }

        public void SetDataAdapter(IConfigDataAdapter dataAdapter)
        {
            _dataAdapter = dataAdapter;
        }

        /// <summary>
        /// Names are matched without regard to case. The executor is kept per series while each
        /// property sheet registers its own functions, so a later registration of a name replaces
        /// the earlier one, as SetPropSheet replaces the sheet.
        /// </summary>
        public void Register(CustomFunction customFunction)
        {
            // Take a selection being evaluated in category Cab: a reference whose category key is
            // cab resolves through the adapter's row for that property and the current selection's
            // column, since the key comparison ignores case. A reference to category Door resolves
            // from its string form. Arguments that are not PropertyReference pass through
            // unchanged.
            _customFunctionLookup[customFunction.Name] = customFunction;
            // A CustomFunction only receives the arguments: a reference to the formula's own category
            // as the cell of the selection being evaluated (the compiler's relative "D" + row), any
            // other property reference as the sheet's reference to its row (all of its category's selections).
            _functions[customFunction.Name] = (adapter, context, args) => customFunction.Evaluate(args
                .Select(a => !(a is PropertyReference propRef) ? a
                    : string.Equals(propRef.CategoryKey, context.SelectionPath.CategoryKey, StringComparison.OrdinalIgnoreCase)
                        ? _propSheet.GetPropReference(adapter.GetRow(propRef), adapter.GetColumn(context.SelectionPath))
                        : _propSheet.GetPropReference(propRef.ToString())).ToArray());
        }

        public void Register(string name, Func<IConfigDataAdapter, ExternalFunctionContext, object[], object> func)
        {
            // Adds only to the delegate table, so GetCustomFunctionByName does not find this name.
            // If the name was earlier added as a CustomFunction, its delegate is overwritten while
            // the lookup entry remains.
            _functions[name] = func;
        }

        public CustomFunction GetCustomFunctionByName(string name)
        {
            // Looks up only functions added through the CustomFunction overload.
            return _customFunctionLookup[name];
        }

        private object getEmptyArgumentValue(string functionName, int argumentIndex, object fallbackDefault = null)
        {
            // The switch compares names exactly and with case, so only the upper-case spelling
            // gets the empty string. The call in Execute passes no fallback, so every other
            // missing argument gives null.
            switch (functionName)
            {
                case "LISTVALUE" when argumentIndex == 2:
                    return String.Empty;
            }
            return fallbackDefault;
        }

        /// <summary>
        /// Argument rewriters sharing one signature: each takes the context, the sheet and the raw
        /// arguments and returns a new array, leaving the input array untouched.
        /// </summary>
        internal class Modifiers
        {
            /// <summary>
            /// A string first argument is parsed as a property reference, the placeholder in its
            /// category key is swapped for the current selection's category, and it is turned back
            /// into text. A string second argument just has the placeholder swapped. E.g. with
            /// current category Cab, a second argument of "{RESOLVE_CATID}" becomes "Cab".
            /// </summary>
            internal static object[] ReplaceArgs_childValue(ExternalFunctionContext context, PropSheetCalcEngine propSheet, object[] functionArgs) => functionArgs.Replace
            (
                (a, i) => i == 0 && a is string,
                (a, i) =>
                {
                    var arg = new PropertyReference((string) a);
                    return arg.ChangeCategory(arg.CategoryKey?.Replace("{RESOLVE_CATID}", context.SelectionPath.CategoryKey)).ToString();
                },
                (a, i) => i == 1 && a is string,
                (a, i) => (a as string)?.Replace("{RESOLVE_CATID}", context.SelectionPath.CategoryKey)
            ).ToArray();

            // A property reference is mapped as Register maps it for every custom function.
            internal static object[] ReplaceArgs_concatenateEx(ExternalFunctionContext context, PropSheetCalcEngine propSheet, object[] functionArgs) => functionArgs
                .Select(a => a is null ? string.Empty : a).ToArray();

            /// <summary>
            /// Same rewrite as ReplaceArgs_childValue, applied to the first two arguments.
            /// </summary>
            internal static object[] ReplaceArgs_hasChildConfiguration(ExternalFunctionContext context, PropSheetCalcEngine propSheet, object[] functionArgs) => functionArgs.Replace
            (
                (a, i) => i == 0 && a is string,
                (a, i) =>
                {
                    var arg = new PropertyReference((string) a);
                    return arg.ChangeCategory(arg.CategoryKey?.Replace("{RESOLVE_CATID}", context.SelectionPath.CategoryKey)).ToString();
                },
                (a, i) => i == 1 && a is string,
                (a, i) => (a as string)?.Replace("{RESOLVE_CATID}", context.SelectionPath.CategoryKey)
            ).ToArray();

            internal static object[] ReplaceArgs_matchEx(ExternalFunctionContext context, PropSheetCalcEngine propSheet, object[] functionArgs)
            {
                // Every PropertyReference argument, at any position, is replaced by the sheet's
                // reference for its string form.
                var modArgs = functionArgs.Replace
                (
                    (a, i) => a is PropertyReference,
                    (a, i) => propSheet.GetPropReference(((PropertyReference) a).ToString())
                ).ToArray();

                // Searches for the row holding the SalesCode property in the same category as the
                // given reference. update is false when the value is neither a PropertyReference
                // nor an external ICalcReference, so no row is written.
                int FindActiveRow(object propToSearch, out bool update)
                {
                    int activeRow = -1;

                    update = true;

                    if (propToSearch is PropertyReference propReference)
                    {
                        activeRow = propSheet.FindSameCatPropRow(propReference, "SalesCode");
                    }
                    else if (propToSearch is ICalcReference calcRef && calcRef.IsExternal)
                    {
                        activeRow = propSheet.FindSameCatPropRow(calcRef, "SalesCode");
                    }
                    else
                    {
                        update = false;
                    }

                    return activeRow;
                }

                // The search uses the original second argument, not its mapped form, and the
                // result overwrites the third, so at least three arguments are needed whenever the
                // second is a reference.
                var activeRowIndex = FindActiveRow(functionArgs[1], out bool update);
                if (update)
                    modArgs[2] = activeRowIndex;

                return modArgs;
            }

            /// <summary>
            /// Only a string first argument is rewritten, by swapping the placeholder for the
            /// current category key.
            /// </summary>
            internal static object[] ReplaceArgs_notifyEval(ExternalFunctionContext context, PropSheetCalcEngine propSheet, object[] functionArgs) => functionArgs.Replace
            (
                (a, i) => i == 0 && a is string,
                (a, i) => (a as string)?.Replace("{RESOLVE_CATID}", context.SelectionPath.CategoryKey)
            ).ToArray();
        }
    }

    internal static class IDictionaryExtensions
    {
        /// <summary>
        /// Returns the supplied default instead of throwing when the key is absent.
        /// </summary>
        public static TValue GetValueOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary,
            TKey key, TValue defaultValue)
        {
            return dictionary.TryGetValue(key, out var value) ? value : defaultValue;
        }
    }

    internal static class Extensions2
    {
        /// <summary>
        /// Deferred: conditions run per element with its index only when the result is enumerated,
        /// which the rewriters force with ToArray.
        /// </summary>
        public static IEnumerable<T> Replace<T>(this IEnumerable<T> source, Func<T, int, bool> condition, Func<T, int, T> replaceFn) => source
            .Select((x, i) => condition(x, i) ? replaceFn(x, i) : x);

        /// <summary>
        /// Forwards its two condition and replacement pairs to the params overload.
        /// </summary>
        public static IEnumerable<T> Replace<T>(this IEnumerable<T> source, Func<T, int, bool> condition1, Func<T, int, T> replaceFn1,
            Func<T, int, bool> condition2, Func<T, int, T> replaceFn2) => source.Replace((condition1, replaceFn1), (condition2, replaceFn2));

        public static IEnumerable<T> Replace<T>(this IEnumerable<T> source, params (Func<T, int, bool> condition, Func<T, int, T> replaceFn)[] replacements)
        {
            return source.Select((element, index) =>
            {
                // The first pair whose condition matches wins, and an identity function keeps the
                // element when none match. With the pairs of ReplaceArgs_childValue, a string at
                // index 0 takes the first replacement and never reaches the second pair.
                var (_, replaceFn) = replacements.FirstOrDefault(tuple => tuple.condition(element, index), (null, (x, i) => x));
                return replaceFn(element, index);
            });
        }
        
        public static T FirstOrDefault<T>(this IEnumerable<T> source, Func<T, bool> condition, T @default)
        {
            // Scans in order and stops at the first match; an empty source or no match gives the
            // supplied default rather than an exception.
            foreach (var element in source) if (condition(element)) return element;
            return @default;
        }
    }
}
