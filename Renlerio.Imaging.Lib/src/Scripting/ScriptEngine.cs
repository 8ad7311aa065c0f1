/*
 * Bridges .NET imaging objects into the script interpreter. Reset registers every scriptable type
 * of this assembly as a constructible script class and one instance of each Script.Class type,
 * then restores user variables. GenerateClassInstance wraps a live object in a per-object script
 * class whose methods forward, through globally defined native_ functions, to the object's
 * ScriptableAttribute methods by reflection. Scripts added with AddScript are resolved and
 * executed together by Evaluate, while inline code runs without a resolver pass. The static
 * constructor routes log output from the script runtime to the common log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Renlerio.Imaging.Lib.Core;
using Renlerio.Imaging.Lib.Core.Device;
using Renlerio.Imaging.Lib.Model;
using Renlerio.Imaging.Script.Parsing;
using Renlerio.Imaging.Script.Interpretation;
using static Renlerio.Common.Utility.Log;
using Resolver = Renlerio.Imaging.Script.Interpretation.Resolver;

namespace Renlerio.Imaging.Lib.Scripting
{
    internal sealed class ScriptEngine : ImagingObject
    {
        #region Private fields

        private readonly Interpreter _interpreter;

        private readonly Resolver _resolver;

        /// <summary>
        /// Kept in the order added; Evaluate concatenates their code in this order.
        /// </summary>
        private readonly IList<Script> _scripts=new List<Script>();

        /// <summary>
        /// Unlike globals set with DefineVariable, these survive Reset, because Reset defines them
        /// again after clearing the interpreter.
        /// </summary>
        private readonly Dictionary<string, object> _userDefinedVariables = new Dictionary<string, object>();

        /// <summary>
        /// Stack of objects whose wrappers GenerateClassInstance is still building, used to reuse a
        /// wrapper when a property points back to one of them.
        /// </summary>
        private readonly List<(object Target, ImagingClassInstance Instance)> _instancesInProgress = new List<(object Target, ImagingClassInstance Instance)>();

        private static readonly string _imagingAssemblyName;

        #endregion

        #region Contructors

        /// <summary>
        /// Runs once for the type, so the log handler is attached a single time no matter how many
        /// engines are created.
        /// </summary>
        static ScriptEngine()
        {
            Renlerio.Imaging.Script.Logger.LogHandler += Logger_LogHandler;
            _imagingAssemblyName = Assembly.GetExecutingAssembly().GetName().Name;
        }

        /// <summary>
        /// Reset runs here before SetOwner can be called, so Script.Class instances registered now
        /// get a null Composition; calling Reset after SetOwner registers fresh instances that see
        /// the owner.
        /// </summary>
        public ScriptEngine()
        {
            _interpreter = new Interpreter();
            _resolver = new Resolver(_interpreter);
            Reset();
        }

        #endregion

        #region Private methods

        private object _owner;

        internal void SetOwner(object owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// Severities other than these three are dropped.
        /// </summary>
        private static void Logger_LogHandler(Renlerio.Imaging.Script.Log log)
        {
            switch (log.Severity)
            {
                case Renlerio.Imaging.Script.Logger.LogSeverity.Error:
                    WriteError(log.ToString());
                    break;
                case Renlerio.Imaging.Script.Logger.LogSeverity.Warning:
                    WriteWarning(log.ToString());
                    break;
                case Renlerio.Imaging.Script.Logger.LogSeverity.Information:
                    Write(log.ToString());
                    break;
            }
        }

        /// <summary>
        /// Keeps the public, concrete ImagingObject types that scripts can construct: value types,
        /// or types with a public parameterless constructor, since GetConstructors returns only
        /// public ones.
        /// </summary>
        private static IList<Type> getScriptableTypes(Type[] types)
        {
            return types
                .Where(x => x.IsPublic)
                .Where(x => !x.IsAbstract)
                .Where(x => x.IsValueType || x.GetConstructors().Any(y => y.GetParameters().Length == 0))
                .Where(typeof(ImagingObject).IsAssignableFrom)
                .ToList();
        }

        /// <summary>
        /// Only the first loaded assembly whose name matches, ignoring case, is used; the loop
        /// breaks after it, and if none is loaded nothing is registered.
        /// </summary>
        internal void RegisterScriptLibrary(string libraryName)
        {
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            foreach (Assembly assembly in assemblies)
            {
                var assemblyName = assembly.GetName().Name;
                if (string.Equals(assemblyName, libraryName, StringComparison.InvariantCultureIgnoreCase))
                {
                    var scriptableTypes = getScriptableTypes(assembly.GetLoadableTypes());
                    // Each scriptable type becomes a global class under its short type name;
                    // calling it constructs a new wrapped instance.
                    foreach (var classDefinition in GenerateClasses(scriptableTypes))
                    {
                        _interpreter.Globals.Define(classDefinition.Name, classDefinition);
                    }

                    // Script.Class subclasses with a public parameterless constructor are
                    // instantiated once and exposed as a global object named after the type, not
                    // as a constructible class.
                    var classes = assembly.GetLoadableTypes().Where(x => typeof(Script.Class).IsAssignableFrom(x)).ToList();
                    foreach (var c in classes)
                    {
                        if (c.GetConstructors(BindingFlags.Public | BindingFlags.Instance)
                            .Any(x => x.GetParameters().Length == 0))
                        {
                            var o = (Script.Class) Activator.CreateInstance(c);
                            var classInstance = GenerateClassInstance(o);
                            _interpreter.Globals.Define(c.Name, classInstance);
                            // Composition is whatever owner is set at this moment, so it is null
                            // unless SetOwner ran before this registration.
                            o.Composition = _owner as Composition;
                            o.ScriptEngine = this;
                        }
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// The library is registered only after the interpreter and resolver are cleared, and user
        /// variables are defined last, after the library globals.
        /// </summary>
        public void Reset()
        {
            _scripts.Clear();
            _interpreter.Reset();
            _resolver.Reset();
            RegisterScriptLibrary(_imagingAssemblyName);

            foreach (var userDefinedVariable in _userDefinedVariables)
            {
                _interpreter.Globals.Define(userDefinedVariable.Key, userDefinedVariable.Value);
            }
        }

        public bool IsVariableDefined(string variableName)
        {
            return _interpreter.Globals.IsDefined(variableName);
        }

        /// <summary>
        /// ImagingObjects are wrapped as script instances, Script and ScriptLibrary values define
        /// nothing, and other values are stored as they are. The global lasts only until the next
        /// Reset.
        /// </summary>
        public void DefineVariable(string variableName, object value)
        {
            if (value is ImagingObject io)
            {
                if(!(io is Script || io is ScriptLibrary))
                    _interpreter.Globals.Define(variableName, GenerateClassInstance(io));   
            }else
                _interpreter.Globals.Define(variableName, value);
        }

        /// <summary>
        /// Only records the value; it reaches the interpreter at the next Reset, not immediately. A
        /// repeated name replaces the earlier value.
        /// </summary>
        public void DefineUserVariable(string variableName, object value)
        {
            if (value is ImagingObject io)
            {
                if (!(io is Script || io is ScriptLibrary))
                    _userDefinedVariables[variableName] = GenerateClassInstance(io);
            }
            else
                _userDefinedVariables[variableName] = value;
        }

        public object GetVariable(string variableName)
        {
            return _interpreter.Globals.Get(new Token(TokenType.Identifier, variableName));
        }

        internal Interpreter Interpreter => _interpreter;

        #endregion

        #region Public methods

        public bool HasScripts => _scripts.Count > 0;

        public void AddScript(Script script)
        {
            _scripts.Add(script);
        }

        public void RemoveScript(Script script)
        {
            _scripts.Remove(script);
        }

        /// <summary>
        /// Code from all scripts is resolved and executed as one program in the order added;
        /// scripts whose GetCode returns null are skipped. Errors are logged and rethrown
        /// unchanged.
        /// </summary>
        public object Evaluate()
        {
            List<Statement> statements = new List<Statement>();
            foreach (var s in _scripts)
            {
                var code = s.GetCode();
                if(code!=null)
                    statements.AddRange(code);
            }

            try
            {
                _resolver.Resolve(statements);
                return _interpreter.Execute(statements);
            }
            catch(Exception ex)
            {
                WriteException(ex, "Error evaluating script.");
                throw;
            }
        }

        /// <summary>
        /// Runs the inline code directly against the current globals without a resolver pass,
        /// unlike the parameterless overload.
        /// </summary>
        public object Evaluate(InlineScript script)
        {
            try
            {
                return _interpreter.Execute(script.GetCode());
            }
            catch (Exception ex)
            {
                WriteException(ex, "Error evaluating script.");
                throw;
            }
        }
        /// <summary>
        /// Wraps the text in an InlineScript and runs it the same way as the overload above.
        /// </summary>
        public object Evaluate(string script)
        {
            InlineScript s=new InlineScript(script);

            try
            {
                return _interpreter.Execute(s.GetCode());
            }
            catch (Exception ex)
            {
                WriteException(ex, "Error evaluating script.");
                throw;
            }
        }

        #endregion


        #region Class generation

        /// <summary>
        /// Builds a script method whose body is return native_…(this, p1, …, pn), and defines that
        /// native function globally the first time its name is seen. For a GetSourceWidth method on
        /// ImageSource the native name is native_ImageSource_GetSourceWidth.
        /// </summary>
        private (Statement.Function, Renlerio.Imaging.Script.Interpretation.Function) generateMethod(Renlerio.Imaging.Script.Interpretation.Class c, object owner,MethodInfo methodInfo)
        {
            System.Reflection.ParameterInfo[] parameters = methodInfo.GetParameters();

            List<Token> parameterTokens = new List<Token>();
            foreach (var p in parameters)
            {
                parameterTokens.Add(new Token(TokenType.Identifier,p.Name));
            }

            var argumentExpressions = new List<Expression>();
            argumentExpressions.Add(new Expression.This(new Token(TokenType.This, "this")));
            foreach (var p in parameters)
            {
                argumentExpressions.Add(new Expression.Variable(new Token(TokenType.Identifier, p.Name)));
            }

            Type ownerType = owner.GetType();
            string suffix = null;
            // For a generic owner the names of its type arguments are appended after the class
            // name, so each closed generic type gets its own native functions.
            if (ownerType.IsGenericType)
            {
                suffix = string.Concat(ownerType.GenericTypeArguments.Select(x => x.Name));
            }

            var nativeFunctionToken = new Token(TokenType.Identifier, "native_" + c.Name + suffix + "_" + methodInfo.Name);

            // The native function is shared by every wrapper of the same type, so its captured
            // owner is only a fallback; the real target comes from the this argument.
            if (!_interpreter.Globals.IsDefined(nativeFunctionToken.Lexeme))
            {
                var nativeFunction = new NativeFunction(
                    new Statement.Function(
                        nativeFunctionToken,
                        parameterTokens, null),
                    _interpreter.Globals, false, args =>
                    {
                        List<object> arguments = new List<object>();

                        var target = owner;
                        // args[0] is the script this; when it is a wrapper, the call goes to the
                        // object it wraps.
                        if (args[0] is ImagingClassInstance classInstance)
                            target = classInstance.ReferenceObject;

                        // The remaining arguments are unwrapped back to .NET objects so that
                        // reflection receives the real parameter values.
                        for (int i = 1; i < args.Length; i++)
                        {
                            var arg = args[i];
                            if (arg is ImagingClassInstance cic)
                                arguments.Add(cic.ReferenceObject);
                            else
                                arguments.Add(arg);
                        }

                        var result = methodInfo.Invoke(target, arguments.ToArray());
                        // ImagingObject results are wrapped again, so scripts get a script
                        // instance rather than a raw object.
                        if (result is ImagingObject io)
                            result = GenerateClassInstance(io);
                        return result;
                    });
                _interpreter.Globals.Define(nativeFunctionToken.Lexeme, nativeFunction);
            }

            var methodBody = new List<Statement>();
            // The body list is filled after the Function is created; the declaration holds the
            // same list, so the return statement added below becomes its body.
            var methodDeclaration = new Statement.Function(new Token(TokenType.Identifier, methodInfo.Name), parameterTokens, methodBody);
            var methodFunction = new Renlerio.Imaging.Script.Interpretation.Function(
                methodDeclaration, 
                _interpreter.Globals, false);
            methodBody.Add(new Statement.Return(
                    new Token(TokenType.Return, "return"),
                    new Expression.Call(
                        new Expression.Variable(nativeFunctionToken),
                        new Token(TokenType.LeftParen, "("),
                        argumentExpressions)));

            return (methodDeclaration, methodFunction);
        }

        /// <summary>
        /// Creates the script-side constructor for a type: a zero-parameter function named after
        /// the class that calls native_ plus the class name, which builds a new instance with
        /// Activator and wraps it when it is an ImagingObject.
        /// </summary>
        private (Statement.Function, Renlerio.Imaging.Script.Interpretation.Function) generateClassInitializer(Renlerio.Imaging.Script.Interpretation.Class c, Type type)
        {
            var nativeFunctionToken = new Token(TokenType.Identifier, "native_" + c.Name);

            if (!_interpreter.Globals.IsDefined(nativeFunctionToken.Lexeme))
            {
                var nativeFunction = new NativeFunction(
                    new Statement.Function(
                        nativeFunctionToken,
                        new List<Token>(), null),
                    _interpreter.Globals, true, args=>
                    {
                        if (typeof(ImagingObject).IsAssignableFrom(type))
                        {
                            return GenerateClassInstance((ImagingObject)Activator.CreateInstance(type));
                        }
                        else
                            return Activator.CreateInstance(type);
                    });
                _interpreter.Globals.Define(nativeFunctionToken.Lexeme, nativeFunction);
            }

            
            var methodBody = new List<Statement>();
            var methodDeclaration = new Statement.Function(new Token(TokenType.Identifier, c.Name), new List<Token>(), methodBody);
            var methodFunction = new Renlerio.Imaging.Script.Interpretation.Function(
                methodDeclaration,
                _interpreter.Globals, false);
            methodBody.Add(new Statement.Return(
                new Token(TokenType.Return, "return"),
                new Expression.Call(
                    new Expression.Variable(nativeFunctionToken),
                    new Token(TokenType.LeftParen, "("),
                    new List<Expression>())));

            return (methodDeclaration, methodFunction);
        }

        public IList<Renlerio.Imaging.Script.Interpretation.Class> GenerateClasses(IList<Type> types)
        {
            List<Renlerio.Imaging.Script.Interpretation.Class> classes = new List<Renlerio.Imaging.Script.Interpretation.Class>();
            foreach (var t in types)
            {
                // Types without any instance constructor, public or not, are skipped. Each class
                // carries only its initializer; methods are attached per object later by
                // GenerateClassInstance.
                if (t.GetConstructors(BindingFlags.Instance | BindingFlags.Public| BindingFlags.NonPublic).Any())
                {
                    List<Statement.Function> methods = new List<Statement.Function>();
                    var functions = new Dictionary<string, Renlerio.Imaging.Script.Interpretation.Function>();

                    var c = new ImagingClass(t.Name, functions, new List<Field>());

                    var initializer = generateClassInitializer(c, t);
                    functions.Add(t.Name, initializer.Item2);

                    var classDeclaration = new Statement.Class(
                        new Token(TokenType.Identifier, t.Name),
                        methods,
                        new List<Statement.Var>());
                    _resolver.Resolve(new List<Statement>() {classDeclaration});

                    classes.Add(c);
                }
            }

            return classes;
        }

        /// <summary>
        /// Builds a fresh class on each call, so every wrapped object has its own method table
        /// bound to that object.
        /// </summary>
        public Renlerio.Imaging.Script.Interpretation.ClassInstance GenerateClassInstance(object targetObject)
        {
            List<Statement.Function> methods = new List<Statement.Function>();
            var functions = new Dictionary<string, Renlerio.Imaging.Script.Interpretation.Function>();
            var targetType = targetObject.GetType();

            var c = new ImagingClass(
                targetType.Name,
                functions,
                new List<Field>());

            var ci = new ImagingClassInstance(c, targetObject, this);

            var methodInfos = targetType.GetRuntimeMethods();
            foreach (var methodInfo in methodInfos)
            {
                // GetRuntimeMethods includes inherited and non-public methods; only the first
                // scriptable method seen with a given name is exposed, so later overloads are not
                // reachable from scripts.
                if (!functions.ContainsKey(methodInfo.Name))
                {
                    if (methodInfo
                        .GetCustomAttributes()
                        .Any(x => x is ScriptableAttribute))
                    {
                        var method = generateMethod(c, targetObject, methodInfo);
                        methods.Add(method.Item1);
                        functions.Add(methodInfo.Name, method.Item2);
                    }
                }
            }

            Statement.Class classDeclaration = new Statement.Class(
                new Token(TokenType.Identifier, targetType.Name),
                methods,
                new List<Statement.Var>());
            _resolver.Resolve(new List<Statement>() {classDeclaration});

            if (targetObject is ImagingObject imagingObject)
            {
                // Define the 'object properties'
                var properties=ImagingObject.GetProperties(imagingObject);
                // Only properties whose value is an ImagingObject are set on the wrapper, each
                // wrapped recursively; other values are left off. Objects that refer back to each
                // other reuse the wrapper that is already being built for them.
                _instancesInProgress.Add((targetObject, ci));
                try
                {
                    foreach(var p in properties)
                    {
                        var v=imagingObject.GetValueExpression(p);
                        if(v is ImagingObject o)
                        {
                            // With no match, FirstOrDefault yields a default tuple and existing is
                            // null. If A holds B and B holds A, wrapping A pushes A, and wrapping
                            // B finds A here and reuses its wrapper.
                            var existing = _instancesInProgress.FirstOrDefault(x => ReferenceEquals(x.Target, o)).Instance;
                            ci.Set(new Token(TokenType.Identifier, p.Name), existing ?? GenerateClassInstance(o));
                        }
                    }
                }
                finally
                {
                    // Removes the last entry, which is the one pushed above, because every nested
                    // call has already removed its own.
                    _instancesInProgress.RemoveAt(_instancesInProgress.Count - 1);
                }
            }

            return ci;
        }

        #endregion
    }
}
