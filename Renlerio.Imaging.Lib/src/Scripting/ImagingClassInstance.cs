/*
 * Bridges script objects to host .NET objects and supplies delegate-backed script functions.
 * ImagingClassInstance wraps a reference object. Reads try the base instance, then an
 * ImagingObject property, then a public CLR property. Writes try an ImagingObject property, then a
 * CLR property, then the base instance. Primitive values read from the host come back as double,
 * and nested objects are wrapped through the ScriptEngine. NativeFunction runs a Func over the
 * call arguments instead of interpreting a body.
 */
namespace Renlerio.Imaging.Lib.Scripting
{
    using Renlerio.Imaging.Lib.Core;
    using Renlerio.Imaging.Lib.Model;
    using Renlerio.Imaging.Script.Interpretation;
    using Renlerio.Imaging.Script.Parsing;
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Diagnostics;
    using global::System.Linq;
    using global::System.Reflection;

    class ImagingClassInstance : ClassInstance
    {
        private readonly ScriptEngine _scriptEngine;

        public ImagingClassInstance(Class c, object referenceObject, ScriptEngine scriptEngine) : base(c)
        {
            ReferenceObject = referenceObject;
            _scriptEngine = scriptEngine;
        }

        public object ReferenceObject { get; }

        /// <summary>
        /// TryGet on the base instance is tried first, so whatever it finds shadows host properties
        /// of the same name; if no source has the name, null is returned.
        /// </summary>
        public override object Get(Token name)
        {
            if (TryGet(name, out var value))
            {
                return value;
            }

            if (ReferenceObject is ImagingObject io)
            {
                var prop = ImagingObject.GetProperty(io, name.Lexeme);
                if (prop != null)
                {
                    value = io.GetValue(prop);

                    if (value != null)
                    {
                        var type = value.GetType();
                        // An int 3 read here is returned as the double 3.0.
                        if (type.IsValueType && type.IsPrimitive)
                            value = Convert.ChangeType(value, typeof(double));
                    }

                    // Nested ImagingObjects are wrapped so member access can chain; other values,
                    // including converted doubles, pass through unchanged.
                    return (value is ImagingObject imagingObject) ? _scriptEngine.GenerateClassInstance(imagingObject) : value;
                }
            }

            // Reached when the reference object is not an ImagingObject or has no imaging property
            // by that name.
            var clrPropInfo = ReferenceObject.GetType().GetProperty(name.Lexeme, BindingFlags.Instance | BindingFlags.Public);
            if (clrPropInfo != null && clrPropInfo.CanRead)
            {
                value = clrPropInfo.GetValue(ReferenceObject);
                if (value != null)
                {
                    var type = value.GetType();
                    if (type.IsValueType && type.IsPrimitive)
                        value = Convert.ChangeType(value, typeof(double));
                }

                var valueType = value?.GetType();
                // Converted numbers stay raw; any other non-null value, strings included since
                // string is not a primitive type, goes to GenerateClassInstance.
                if (valueType != null && !valueType.IsPrimitive)
                    return _scriptEngine.GenerateClassInstance(value);
                return value;
            }

            return null;
        }


        public override void Set(Token name, object value)
        {
            // Wrapped instances are unwrapped so the host stores the underlying object, not the
            // script wrapper.
            if (value is ImagingClassInstance classInstance)
                value = classInstance.ReferenceObject;

            if (ReferenceObject is ImagingObject io)
            {
                var prop = ImagingObject.GetProperty(io, name.Lexeme);
                // Read-only imaging properties are skipped here, so the write falls through to the
                // CLR property and then to base.Set.
                if (prop != null && !prop.IsReadOnly)
                {
                    if (value != null)
                    {
                        var type = value.GetType();
                        // A script double 2.0 written to an int property is converted here to 2;
                        // reference values are passed as they are.
                        if (type.IsValueType && !type.IsAssignableFrom(prop.PropertyType))
                            value = Convert.ChangeType(value, prop.PropertyType);
                    }
                    io.SetValue(prop, value);
                    return;
                }
            }

            var clrPropInfo = ReferenceObject.GetType().GetProperty(name.Lexeme, BindingFlags.Instance | BindingFlags.Public);
            if (clrPropInfo != null && clrPropInfo.CanWrite)
            {
                if (value != null)
                {
                    var type = value.GetType();
                    if (type.IsValueType && !type.IsAssignableFrom(clrPropInfo.PropertyType))
                        value = Convert.ChangeType(value, clrPropInfo.PropertyType);
                }
                clrPropInfo.SetValue(ReferenceObject, value);
                return;
            }

            // Only when no host property takes the name does the value land on the script instance
            // itself.
            base.Set(name, value);
        }
    }

    /// <summary>
    /// Represents a method to be executed. <see cref="Func"/> is provided instead of a standard delegate.
    /// </summary>
    public sealed class NativeFunction : Function
    {
        private readonly Statement.Function _declaration;
        private readonly Func<object[], object> _func;

        /// <summary>
        /// Creates an instance of <see cref="NativeFunction"/> given the required arguments.
        /// </summary>
        /// <param name="declaration">The associated <see cref="Statement.Function"/>.</param>
        /// <param name="closure">The current lexical environment.</param>
        /// <param name="isInitializer">Whether method is an initializer.</param>
        /// <param name="func">The delegate invoked with the call arguments.</param>
        public NativeFunction(Statement.Function declaration, global::Renlerio.Imaging.Script.Interpretation.Environment closure, bool isInitializer, Func<object[], object> func) : base(declaration, closure, isInitializer)
        {
            _declaration = declaration;
            _func = func;
        }

        /// <summary>
        /// Non-initializers report one more argument than the base arity, so a declaration whose
        /// base arity is 2 reports 3.
        /// </summary>
        public override int Arity()
        {
            return base.Arity() + (IsInitializer ? 0 : 1);
        }

        public override object Call(Interpreter interpreter, IList<object> arguments)
        {
            try
            {
                // The interpreter is not used; the arguments are copied into an array and handed
                // to the delegate.
                var ret = _func.Invoke(arguments.ToArray());
                // A Return, whether returned or thrown by the delegate, is unwrapped to its Value,
                // so callers get a plain result.
                return ret is Return r ? r.Value : ret;
            }
            catch (Return r)
            {
                return r.Value;
            }
        }

        public override string ToString()
        {
            return "<native_function " + _declaration.Name.Lexeme + ">";
        }
    }
}
