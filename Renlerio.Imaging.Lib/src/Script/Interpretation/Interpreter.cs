/*
 * Runs parsed statements by walking the tree: Execute dispatches on the statement type and
 * Evaluate on the expression type. Both share the current scope in _environment, which
 * ExecuteBlock swaps in and always restores. Before running, the resolver fills _locals through
 * Resolve with the scope distance of each local reference. Lookups and assignments use that
 * distance when there is one and search by name otherwise. Control leaves a function or the script
 * through a thrown Return, and errors leave through RuntimeError. Reset drops the distances, so
 * code must be resolved again after it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Renlerio.Imaging.Script.Core.Types;
using Renlerio.Imaging.Script.Parsing;

namespace Renlerio.Imaging.Script.Interpretation
{
    /// <summary>
    /// Tree-walking interpreter. Numbers are doubles; other host values pass through as they are.
    /// Variables the resolver placed are read at their scope distance, all others by name through
    /// the scope chain up to <see cref="Globals"/>.
    /// </summary>
    public sealed class Interpreter
    {
        /// <summary>
        /// Keyed by the expression node, so two references to the same name can resolve to
        /// different distances.
        /// </summary>
        private readonly Dictionary<Expression, int> _locals = new Dictionary<Expression, int>();
        private Environment _environment;

        public Interpreter()
        {
            Reset();
        }

        public Environment Globals { get; private set; }

        /// <summary>
        /// Receives the text of each print statement.
        /// </summary>
        public event Action<string> PrintHandler;

        /// <summary>
        /// Drops every global and every resolved scope distance.
        /// </summary>
        public void Reset()
        {
            Globals = new Environment();
            _environment = Globals;
            _locals.Clear();
        }

        /// <summary>
        /// Runs the statements in the global scope. A top-level return ends the run and gives its
        /// value; otherwise the result is null. Runtime errors are logged and thrown on.
        /// </summary>
        public object Execute(IList<Statement> statements)
        {
            if (statements == null)
                return null;

            try
            {
                foreach (var statement in statements)
                    Execute(statement);
                return null;
            }
            catch (Return returnValue)
            {
                return returnValue.Value;
            }
            catch (RuntimeError error)
            {
                Logger.Error(error.Token?.Line ?? 0, error.Message);
                throw;
            }
            finally
            {
                // Restores the global scope even when a Return or an error escaped, so the next
                // run always starts at the top level.
                _environment = Globals;
            }
        }

        /// <summary>
        /// Called by the resolver: the expression's variable lives that many scopes out.
        /// </summary>
        internal void Resolve(Expression expression, int depth)
        {
            // A later call for the same node overwrites the earlier distance.
            _locals[expression] = depth;
        }

        public void ExecuteBlock(IList<Statement> statements, Environment environment)
        {
            // Saving the scope and restoring it in finally keeps the current scope correct when a
            // Return or RuntimeError propagates out of the block.
            var previous = _environment;
            try
            {
                _environment = environment;
                foreach (var statement in statements)
                    Execute(statement);
            }
            finally
            {
                _environment = previous;
            }
        }

        #region Statements

        private void Execute(Statement statement)
        {
            switch (statement)
            {
                case Statement.Block block:
                    // Each block gets a new scope enclosed by the current one, so its variables
                    // are gone when the block ends.
                    ExecuteBlock(block.Statements, new Environment(_environment));
                    break;
                case Statement.Class classStatement:
                    var methods = new Dictionary<string, Function>();
                    foreach (var method in classStatement.Methods)
                        methods[method.Name.Lexeme] = new Function(method, _environment, method.Name.Lexeme == "init");
                    var fields = new List<Field>();
                    foreach (var field in classStatement.Fields)
                        fields.Add(new Field(field.Name.Lexeme, field.Initializer == null ? null : Evaluate(field.Initializer)));
                    _environment.Define(classStatement.Name.Lexeme, new Class(classStatement.Name.Lexeme, methods, fields));
                    break;
                case Statement.Expression expressionStatement:
                    Evaluate(expressionStatement.Expr);
                    break;
                case Statement.Function function:
                    // The function is defined in the same scope it captures, which lets it call
                    // itself recursively.
                    _environment.Define(function.Name.Lexeme, new Function(function, _environment, false));
                    break;
                case Statement.If ifStatement:
                    if (IsTruthy(Evaluate(ifStatement.Condition)))
                        Execute(ifStatement.ThenBranch);
                    else if (ifStatement.ElseBranch != null)
                        Execute(ifStatement.ElseBranch);
                    break;
                case Statement.Print print:
                    PrintHandler?.Invoke(Stringify(Evaluate(print.Expr)));
                    break;
                case Statement.Return returnStatement:
                    // Return unwinds through nested blocks as an exception until Function.Call or
                    // the top-level Execute catches it.
                    throw new Return(returnStatement.Value == null ? null : Evaluate(returnStatement.Value));
                case Statement.Var var:
                    // A variable without an initializer holds null, which prints as nil.
                    _environment.Define(var.Name.Lexeme, var.Initializer == null ? null : Evaluate(var.Initializer));
                    break;
                case Statement.While whileStatement:
                    // The condition is re-evaluated before every iteration. The body gets a new
                    // scope only when it is a block.
                    while (IsTruthy(Evaluate(whileStatement.Condition)))
                        Execute(whileStatement.Body);
                    break;
                default:
                    // For a null statement the type name is null, so the message has an empty
                    // name.
                    throw new RuntimeError(null, "Unknown statement " + statement?.GetType().Name + ".");
            }
        }

        #endregion

        #region Expressions

        public object Evaluate(Expression expression)
        {
            switch (expression)
            {
                case Expression.Literal literal:
                    return literal.Value;
                case Expression.Grouping grouping:
                    return Evaluate(grouping.Inner);
                case Expression.Variable variable:
                    return LookUpVariable(variable.Name, variable);
                case Expression.This thisExpression:
                    return LookUpVariable(thisExpression.Keyword, thisExpression);
                case Expression.Assign assign:
                {
                    // The value is evaluated before the target scope is chosen, and the assignment
                    // expression yields the assigned value.
                    var value = Evaluate(assign.Value);
                    if (_locals.TryGetValue(assign, out var distance))
                        _environment.AssignAt(distance, assign.Name, value);
                    else
                        _environment.Assign(assign.Name, value);
                    return value;
                }
                case Expression.Logical logical:
                {
                    var left = Evaluate(logical.Left);
                    // Short-circuits. For Or the left value is returned when it is truthy, and for
                    // any other operator when it is falsy. The result is the operand itself, not a
                    // bool. Example: nil or 3 gives 3, and 0 and x gives x, because 0 is truthy.
                    if (logical.Operator.Type == TokenType.Or ? IsTruthy(left) : !IsTruthy(left))
                        return left;
                    return Evaluate(logical.Right);
                }
                case Expression.Unary unary:
                {
                    var right = Evaluate(unary.Right);
                    // Any unary operator other than Bang is treated as negation and needs a
                    // number.
                    if (unary.Operator.Type == TokenType.Bang)
                        return !IsTruthy(right);
                    return -ToNumber(unary.Operator, right);
                }
                case Expression.Binary binary:
                    return EvaluateBinary(binary);
                case Expression.Call call:
                    return EvaluateCall(call);
                case Expression.Get get:
                {
                    // Property reads are handed to the instance; any other target value is an
                    // error.
                    if (Evaluate(get.Target) is ClassInstance instance)
                        return instance.Get(get.Name);
                    throw new RuntimeError(get.Name, "Only instances have properties ('" + get.Name.Lexeme + "').");
                }
                case Expression.Set set:
                {
                    // The target is evaluated and checked before the value is evaluated, so a bad
                    // target fails before the value's side effects.
                    if (!(Evaluate(set.Target) is ClassInstance instance))
                        throw new RuntimeError(set.Name, "Only instances have fields ('" + set.Name.Lexeme + "').");
                    var value = Evaluate(set.Value);
                    instance.Set(set.Name, value);
                    return value;
                }
                default:
                    throw new RuntimeError(null, "Unknown expression " + expression?.GetType().Name + ".");
            }
        }

        private object LookUpVariable(Token name, Expression expression)
        {
            if (_locals.TryGetValue(expression, out var distance))
                return _environment.GetAt(distance, name.Lexeme);
            return _environment.Get(name);
        }

        private object EvaluateBinary(Expression.Binary binary)
        {
            // Both operands are always evaluated, left first, before the operator is examined.
            var left = Evaluate(binary.Left);
            var right = Evaluate(binary.Right);
            var op = binary.Operator;

            switch (op.Type)
            {
                case TokenType.EqualEqual:
                    return IsEqual(left, right);
                case TokenType.BangEqual:
                    return !IsEqual(left, right);
                case TokenType.Plus:
                    // Two numbers of any numeric CLR type add as doubles. Otherwise a string on
                    // either side makes it a concatenation of the Stringify forms. Example: "n=" +
                    // 2 gives "n=2", 1 + 2.5 gives 3.5, and true + 1 is an error.
                    if (IsNumber(left) && IsNumber(right))
                        return Convert.ToDouble(left) + Convert.ToDouble(right);
                    if (left is string || right is string)
                        return Stringify(left) + Stringify(right);
                    throw new RuntimeError(op, "Operands must be two numbers or include a string.");
                case TokenType.Minus:
                    return ToNumber(op, left) - ToNumber(op, right);
                case TokenType.Star:
                    return ToNumber(op, left) * ToNumber(op, right);
                case TokenType.Slash:
                    // Division follows double rules, so dividing by zero gives infinity or NaN
                    // instead of an error.
                    return ToNumber(op, left) / ToNumber(op, right);
                case TokenType.Percent:
                    // The double remainder takes the sign of the left operand: -7 % 3 gives -1.
                    return ToNumber(op, left) % ToNumber(op, right);
                case TokenType.Greater:
                    return Compare(op, left, right) > 0;
                case TokenType.GreaterEqual:
                    return Compare(op, left, right) >= 0;
                case TokenType.Less:
                    return Compare(op, left, right) < 0;
                case TokenType.LessEqual:
                    return Compare(op, left, right) <= 0;
            }
            throw new RuntimeError(op, "Unknown operator '" + op.Lexeme + "'.");
        }

        private object EvaluateCall(Expression.Call call)
        {
            var callee = Evaluate(call.Callee);
            var arguments = new List<object>();
            foreach (var argument in call.Arguments)
                arguments.Add(Evaluate(argument));

            // Arguments are evaluated before the callee is checked, so their side effects happen
            // even when the call then fails.
            if (!(callee is ICallable function))
                throw new RuntimeError(call.Paren, "Can only call functions and classes.");

            // Arity is checked here for every callable, so Call implementations can rely on
            // getting exactly Arity() arguments.
            if (arguments.Count != function.Arity())
                throw new RuntimeError(call.Paren, $"Expected {function.Arity()} arguments but got {arguments.Count}.");

            return function.Call(this, arguments);
        }

        #endregion

        #region Values

        private static bool IsNumber(object value)
        {
            switch (value)
            {
                // Host numeric types count as numbers, so values passed in from C# take part in
                // arithmetic, each converted to double.
                case double _: case float _: case int _: case long _: case short _:
                case byte _: case sbyte _: case uint _: case ulong _: case ushort _: case decimal _:
                    return true;
            }
            return false;
        }

        private static double ToNumber(Token op, object value)
        {
            if (IsNumber(value))
                return Convert.ToDouble(value);
            throw new RuntimeError(op, "Operand of '" + op.Lexeme + "' must be a number.");
        }

        /// <summary>
        /// Numbers compare as numbers and strings ordinally.
        /// </summary>
        private static int Compare(Token op, object left, object right)
        {
            if (left is string ls && right is string rs)
                return string.CompareOrdinal(ls, rs);
            // A string compared with a number, or any other non-number, fails in ToNumber with an
            // error naming the operator.
            return ToNumber(op, left).CompareTo(ToNumber(op, right));
        }

        private static bool IsTruthy(object value)
        {
            // Only null and false are falsy; 0 and the empty string are truthy.
            if (value == null) return false;
            if (value is bool b) return b;
            return true;
        }

        private static bool IsEqual(object a, object b)
        {
            if (a == null) return b == null;
            // Numbers compare by double value across types, so int 1 equals double 1.0. Everything
            // else uses Equals.
            if (IsNumber(a) && IsNumber(b)) return Convert.ToDouble(a) == Convert.ToDouble(b);
            return a.Equals(b);
        }

        /// <summary>
        /// The text form of a value: nil for null, whole numbers without decimals.
        /// </summary>
        public static string Stringify(object value)
        {
            if (value == null) return "nil";
            if (value is bool b) return b ? "true" : "false";
            // The invariant culture keeps a dot as the decimal separator whatever the host locale,
            // so 2.5 prints as 2.5.
            if (IsNumber(value)) return Convert.ToDouble(value).ToString(CultureInfo.InvariantCulture);
            return value.ToString();
        }

        #endregion
    }
}
