/*
 * A callable script function that pairs a parsed declaration with the scope it was created in.
 * Each call makes a fresh scope enclosed by that closure and binds the parameters by position. It
 * then runs the body through the interpreter and turns a thrown Return into the call's value. Bind
 * makes a per-instance copy of a method with an extra scope between the closure and the call
 * scope.
 */
using System.Collections.Generic;
using Renlerio.Imaging.Script.Core.Types;
using Renlerio.Imaging.Script.Parsing;

namespace Renlerio.Imaging.Script.Interpretation
{
    /// <summary>
    /// A script function or method with the scope it was declared in.
    /// </summary>
    public class Function : ICallable
    {
        private readonly Statement.Function _declaration;
        private readonly Environment _closure;

        public Function(Statement.Function declaration, Environment closure, bool isInitializer)
        {
            _declaration = declaration;
            _closure = closure;
            IsInitializer = isInitializer;
        }

        /// <summary>
        /// An initializer ("init") always returns its instance.
        /// </summary>
        public bool IsInitializer { get; }

        public string Name => _declaration.Name.Lexeme;

        /// <summary>
        /// Returns a copy of this function whose scope defines "this" as the instance.
        /// </summary>
        public Function Bind(ClassInstance instance)
        {
            // This extra scope puts "this" at distance 0 from the closure. It matches the scope
            // the resolver opens around a class's methods.
            var environment = new Environment(_closure);
            environment.Define("this", instance);
            return new Function(_declaration, environment, IsInitializer);
        }

        public virtual int Arity()
        {
            return _declaration.Params.Count;
        }

        public virtual object Call(Interpreter interpreter, IList<object> arguments)
        {
            var environment = new Environment(_closure);
            for (int i = 0; i < _declaration.Params.Count; i++)
                environment.Define(_declaration.Params[i].Lexeme, arguments[i]);

            try
            {
                if (_declaration.Body != null)
                    interpreter.ExecuteBlock(_declaration.Body, environment);
            }
            catch (Return returnValue)
            {
                // Return is an exception, caught here so that it ends only this call. For an
                // initializer, the result is read from the closure scope that Bind created.
                return IsInitializer ? _closure.GetAt(0, "this") : returnValue.Value;
            }

            return IsInitializer ? _closure.GetAt(0, "this") : null;
        }

        public override string ToString()
        {
            return "<fn " + Name + ">";
        }
    }
}
