/*
 * When a method has the same name as the class, calling the class creates a new ClassInstance,
 * binds that method to it and returns the method's result; otherwise the base Class call runs.
 */
namespace Renlerio.Imaging.Lib.Scripting
{
    using Renlerio.Imaging.Script.Interpretation;
    using System.Collections.Generic;

    class ImagingClass : Class
    {
        public ImagingClass(string name, Dictionary<string, Function> methods, IList<Field> fields) : base(name, methods, fields)
        {
        }

        public override object Call(Interpreter interpreter, IList<object> arguments)
        {
            if (Methods.TryGetValue(Name, out var method))
            {
                var instance = new ClassInstance(this);
                return method.Bind(instance).Call(interpreter, arguments);
            }
            return base.Call(interpreter, arguments);
        }
    }
}
