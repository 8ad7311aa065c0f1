/*
 * A script class that can be called: calling it creates a ClassInstance and copies each declared
 * field's name and value onto it. It then runs the "init" method, bound to that instance, with the
 * call's arguments and returns the instance. Its arity is the arity of "init", or zero when there
 * is none, so the interpreter's argument-count check also covers constructor calls.
 */
using System.Collections.Generic;
using Renlerio.Imaging.Script.Core.Types;

namespace Renlerio.Imaging.Script.Interpretation
{
    /// <summary>
    /// A script class; calling it makes an instance, runs "init" when there is one and gives the
    /// instance its declared fields.
    /// </summary>
    public class Class : ICallable
    {
        public Class(string name, Dictionary<string, Function> methods, IList<Field> fields)
        {
            Name = name;
            Methods = methods;
            // A null field list becomes an empty list, so Call can loop over it without a null
            // check.
            Fields = fields ?? new List<Field>();
        }

        public string Name { get; }

        public Dictionary<string, Function> Methods { get; }

        public IList<Field> Fields { get; }

        public Function FindMethod(string name)
        {
            return Methods.TryGetValue(name, out var method) ? method : null;
        }

        public virtual int Arity()
        {
            return FindMethod("init")?.Arity() ?? 0;
        }

        public virtual object Call(Interpreter interpreter, IList<object> arguments)
        {
            var instance = new ClassInstance(this);
            foreach (var field in Fields)
                instance.DefineField(field.Name, field.Value);

            FindMethod("init")?.Bind(instance).Call(interpreter, arguments);
            return instance;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
