using System.Collections.Generic;
using Renlerio.Imaging.Script.Parsing;

namespace Renlerio.Imaging.Script.Interpretation
{
    /// <summary>
    /// An instance of a script class: its own fields, then its class's methods bound to it.
    /// </summary>
    public class ClassInstance
    {
        private readonly Dictionary<string, object> _fields = new Dictionary<string, object>();

        public ClassInstance(Class c)
        {
            Class = c;
        }

        public Class Class { get; }

        /// <summary>
        /// Finds a field, or else a method bound to this instance.
        /// </summary>
        public bool TryGet(Token name, out object value)
        {
            if (_fields.TryGetValue(name.Lexeme, out value))
                return true;

            var method = Class.FindMethod(name.Lexeme);
            value = method?.Bind(this);
            return method != null;
        }

        public virtual object Get(Token name)
        {
            if (TryGet(name, out var value))
                return value;
            throw new RuntimeError(name, "Undefined property '" + name.Lexeme + "'.");
        }

        public virtual void Set(Token name, object value)
        {
            _fields[name.Lexeme] = value;
        }

        internal void DefineField(string name, object value)
        {
            _fields[name] = value;
        }

        public override string ToString()
        {
            return Class.Name + " instance";
        }
    }
}
