/*
 * Records which configuration values one composition's scripts read, so callers can tell whether a
 * property or selection change affects that composition. The constructor walks the composition's
 * object tree and token-scans each script for method calls. Each call is parsed, and its literal
 * Get, GetSelection or GetSelectionCount arguments are filed through AddDependency.
 * ImagingScriptClassCpq also calls AddDependency while scripts run, so the lists can grow after
 * construction. The two Affects methods are the query side that ImagingManager uses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Renlerio.Imaging.Lib.Core;
using Renlerio.Imaging.Lib.Model;
using Renlerio.Imaging.Lib.Scripting;
using Renlerio.Imaging.Script.Parsing;

namespace Renlerio.MPC.Common.Imaging
{
    public class ImagingDependencyMap
    {
        /// <summary>
        /// Holds keys of the form "catId.propId", which PropertyValueAffectsComposition matches
        /// case-sensitively.
        /// </summary>
        private readonly IList<string> _propValueDependencies = new List<string>();
        /// <summary>
        /// Holds category ids whose selections are read; it receives every reference that has a
        /// catId but no propId.
        /// </summary>
        private readonly IList<string> _selectionDependencies = new List<string>();
        /// <summary>
        /// Holds property ids read without a category, meaning relative to a selection context.
        /// </summary>
        private readonly IList<string> _relativePropValueDependencies = new List<string>();
        private readonly IList<string> _relativeOptSelectionDependencies = new List<string>();
        /// <summary>
        /// Holds selection indexes read without a category; OptionSelectionAffectsComposition
        /// matches these whatever category changed.
        /// </summary>
        private readonly IList<int> _relativeSelSelectionDependencies = new List<int>();
        /// <summary>
        /// Every read and write of the lists goes through this lock, because entries can be added
        /// during script evaluation after construction.
        /// </summary>
        private readonly object _dependencyLock = new object();

        public ImagingDependencyMap(Composition composition)
        {
            Composition = composition;
            addDependencies(Composition);
        }

        public Composition Composition { get; }

        public bool PropertyValueAffectsComposition(string catId, string propId)
        {
            // The key is built the same way AddDependency stores it: "Paint" and "Color" give
            // "Paint.Color". The comparison is case-sensitive, so "paint.color" would not match.
            var key = catId + '.' + propId;
            lock (_dependencyLock)
            {
                if (_propValueDependencies.Any(x => string.Equals(x, key, StringComparison.InvariantCulture)))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A composition counts as affected when its category is listed, or when selIndex is one
        /// of the relative selection indexes recorded. With recorded indexes {0, 2}, selIndex 2
        /// gives true and selIndex 1 falls through to false. optId is not consulted.
        /// </summary>
        public bool OptionSelectionAffectsComposition(string catId, string optId, int selIndex)
        {
            lock (_dependencyLock)
            {
                if (_selectionDependencies.Any(x => string.Equals(x, catId, StringComparison.InvariantCulture)))
                {
                    return true;
                }
                if (_relativeSelSelectionDependencies.Count > 0 && _relativeSelSelectionDependencies.Any(x => x == selIndex))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Each reference is filed into exactly one list according to which parts are present.
        /// ("Paint", null, null, "Color") stores "Paint.Color". ("Paint", "RED", 2, null) stores
        /// just "Paint", dropping the option and index. (null, null, 1, null) stores index 1.
        /// Values already present are not added again.
        /// </summary>
        internal void AddDependency(string catId, string optId, int? selIndex, string propId)
        {
            string key = null;
            IList<string> keyList = null;
            IList<int> intList = null;
            if (catId != null)
            {
                if (propId != null)
                {
                    key = catId + '.' + propId;
                    keyList = _propValueDependencies;
                }
                else
                {
                    key = catId;
                    keyList = _selectionDependencies;
                }
            }
            else
            {
                if (propId != null)
                {
                    key = propId;
                    keyList = _relativePropValueDependencies;
                }
                else if (selIndex.HasValue)
                {
                    intList = _relativeSelSelectionDependencies;
                }
                else
                {
                    // With no category, property or index, the option id is stored even when null;
                    // null keys compare equal, so at most one null is kept.
                    key = optId;
                    keyList = _relativeOptSelectionDependencies;
                }
            }
            // The duplicate check and the add happen under one lock, so two callers cannot both
            // add the same key.
            lock (_dependencyLock)
            {
                if (keyList != null && !keyList.Any(x => string.Equals(x, key, StringComparison.InvariantCulture)))
                {
                    keyList.Add(key);
                }
                else if (intList != null && intList.All(x => x != selIndex.GetValueOrDefault()))
                {
                    intList.Add(selIndex.Value);
                }
            }
        }

        /// <summary>
        /// Only literal arguments give a value; computed arguments and indexes past the end give
        /// null, so they are not recorded by the static scan.
        /// </summary>
        private object getArgValue(IList<Expression> arguments, int index, string compositionName, string memberName)
        {
            if (index >= 0 && index < arguments.Count)
            {
                if (arguments[index] is Expression.Literal literal)
                {
                    return literal.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// Only calls of the form variable.Method(...) are handled, and the variable's name is not
        /// checked. Get("Paint.Color") is split by ImagingScriptClassCpq.ParseExpression and
        /// records "Paint.Color". For any other method name, arguments that are themselves calls
        /// are visited, so Math.Max(Cpq.Get("A.B"), 1) still records "A.B".
        /// </summary>
        private void addDependencyForPropertyScriptCall(Composition composition, Script script, Expression.Call call)
        {
            if (call.Callee is Expression.Get get && get.Target is Expression.Variable variable)
            {
                if (string.Equals(get.Name.Lexeme, "Get"))
                {
                    ImagingScriptClassCpq.ParseExpression(getArgValue(call.Arguments, 0, composition.Name, "Cpq.Get\\Selection.Get")?.ToString(), out string catId, out string optId, out int? selIndex, out string propId);
                    AddDependency(catId, optId, selIndex, propId);
                }
                else if (string.Equals(get.Name.Lexeme, "GetSelection"))
                {
                    var catId = getArgValue(call.Arguments, 0, composition.Name, "Cpq.GetSelection")?.ToString();
                    int? selIndex = null;
                    // Script number literals arrive as double, and the cast truncates, so 1.9
                    // records index 1. Both the category and the index must be literals for
                    // anything to be recorded.
                    if (getArgValue(call.Arguments, 1, composition.Name, "Cpq.GetSelection") is double selIndexDouble)
                    {
                        selIndex = (int)selIndexDouble;
                    }
                    if (catId != null && selIndex.HasValue)
                    {
                        AddDependency(catId, null, selIndex, null);
                    }
                }
                else if (string.Equals(get.Name.Lexeme, "GetSelectionCount"))
                {
                    var catId = getArgValue(call.Arguments, 0, composition.Name, "Cpq.GetSelectionCount")?.ToString();
                    if (catId != null)
                    {
                        AddDependency(catId, null, null, null);
                    }
                }
                else
                {
                    foreach (var arg in call.Arguments)
                    {
                        if (arg is Expression.Call subCall)
                        {
                            addDependencyForPropertyScriptCall(composition, script, subCall);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Calls are found without parsing the whole source. From any Identifier . Identifier (
        /// sequence, tokens are collected until the parentheses balance or a semicolon appears, and
        /// only that window is parsed. For Cpq.Get("Paint.Color") &gt; 0 the window ends at the
        /// closing parenthesis and "&gt; 0" is skipped. Calls nested inside a window do not open
        /// new windows; they are reached through the recursion in
        /// addDependencyForPropertyScriptCall.
        /// </summary>
        private void addDependencyForPropertyScript(Composition composition, Script script)
        {
            if (string.IsNullOrEmpty(script.Source))
            {
                return;
            }
            script.Precompile();
            var tokens = new List<Token>();
            int leftParenCount = 0, rightParenCount = 0, lastIndex = -1;
            for (int i = 0; i < script.Tokens.Count; ++i)
            {
                var token = script.Tokens[i];
                if (lastIndex != -1)
                {
                    if (token.Type == TokenType.LeftParen)
                    {
                        leftParenCount++;
                    }
                    if (token.Type == TokenType.RightParen)
                    {
                        rightParenCount++;
                    }
                    tokens.Add(token);
                }
                // The bound keeps i + 3 inside the token list. The start token is added here
                // because the collecting branch above runs only once lastIndex is set.
                if (lastIndex == -1 && i < script.Tokens.Count - 3 && token.Type == TokenType.Identifier &&
                    script.Tokens[i + 1].Type == TokenType.Dot && script.Tokens[i + 2].Type == TokenType.Identifier &&
                    script.Tokens[i + 3].Type == TokenType.LeftParen)
                {
                    lastIndex = i;
                    tokens.Add(token);
                }
                else if (lastIndex != -1 && leftParenCount > 0 && (leftParenCount == rightParenCount || token.Type == TokenType.Semicolon))
                {
                    if (tokens.Count > 0)
                    {
                        if (token.Type == TokenType.RightParen)
                        {
                            // The parser needs a statement terminator; a window that ended on a
                            // semicolon already contains one.
                            tokens.Add(new Token(TokenType.Semicolon, ";"));
                        }
                        tokens.Add(new Token(TokenType.Eof, null));
                        var parser = new Parser(tokens);
                        var statement = parser.Parse().FirstOrDefault();
                        if (statement is Statement.Expression statementExpr)
                        {
                            if (statementExpr.Expr is Expression.Call call)
                            {
                                addDependencyForPropertyScriptCall(composition, script, call);
                            }
                        }
                    }
                    leftParenCount = 0;
                    rightParenCount = 0;
                    lastIndex = -1;
                    tokens.Clear();
                }
            }
        }

        private void addDependencies(Composition composition)
        {
            addDependencies(composition, composition);
        }

        /// <summary>
        /// Dispatches on the runtime type: scripts are scanned, imaging objects are walked, and any
        /// other value is ignored.
        /// </summary>
        private void addDependencies(Composition composition, object obj)
        {
            if (obj is Script script)
            {
                addDependencyForPropertyScript(composition, script);
            }
            else if (obj is ImagingObject imaging)
            {
                addDependencies(composition, imaging);
            }
        }

        private void addDependencies(Composition composition, ImagingObject obj)
        {
            // An object without a property list is skipped entirely, including its resources.
            var imagingProperties = ImagingObject.GetProperties(obj);
            if (imagingProperties == null)
            {
                return;
            }
            foreach (var resource in obj.Resources)
            {
                addDependencies(composition, resource.Value);
            }
            foreach (var imagingProperty in imagingProperties)
            {
                var val = obj.GetValueExpression(imagingProperty);
                addDependencies(composition, val);
                // Collection values are walked item by item as well as whole; a string enumerates
                // as characters, which fall through the dispatch.
                if (val is IEnumerable enumerable)
                {
                    foreach (var item in enumerable)
                    {
                        addDependencies(composition, item);
                    }
                }
            }
        }
    }
}
