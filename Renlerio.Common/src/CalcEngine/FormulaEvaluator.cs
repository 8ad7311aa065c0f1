/*
 * Evaluates a parsed formula tree recursively for one target path, dispatching on node type in
 * Evaluate. Property references go through Resolve and readValue, or readAll when an aggregate
 * takes the whole column. Operators are computed in unary and binary, and calls are split between
 * callInternal, which evaluates IF, IFERROR and CHOOSE lazily and hands the rest to
 * BuiltInFunctions, and callExternal, which uses the external executor and falls back to the
 * built-ins. Error values flow upward as results; fail records a reason only the first time, so
 * the reason reported is the earliest failure.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Renlerio.CalcEngine.Context;
using Renlerio.CalcEngine.Data;
using Renlerio.CalcEngine.Formulas;
using Renlerio.CalcEngine.Functions;
using Renlerio.CalcEngine.SpecialValues;
using Renlerio.CalcEngine.Values;

namespace Renlerio.CalcEngine
{
    /// <summary>
    /// Evaluates one formula for one value (its target path) over the committed configuration data.
    /// A relative reference "[.P]", or one to the target's category, reads the target's selection;
    /// a reference to another category reads that category's first selection, and as an aggregate
    /// argument (SUM([C.P])) all its selections. A rule flag formula reads its option's rule flag
    /// values instead. Errors are SpecialValues; the first reason is kept in Error.
    /// </summary>
    internal sealed class FormulaEvaluator
    {
        private readonly ConfigData _data;
        private readonly IExternalFunctionExecutor _functions;
        private readonly FormulaRecord _record;
        private readonly SelectionPath _target;
        /// <summary>
        /// Passed to every executor call, carrying the formula id and the target path.
        /// </summary>
        private readonly ExternalFunctionContext _functionContext;

        public FormulaEvaluator(ConfigData data, ConfigContext context, string formulaId, FormulaRecord record, SelectionPath target)
        {
            _data = data;
            // Without a context there are no external functions, and tokens evaluate to their own
            // text.
            _functions = context?.ExternalFunctions;
            _record = record;
            _target = target;
            _functionContext = new ExternalFunctionContext(formulaId, target);
        }

        public string Error { get; private set; }

        public object Evaluate(FormulaNode node)
        {
            switch (node.NodeType)
            {
                case FormulaNodeType.Literal:
                    // The parser writes boolean literals as TRUE or FALSE; any other text counts
                    // as false.
                    if (node.ValueType == typeof(bool)) return string.Equals(node.Token, "TRUE", StringComparison.OrdinalIgnoreCase);
                    // The parser writes numbers in round-trip form, so the value parses back
                    // exactly; 0.1 stays 0.1.
                    if (node.ValueType == typeof(double)) return double.Parse(node.Token, NumberStyles.Float, CultureInfo.InvariantCulture);
                    return node.Token;
                case FormulaNodeType.CalcProperty:
                    // A token that is not a valid reference throws; CalculationEngine turns the
                    // exception into Invalid.
                    return readValue(resolve(reference(node)));
                case FormulaNodeType.Operator:
                    return node.Children.Count == 1 ? unary(node) : binary(node);
                case FormulaNodeType.InternalFunctionCall:
                    // A registered external function takes precedence over a built-in function of
                    // the same name.
                    return _functions != null && _functions.IsRegistered(node.Token) ? callExternal(node) : callInternal(node);
                case FormulaNodeType.ExternalFunctionCall:
                    return callExternal(node);
                case FormulaNodeType.LiteralToken:
                case FormulaNodeType.Special:
                    if (_functions == null) return node.Token;
                    // Tokens are resolved only by the executor; one it does not recognize becomes
                    // NameError with a reason.
                    var (flags, value) = _functions.EvaluateToken(_functionContext, node.Token, node.NodeType);
                    return flags.HasFlag(ExternalTokenEvaluationFlags.TokenNotRecognized) ? fail(SpecialValue.NameError, $"Unknown token {node.Token}") : ValueConverter.Normalize(value);
                default:
                    // EmptyArgument nodes, and any other type not handled above, evaluate to null.
                    return null;
            }
        }

        /// <summary>
        /// The path a reference reads for the target; null when the category has no selection.
        /// </summary>
        internal static SelectionPath Resolve(PropertyReference reference, SelectionPath target, (string CategoryId, string OptionId)? ruleFlagIds, ConfigData data)
        {
            // In a rule flag formula, a relative reference or one to the rule flag category reads
            // the option's rule flag property value.
            if (ruleFlagIds.HasValue && (reference.IsRelative || string.Equals(reference.CategoryKey, ruleFlagIds.Value.CategoryId, StringComparison.OrdinalIgnoreCase)))
                return SelectionPath.MakeForRuleFlagPropertyValue(ruleFlagIds.Value.OptionId, reference.PropertyKey);
            string category = reference.CategoryKey ?? target.CategoryKey;
            // The same category, compared case-insensitively, reads the target's own selection:
            // for target A/s2/X, [.H] and [A.H] both read A/s2/H.
            if (string.Equals(category, target.CategoryKey, StringComparison.OrdinalIgnoreCase))
                return new SelectionPath(target.CategoryKey, target.SelectionKey, reference.PropertyKey);
            // Another category reads its first selection key in the order the data enumerates
            // them; a category that is missing or empty gives null, which reads as a null value.
            return data.TryGetValue(category, out var categoryData) && categoryData.Count > 0
                ? new SelectionPath(category, categoryData.Keys.First(), reference.PropertyKey)
                : null;
        }

        private SelectionPath resolve(PropertyReference reference) => Resolve(reference, _target, _record.RuleFlagIds, _data);

        private static PropertyReference reference(FormulaNode node) =>
            PropertyReference.TryParse(node.Token, out var result) ? result : throw new FormatException($"Invalid property reference {node.Token}");

        private object readValue(SelectionPath path)
        {
            // A null path reads as null without touching the data; a value that
            // SpecialValueUtility recognizes as an error is returned as that SpecialValue.
            var value = path == null ? null : ValueConverter.Normalize(_data.ReadValue(path));
            return (object)SpecialValueUtility.AsSpecial(value) ?? value;
        }

        // all selections of the referenced category, for aggregate arguments
        private object[] readAll(PropertyReference reference)
        {
            // Rule flag references have one value, so they yield a one-element array.
            if (_record.RuleFlagIds.HasValue && (reference.IsRelative || string.Equals(reference.CategoryKey, _record.RuleFlagIds.Value.CategoryId, StringComparison.OrdinalIgnoreCase)))
                return new[] { readValue(resolve(reference)) };
            // Otherwise every selection of the category is read, including, for a relative
            // reference, all selections of the target's category and not only the target's; a
            // missing category gives an empty array.
            string category = reference.CategoryKey ?? _target.CategoryKey;
            return _data.TryGetValue(category, out var categoryData)
                ? categoryData.Keys.Select(key => readValue(new SelectionPath(category, key, reference.PropertyKey))).ToArray()
                : new object[0];
        }

        private object fail(SpecialValue error, string reason)
        {
            // Only the first reason is kept; later failures return their error value without
            // replacing it.
            Error = Error ?? reason;
            return error;
        }

        private object unary(FormulaNode node)
        {
            var operand = Evaluate(node.Children[0]);
            // A non-number returns the converter's error value without recording a reason; a
            // leading + returns the number unchanged.
            if (!ValueConverter.TryToNumber(operand, out var d, out var error)) return error;
            return node.Token == "-" ? -d : d;
        }

        private object binary(FormulaNode node)
        {
            // Both sides are always evaluated before anything is checked; an error on either side
            // propagates, the left one first.
            var left = Evaluate(node.Children[0]);
            var right = Evaluate(node.Children[1]);
            var error = SpecialValueUtility.AsSpecial(left) ?? SpecialValueUtility.AsSpecial(right);
            if (error != null) return error;
            // Concatenation and comparisons accept any values; ValueConverter.Compare decides
            // their order.
            switch (node.Token)
            {
                case "&": return ValueConverter.ToText(left) + ValueConverter.ToText(right);
                case "=": return ValueConverter.Compare(left, right) == 0;
                case "<>": return ValueConverter.Compare(left, right) != 0;
                case "<": return ValueConverter.Compare(left, right) < 0;
                case ">": return ValueConverter.Compare(left, right) > 0;
                case "<=": return ValueConverter.Compare(left, right) <= 0;
                case ">=": return ValueConverter.Compare(left, right) >= 0;
            }
            if (!ValueConverter.TryToNumber(left, out var l, out error) || !ValueConverter.TryToNumber(right, out var r, out error))
                return fail(error, $"'{node.Token}' needs numbers: {ValueConverter.ToText(left)}, {ValueConverter.ToText(right)}");
            double result;
            switch (node.Token)
            {
                case "+": result = l + r; break;
                case "-": result = l - r; break;
                case "*": result = l * r; break;
                case "/":
                    // Only an exact zero divisor is caught here; other non-finite results are
                    // caught below.
                    if (r == 0) return fail(SpecialValue.DivZero, "Division by zero");
                    result = l / r;
                    break;
                case "^": result = Math.Pow(l, r); break;
                default: return fail(SpecialValue.NameError, $"Unknown operator {node.Token}");
            }
            // Overflow or an undefined power becomes NotNumeric: 1E308 * 10 gives Infinity, and
            // (-8) ^ (1/3) gives NaN.
            return double.IsNaN(result) || double.IsInfinity(result) ? fail(SpecialValue.NotNumeric, $"'{node.Token}' gives no number") : result;
        }

        private object callInternal(FormulaNode node)
        {
            var args = node.Children;
            switch (node.Token.ToUpperInvariant())
            {
                // Only the chosen branch is evaluated; a false condition without an else branch
                // gives false.
                case "IF":
                    if (args.Count < 2 || args.Count > 3) return fail(SpecialValue.Invalid, "IF takes 2 or 3 arguments");
                    if (!ValueConverter.TryToBoolean(Evaluate(args[0]), out var condition, out var error)) return error;
                    return condition ? Evaluate(args[1]) : args.Count > 2 ? Evaluate(args[2]) : false;
                case "IFERROR":
                    if (args.Count != 2) return fail(SpecialValue.Invalid, "IFERROR takes 2 arguments");
                    // The fallback argument is evaluated only when the first one is an error
                    // value.
                    var value = Evaluate(args[0]);
                    return SpecialValueUtility.IsSpecial(value) ? Evaluate(args[1]) : value;
                case "CHOOSE":
                    if (args.Count < 2) return fail(SpecialValue.Invalid, "CHOOSE takes an index and values");
                    if (!ValueConverter.TryToNumber(Evaluate(args[0]), out var index, out var indexError)) return indexError;
                    // The index is truncated when used: CHOOSE(2,"a","b") gives "b", and an index
                    // of 2.7 with three arguments also picks "b"; an index below 1, or not below
                    // the argument count, fails.
                    return index >= 1 && index < args.Count ? Evaluate(args[(int)index]) : fail(SpecialValue.Invalid, $"CHOOSE index {index} out of range");
            }
            // Property references marked as aggregate arguments are read as arrays of every
            // selection; other arguments are evaluated even when they are errors, and passed on as
            // they are.
            var values = args.Select(a => a.IsAggregateArgument && a.NodeType == FormulaNodeType.CalcProperty ? readAll(reference(a)) : Evaluate(a)).ToArray();
            var result = BuiltInFunctions.Invoke(node.Token, values);
            // A reason is recorded only when the function produced an error itself, not when it
            // just passed on an error from an argument.
            return result is SpecialValue special && !values.Any(SpecialValueUtility.IsSpecial) ? fail(special, $"{node.Token} failed") : result;
        }

        private object callExternal(FormulaNode node)
        {
            string name = node.Token;
            // A name the executor does not know falls back to a built-in function of that name,
            // else NameError.
            if (_functions == null || !_functions.IsRegistered(name))
                return BuiltInFunctions.IsBuiltIn(name) ? callInternal(node) : fail(SpecialValue.NameError, $"Unknown function {name}");

            var args = new object[node.Children.Count];
            for (int i = 0; i < args.Length; i++)
            {
                var child = node.Children[i];
                var type = _functions.GetArgumentType(name, i);
                // An argument is passed by reference when the node or the function's declared
                // parameter type is IPropertyReference.
                bool byReference = child.ValueType == typeof(IPropertyReference) || (type != null && typeof(IPropertyReference).IsAssignableFrom(type));
                if (child.NodeType == FormulaNodeType.EmptyArgument)
                    args[i] = OptionalArgument.Missing;
                else if (child.NodeType == FormulaNodeType.CalcProperty && byReference)
                {
                    var r = reference(child);
                    // A relative reference is passed with the target's category filled in, so the
                    // function gets a complete reference.
                    args[i] = r.IsRelative ? r.ChangeCategory(_target.CategoryKey) : r;
                }
                else if (child.NodeType == FormulaNodeType.CalcProperty && (child.IsAggregateArgument || _functions.IsAggregateArgument(name, i)))
                    args[i] = readAll(reference(child));
                else
                {
                    var value = Evaluate(child);
                    // any other argument where a reference is taken passes as evaluated
                    if (!SpecialValueUtility.IsSpecial(value) && !byReference && !ValueConverter.TryConvert(value, type, out value))
                        return fail(SpecialValue.Invalid, $"Argument {i + 1} of {name} is no {type.Name}: {ValueConverter.ToText(value)}");
                    // Error values are passed to the function unchanged, leaving the function to
                    // handle them.
                    args[i] = value;
                }
            }

            var (flags, result) = _functions.Execute(_functionContext, name, args);
            // The executor may still report the function missing after the arguments are built;
            // the same built-in fallback applies.
            if (flags.HasFlag(ExternalFunctionExecutionFlags.FunctionNotPresentFlag))
                return BuiltInFunctions.IsBuiltIn(name) ? callInternal(node) : fail(SpecialValue.NameError, $"Unknown function {name}");
            if (flags.HasFlag(ExternalFunctionExecutionFlags.ErrorOccurred))
                return fail(SpecialValueUtility.AsSpecial(result) ?? SpecialValue.FromText(result?.ToString()) ?? SpecialValue.Invalid, $"{name} failed");
            result = ValueConverter.Normalize(result);
            return (object)SpecialValueUtility.AsSpecial(result) ?? result;
        }
    }
}
