/*
 * Walks the statements once before execution, keeping a stack of block scopes. Each scope maps a
 * name to whether its declaration has finished. For each variable, assignment or this reference,
 * it counts how many scopes out the name was found and hands that distance to the interpreter. At
 * run time the interpreter's Environment chain mirrors this stack. Two fields track whether the
 * walk is inside a function or a class, so a misplaced this and initializer returns are logged.
 * Errors are only logged and resolution goes on; Reset clears the stack and that context.
 */
using System.Collections.Generic;
using Renlerio.Imaging.Script.Parsing;

namespace Renlerio.Imaging.Script.Interpretation
{
    /// <summary>
    /// Static pass before running: tells the interpreter at what scope distance each local
    /// variable and "this" lives, and logs scope errors. Names not found in any open scope are
    /// globals and are left to the interpreter's lookup by name.
    /// </summary>
    public sealed class Resolver
    {
        private enum FunctionType { None, Function, Method, Initializer }

        private enum ClassType { None, Class }

        private readonly Interpreter _interpreter;
        /// <summary>
        /// An empty list means global scope: declarations there are not tracked, and names found in
        /// no scope get no distance.
        /// </summary>
        private readonly List<Dictionary<string, bool>> _scopes = new List<Dictionary<string, bool>>();
        /// <summary>
        /// Saved and restored around nested functions and classes, so the innermost context decides
        /// the checks.
        /// </summary>
        private FunctionType _currentFunction = FunctionType.None;
        private ClassType _currentClass = ClassType.None;

        public Resolver(Interpreter interpreter)
        {
            _interpreter = interpreter;
        }

        public void Reset()
        {
            _scopes.Clear();
            _currentFunction = FunctionType.None;
            _currentClass = ClassType.None;
        }

        public void Resolve(IList<Statement> statements)
        {
            foreach (var statement in statements)
                Resolve(statement);
        }

        private void Resolve(Statement statement)
        {
            switch (statement)
            {
                case Statement.Block block:
                    BeginScope();
                    Resolve(block.Statements);
                    EndScope();
                    break;
                case Statement.Class classStatement:
                {
                    var enclosingClass = _currentClass;
                    _currentClass = ClassType.Class;
                    // The class name is declared before the field initializers are resolved, so
                    // inside a local scope a field initializer that names the class resolves to
                    // it.
                    Declare(classStatement.Name);
                    Define(classStatement.Name);
                    foreach (var field in classStatement.Fields)
                    {
                        if (field.Initializer != null)
                            Resolve(field.Initializer);
                    }
                    BeginScope();
                    // This scope holds only "this". It sits between the class's scope and each
                    // method's parameter scope, matching the scope Function.Bind creates at run
                    // time.
                    Peek()["this"] = true;
                    foreach (var method in classStatement.Methods)
                        ResolveFunction(method, method.Name.Lexeme == "init" ? FunctionType.Initializer : FunctionType.Method);
                    EndScope();
                    _currentClass = enclosingClass;
                    break;
                }
                case Statement.Expression expressionStatement:
                    Resolve(expressionStatement.Expr);
                    break;
                case Statement.Function function:
                    // Defined before the body is resolved, so the function can refer to itself
                    // recursively.
                    Declare(function.Name);
                    Define(function.Name);
                    ResolveFunction(function, FunctionType.Function);
                    break;
                case Statement.If ifStatement:
                    Resolve(ifStatement.Condition);
                    Resolve(ifStatement.ThenBranch);
                    if (ifStatement.ElseBranch != null)
                        Resolve(ifStatement.ElseBranch);
                    break;
                case Statement.Print print:
                    Resolve(print.Expr);
                    break;
                case Statement.Return returnStatement:
                    // A top-level return is allowed: it gives the value of the whole script.
                    if (returnStatement.Value != null)
                    {
                        // Only a return with a value is rejected in an initializer. A bare return
                        // is allowed, and Function.Call still yields the instance.
                        if (_currentFunction == FunctionType.Initializer)
                            Logger.Error(returnStatement.Keyword.Line, "Can't return a value from an initializer.");
                        Resolve(returnStatement.Value);
                    }
                    break;
                case Statement.Var var:
                    // Marked as declared but not defined while its initializer is resolved, so
                    // reading it there is caught. Example: var a = a; inside a block logs an
                    // error.
                    Declare(var.Name);
                    if (var.Initializer != null)
                        Resolve(var.Initializer);
                    Define(var.Name);
                    break;
                case Statement.While whileStatement:
                    Resolve(whileStatement.Condition);
                    Resolve(whileStatement.Body);
                    break;
            }
        }

        private void Resolve(Expression expression)
        {
            switch (expression)
            {
                case Expression.Variable variable:
                    // The check applies only to the innermost scope, and only while the entry is
                    // false, that is, between Declare and Define.
                    if (_scopes.Count > 0 && Peek().TryGetValue(variable.Name.Lexeme, out var defined) && !defined)
                        Logger.Error(variable.Name.Line, "Can't read local variable '" + variable.Name.Lexeme + "' in its own initializer.");
                    ResolveLocal(variable, variable.Name);
                    break;
                case Expression.Assign assign:
                    Resolve(assign.Value);
                    ResolveLocal(assign, assign.Name);
                    break;
                case Expression.Binary binary:
                    Resolve(binary.Left);
                    Resolve(binary.Right);
                    break;
                case Expression.Logical logical:
                    Resolve(logical.Left);
                    Resolve(logical.Right);
                    break;
                case Expression.Call call:
                    Resolve(call.Callee);
                    foreach (var argument in call.Arguments)
                        Resolve(argument);
                    break;
                case Expression.Get get:
                    Resolve(get.Target);
                    break;
                case Expression.Set set:
                    Resolve(set.Value);
                    Resolve(set.Target);
                    break;
                case Expression.Grouping grouping:
                    Resolve(grouping.Inner);
                    break;
                case Expression.Unary unary:
                    Resolve(unary.Right);
                    break;
                case Expression.This thisExpression:
                    if (_currentClass == ClassType.None)
                        Logger.Error(thisExpression.Keyword.Line, "Can't use 'this' outside of a class.");
                    else
                        ResolveLocal(thisExpression, thisExpression.Keyword);
                    break;
            }
        }

        private void ResolveFunction(Statement.Function function, FunctionType type)
        {
            var enclosingFunction = _currentFunction;
            _currentFunction = type;
            BeginScope();
            foreach (var parameter in function.Params)
            {
                Declare(parameter);
                Define(parameter);
            }
            if (function.Body != null)
                Resolve(function.Body);
            EndScope();
            _currentFunction = enclosingFunction;
        }

        private void ResolveLocal(Expression expression, Token name)
        {
            // Searches from the innermost scope outward; the distance is the number of scopes
            // between. Example: with three open scopes and the name found in the outermost (i =
            // 0), the distance is 2. A name found in no scope gets no entry, so the interpreter
            // searches for it by name.
            for (int i = _scopes.Count - 1; i >= 0; i--)
            {
                if (_scopes[i].ContainsKey(name.Lexeme))
                {
                    _interpreter.Resolve(expression, _scopes.Count - 1 - i);
                    return;
                }
            }
        }

        private void BeginScope() => _scopes.Add(new Dictionary<string, bool>());

        private void EndScope() => _scopes.RemoveAt(_scopes.Count - 1);

        private Dictionary<string, bool> Peek() => _scopes[_scopes.Count - 1];

        private void Declare(Token name)
        {
            // At global level nothing is recorded, so redeclaring a global is allowed and never
            // logged.
            if (_scopes.Count == 0)
                return;
            if (Peek().ContainsKey(name.Lexeme))
                Logger.Error(name.Line, "Already a variable named '" + name.Lexeme + "' in this scope.");
            // A duplicate is logged but still redeclared, so resolution goes on.
            Peek()[name.Lexeme] = false;
        }

        private void Define(Token name)
        {
            if (_scopes.Count > 0)
                Peek()[name.Lexeme] = true;
        }
    }
}
