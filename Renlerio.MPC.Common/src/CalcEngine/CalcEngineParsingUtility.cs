/*
 * Gathers the tables that tie named calc-engine functions to their parse-time rewriters, their
 * execution-time argument replacers and their aggregated argument positions. It also supplies a
 * data handler that turns a null SalesCode into an empty string, and a debug logger. The logger
 * only writes when its two flags are set, and both are fixed off, so every logging call here
 * returns without effect.
 */
using Renlerio.CalcEngine.Formulas;
using Renlerio.CalcEngine.Parsing;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Collections;
using MoreLinq;
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;

namespace Renlerio.MPC.Common.CalcEngine
{
    using Renlerio.CalcEngine.Context;
    using FarPoint.CalcEngine;
    using System.Text.RegularExpressions;
    using UdfConfig = Renlerio.MPC.Common.KnownProperty;

    internal static class FunctionLists
    {
        /// <summary>
        /// Names treated as aggregates; each of them also has an entry in AggregateArgsPerFunction,
        /// FunctionParseModifierFuncs and ReplaceArgsFuncs.
        /// </summary>
        internal static readonly HashSet<string> AggregateFunctions = new HashSet<string>
        {
            "CONCATENATEEX",
            "MATCHEX"
        };

        /// <summary>
        /// For each aggregate function, the argument indices that are aggregated, for example index
        /// 0 for CONCATENATEEX and index 1 for MATCHEX.
        /// </summary>
        internal static readonly IDictionary<string, HashSet<int>> AggregateArgsPerFunction = new CaseInsensitiveDictionary<HashSet<int>>
        {
            ["CONCATENATEEX"] = new HashSet<int> { 0 },
            ["MATCHEX"] = new HashSet<int> { 1 },
        };

        /// <summary>
        /// SQL and LIB variants share one handler, and so do the RUNTIMECAT_ variants, so changing
        /// a shared handler changes the behaviour of both names.
        /// </summary>
        internal static readonly IDictionary<string, Func<FormulaParseModifier.ModifyFormulaVisitor, FormulaNode, bool>> FunctionParseModifierFuncs = new CaseInsensitiveDictionary<Func<FormulaParseModifier.ModifyFormulaVisitor, FormulaNode, bool>>
        {
            ["CHILDVALUE"] = FormulaParseModifier.ModifyFormulaVisitor.ModifyChildValue,
            ["CONCATENATEEX"] = FormulaParseModifier.ModifyFormulaVisitor.ModifyConcatenateEx,
            ["CREATELISTSQL"] = FormulaParseModifier.ModifyFormulaVisitor.ModifyCreateList,
            ["CREATELISTLIB"] = FormulaParseModifier.ModifyFormulaVisitor.ModifyCreateList,
            ["CREATELISTSQLIF"] = FormulaParseModifier.ModifyFormulaVisitor.ModifyCreateListIf,
            ["CREATELISTLIBIF"] = FormulaParseModifier.ModifyFormulaVisitor.ModifyCreateListIf,
            ["HASCHILDCONFIGURATION"] = FormulaParseModifier.ModifyFormulaVisitor.ModifyHasChildConfiguration,
            ["MATCHEX"] = FormulaParseModifier.ModifyFormulaVisitor.ModifyMatchEx,
            ["NOTIFYEVAL"] = FormulaParseModifier.ModifyFormulaVisitor.ModifyNotifyEval,
            ["PARENTREFERENCE"] = FormulaParseModifier.ModifyFormulaVisitor.ModifyParentReference,
            ["PARENTVALUE"] = FormulaParseModifier.ModifyFormulaVisitor.ModifyParentValue,
            ["RUNTIMECAT_CREATELISTSQL"] = FormulaParseModifier.ModifyFormulaVisitor.ModifyRuntimeCatCreateList,
            ["RUNTIMECAT_CREATELISTLIB"] = FormulaParseModifier.ModifyFormulaVisitor.ModifyRuntimeCatCreateList,
            ["RUNTIMECAT_CREATELISTSQLIF"] = FormulaParseModifier.ModifyFormulaVisitor.ModifyRuntimeCatCreateListIf,
            ["RUNTIMECAT_CREATELISTLIBIF"] = FormulaParseModifier.ModifyFormulaVisitor.ModifyRuntimeCatCreateListIf
        };

        /// <summary>
        /// Only five functions have an execution-time argument replacer, and all of them also
        /// appear in FunctionParseModifierFuncs.
        /// </summary>
        internal static readonly IDictionary<string, Func<ExternalFunctionContext, PropSheetCalcEngine, object[], object[]>> ReplaceArgsFuncs = new CaseInsensitiveDictionary<Func<ExternalFunctionContext, PropSheetCalcEngine, object[], object[]>>
        {
            ["CHILDVALUE"] = CustomFunctionExecutor.Modifiers.ReplaceArgs_childValue,
            ["CONCATENATEEX"] = CustomFunctionExecutor.Modifiers.ReplaceArgs_concatenateEx,
            ["HASCHILDCONFIGURATION"] = CustomFunctionExecutor.Modifiers.ReplaceArgs_hasChildConfiguration,
            ["MATCHEX"] = CustomFunctionExecutor.Modifiers.ReplaceArgs_matchEx,
            ["NOTIFYEVAL"] = CustomFunctionExecutor.Modifiers.ReplaceArgs_notifyEval,
        };

        /// <summary>
        /// Lazily yields name and function pairs, ROW first and COLUMN second, and each enumeration
        /// starts a fresh sequence.
        /// </summary>
        internal static IEnumerable<(string, Func<IConfigDataAdapter, ExternalFunctionContext, object[], object>)> GetMetadataFunctions()
        {
            yield return ("ROW", SpreadsheetFunctions.Row);
            yield return ("COLUMN", SpreadsheetFunctions.Column);
        }
    }

    internal class SpecialConfigDataHandler : Renlerio.CalcEngine.Data.ISpecialDataHandler
    {
        public bool PropertyHasSpecialNullHandler<T>(Renlerio.CalcEngine.SelectionPath selectionPath, out Func<Renlerio.CalcEngine.SelectionPath, T> replacementValueFunc)
        {
            // Only a property key equal to SalesCode under an ordinal, case-insensitive comparison
            // gets a replacement; any other key gets a null delegate and the method returns false.
            replacementValueFunc = string.Equals(selectionPath.PropertyKey, "SalesCode", StringComparison.OrdinalIgnoreCase) ? path => handleNullSalesCode<T>() : default(Func<Renlerio.CalcEngine.SelectionPath, T>);
            return replacementValueFunc != null;
        }

        private static T handleNullSalesCode<T>()
        {
            Spew.WriteLine(() => $"() {nameof(SpecialConfigDataHandler)} - Replacing null {nameof(UdfConfig.SalesCode)} with \"{string.Empty}\"");

            // The cast through object succeeds only when T is string or a type string is
            // assignable to, such as object; any other T throws InvalidCastException when the
            // returned delegate runs.
            return (T)(object)string.Empty;
        }
    }

    internal static class Spew
    {
        /// <summary>
        /// Both flags are fixed false, so the message delegates are never invoked and no message or
        /// stack text is built.
        /// </summary>
        public static bool IsOn { get; } = false;
        private static bool SpewStack { get; } = false;

        public static void WriteLine(Func<string> messageFunc)
        {
            if (IsOn)
                System.Diagnostics.Debug.WriteLine(getMessagePrefix() + messageFunc());
        }

        public static void WriteLine(Func<bool> conditionFunc, Func<string> messageFunc)
        {
            // The condition delegate is evaluated only when logging is on, so an expensive check
            // costs nothing while it is off.
            if (IsOn && conditionFunc())
                System.Diagnostics.Debug.WriteLine(getMessagePrefix() + messageFunc());
        }

        public static void WriteLine(Func<IEnumerable<string>> messagesFunc)
        {
            if (IsOn)
            {
                // The prefix is computed once and shared by every message in the batch.
                var prefix = getMessagePrefix();

                foreach (var message in messagesFunc())
                    System.Diagnostics.Debug.WriteLine(prefix + message);
            }
        }

        private static string getMessagePrefix()
        {
            var prefix = string.Join("; ", getStackData());

            // The separator is appended only when there is stack data, so while SpewStack is off
            // the prefix is empty.
            return prefix.Length == 0 ? string.Empty : prefix + " ~~ ";
        }

        private static string getShortStack()
        {
            var stackLines = Environment.StackTrace;

            // Drops frames from Spew itself and from System namespaces and shortens the rest. The
            // frames are then reversed so the outermost caller comes first, joined by arrows.
            return
                string.Join(" -> ",
                    stackLines
                        .EnumLines()
                        .Where(stackLine => !stackLine.Contains($"{nameof(Renlerio)}.{nameof(MPC)}.{nameof(MPC.Common)}.{nameof(MPC.Common.CalcEngine)}.{nameof(Spew)}") && !stackLine.Contains($"at {nameof(System)}."))
                        .Select(line =>
                        {
                            var m = _stackLineRegex.Match(line);

                            if (m.Success)
                            {
                                var typeParts = m.Groups["TYPEPART"].Captures.Cast<Capture>();
                                var method = m.Groups["METHOD"].Value;
                                var lineNumber = m.Groups["LINE"].Value;

                                return string.Join(".", typeParts.TakeLast(2)) + "." + method + (string.IsNullOrEmpty(lineNumber) ? string.Empty : $":{lineNumber}");
                            }

                            // A line the pattern does not match is kept unchanged.
                            return line;
                        })
                        .Reverse());
        }

        // extracts (Namespace.Type).Method from a stack trace line
        private static readonly Regex _stackLineRegex = new Regex(@"^\s*at (?'FQMETHOD'((?'TYPEPART'[^.(]+)[.])*(?'METHOD'[^(]+))[(].*?([:]line (?'LINE'\d+))?$", RegexOptions.Multiline | RegexOptions.ExplicitCapture);

        private static IEnumerable<string> getStackData()
        {
            // Yields nothing when SpewStack is off, which makes the joined prefix empty.
            if (SpewStack)
                yield return getShortStack();
        }
    }
}
