/*
 * A lexical scope: a map from names to values plus a link to the enclosing scope. Get and Assign
 * walk outward by name and throw a RuntimeError when no scope has the name. GetAt and AssignAt go
 * straight to the scope a fixed number of links out, using the distance the resolver computed.
 */
using System.Collections.Generic;
using Renlerio.Imaging.Script.Parsing;

namespace Renlerio.Imaging.Script.Interpretation
{
    /// <summary>
    /// One scope of variables, chained to its enclosing scope.
    /// </summary>
    public sealed class Environment
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public Environment()
        {
        }

        public Environment(Environment enclosing)
        {
            Enclosing = enclosing;
        }

        public Environment Enclosing { get; }

        /// <summary>
        /// Defines or redefines a variable in this scope.
        /// </summary>
        public void Define(string name, object value)
        {
            _values[name] = value;
        }

        /// <summary>
        /// Whether this scope itself defines the name.
        /// </summary>
        public bool IsDefined(string name)
        {
            return _values.ContainsKey(name);
        }

        /// <summary>
        /// Looks the name up in this scope and then the enclosing ones.
        /// </summary>
        public object Get(Token name)
        {
            for (var environment = this; environment != null; environment = environment.Enclosing)
            {
                if (environment._values.TryGetValue(name.Lexeme, out var value))
                    return value;
            }
            throw new RuntimeError(name, "Undefined variable '" + name.Lexeme + "'.");
        }

        public void Assign(Token name, object value)
        {
            for (var environment = this; environment != null; environment = environment.Enclosing)
            {
                // Assignment only updates an existing entry, in the nearest scope that has the
                // name. It never creates one, so assigning an undeclared name is an error rather
                // than a new global.
                if (environment._values.ContainsKey(name.Lexeme))
                {
                    environment._values[name.Lexeme] = value;
                    return;
                }
            }
            throw new RuntimeError(name, "Undefined variable '" + name.Lexeme + "'.");
        }

        public object GetAt(int distance, string name)
        {
            // Unlike Get, a name missing from that scope reads as null here instead of throwing.
            Ancestor(distance)._values.TryGetValue(name, out var value);
            return value;
        }

        public void AssignAt(int distance, Token name, object value)
        {
            // Writes unconditionally, so the name is added to that ancestor if it is absent.
            Ancestor(distance)._values[name.Lexeme] = value;
        }

        private Environment Ancestor(int distance)
        {
            var environment = this;
            // Distance 0 is this scope, 1 its enclosing scope, and so on. The distance must not
            // exceed the length of the chain.
            for (int i = 0; i < distance; i++)
                environment = environment.Enclosing;
            return environment;
        }
    }
}
