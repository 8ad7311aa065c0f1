using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Renlerio.MPC.Common.RuntimeExtensibility.Plugin
{
    /// <summary>
    /// The arguments of a plug-in method: their type names (e.g. System.Int32) and values, which
    /// are converted to those types in the plug-in's AppDomain.
    /// </summary>
    [Serializable]
    public sealed class InvokerMethodParams
    {
        public InvokerMethodParams(string[] typeNames, object[] values)
        {
            TypeNames = typeNames ?? new string[0];
            Values = values ?? new object[0];
            if (TypeNames.Length != Values.Length)
                throw new ArgumentException("Each parameter value needs a type name.", nameof(values));
        }

        public string[] TypeNames { get; }
        public object[] Values { get; }

        internal Type[] GetTypes(Assembly pluginAssembly) =>
            TypeNames.Select(n => Type.GetType(n, false, true) ?? pluginAssembly.GetType(n, false, true)
                                  ?? throw new TypeLoadException($"Unknown parameter type '{n}'.")).ToArray();

        internal object[] GetValues(Type[] types) =>
            Values.Select((v, i) => v == null || types[i].IsInstanceOfType(v) ? v : Convert.ChangeType(v, types[i], CultureInfo.InvariantCulture)).ToArray();
    }

    /// <summary> What to call in the plug-in assembly and which outputs to read from its result. </summary>
    [Serializable]
    public sealed class InvokerParams
    {
        /// <summary> The output name that stands for the returned value itself. </summary>
        public const string WholeResultOutput = "(result)";

        public InvokerParams(string assemblyFullName, string typeName, string methodName, InvokerMethodParams methodParams, string[] outputs)
        {
            AssemblyFullName = assemblyFullName;
            TypeName = typeName;
            MethodName = methodName;
            MethodParams = methodParams ?? new InvokerMethodParams(null, null);
            Outputs = outputs == null || outputs.Length == 0 ? new[] { WholeResultOutput } : outputs;
        }

        public string AssemblyFullName { get; }
        public string TypeName { get; }
        public string MethodName { get; }
        public InvokerMethodParams MethodParams { get; }
        public string[] Outputs { get; }

        /// <summary> When set, the returned value is one result row even if it is a collection. </summary>
        public bool SingleResult { get; set; }
    }

    /// <summary>
    /// The result of a plug-in method call, created in the plug-in's AppDomain and read from the
    /// caller's: success or the error message, and a table of rows by output.
    /// </summary>
    public sealed class MethodResult : MarshalByRefObject
    {
        private object[][] _rows = new object[0][];

        public bool Success { get; private set; }
        public string ErrorMessage { get; private set; }
        public int ResultCount => _rows.Length;

        /// <summary> The value of output <paramref name="column"/> in result row <paramref name="row"/>. </summary>
        public object this[int row, int column] => _rows[row][column];

        internal void SetRows(IEnumerable<object[]> rows)
        {
            _rows = rows.ToArray();
            Success = true;
            ErrorMessage = null;
        }

        internal void SetError(string message)
        {
            _rows = new object[0][];
            Success = false;
            ErrorMessage = message;
        }

        /// <summary> Lives as long as its AppDomain (no remoting lease). </summary>
        public override object InitializeLifetimeService() => null;
    }

    /// <summary>
    /// Runs in the plug-in's AppDomain (through <see cref="CreateTypeAndInvoke"/>): creates the type
    /// (unless the method is static), calls the method and fills the <see cref="MethodResult"/>.
    /// A returned collection (an IEnumerable, a DataTable's rows) gives a row per item, anything else
    /// one row; each output is read from the item as a column, a dictionary key, or a property or
    /// field, or is the item itself for "(result)". Values that cannot cross AppDomains become text.
    /// </summary>
    [Serializable]
    public sealed class DotNetAssemblyAppDomainInvoker
    {
        private readonly InvokerParams _params;
        private readonly MethodResult _result;

        public DotNetAssemblyAppDomainInvoker(InvokerParams invokerParams, MethodResult result)
        {
            _params = invokerParams ?? throw new ArgumentNullException(nameof(invokerParams));
            _result = result ?? throw new ArgumentNullException(nameof(result));
        }

        public void CreateTypeAndInvoke()
        {
            try
            {
                var assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.FullName == _params.AssemblyFullName)
                               ?? throw new InvalidOperationException($"The assembly '{_params.AssemblyFullName}' is not loaded.");
                var type = assembly.GetType(_params.TypeName, true, true);
                var paramTypes = _params.MethodParams.GetTypes(assembly);
                var method = type.GetMethod(_params.MethodName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.IgnoreCase, null, paramTypes, null)
                             ?? throw new MissingMethodException(_params.TypeName, _params.MethodName);
                var target = method.IsStatic ? null : Activator.CreateInstance(type);
                var value = method.Invoke(target, _params.MethodParams.GetValues(paramTypes));
                _result.SetRows(items(value).Select(item => _params.Outputs.Select(output => portable(read(item, output))).ToArray()).ToList());
            }
            catch (Exception ex)
            {
                var inner = ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
                _result.SetError(inner.Message);
            }
        }

        private IEnumerable<object> items(object value)
        {
            if (value == null)
                return Enumerable.Empty<object>();
            if (_params.SingleResult || value is string)
                return new[] { value };
            if (value is DataTable table)
                return table.Rows.Cast<object>();
            return value is IEnumerable enumerable ? enumerable.Cast<object>() : new[] { value };
        }

        private static object read(object item, string output)
        {
            if (output == InvokerParams.WholeResultOutput || item == null)
                return item;
            switch (item)
            {
                case DataRow row:
                    return row.Table.Columns.Contains(output) ? row[output] : null;
                case IDataRecord record:
                    return record[output];
                case IDictionary dictionary:
                    return dictionary.Contains(output) ? dictionary[output] : null;
            }
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase;
            var property = item.GetType().GetProperty(output, flags);
            if (property != null)
                return property.GetValue(item, null);
            var field = item.GetType().GetField(output, flags);
            if (field != null)
                return field.GetValue(item);
            throw new MissingMemberException(item.GetType().FullName, output);
        }

        private static object portable(object value) =>
            value == null || value is DBNull ? null : value.GetType().IsSerializable ? value : Convert.ToString(value, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// A worker that a host creates in a plug-in's AppDomain (by type, see
    /// DotNetAssemblyAppDomain.LoadAssembly) to do its work there; it is handed the loaded plug-in
    /// assembly.
    /// </summary>
    public abstract class DotNetAssemblyAppDomainWorkerBase : MarshalByRefObject
    {
        /// <summary> The plug-in assembly loaded in this worker's AppDomain. </summary>
        public Assembly PluginAssembly { get; private set; }

        internal void Attach(Assembly pluginAssembly) => PluginAssembly = pluginAssembly;

        public override object InitializeLifetimeService() => null;
    }

    /// <summary>
    /// Created in a plug-in's AppDomain: loads the plug-in assembly from its bytes there and holds
    /// the worker, if any.
    /// </summary>
    public sealed class RuntimeAssemblyWrapper : MarshalByRefObject
    {
        public RuntimeAssemblyWrapper(byte[] bytes, DotNetAssemblyAppDomainWorkerBase worker)
        {
            Assembly = Assembly.Load(bytes ?? throw new ArgumentNullException(nameof(bytes)));
            Worker = worker;
            worker?.Attach(Assembly);
        }

        public Assembly Assembly { get; }
        public DotNetAssemblyAppDomainWorkerBase Worker { get; }

        /// <summary> The full names of the assemblies loaded in the AppDomain. </summary>
        public string[] GetLoadedAssemblies() => AppDomain.CurrentDomain.GetAssemblies().Select(a => a.FullName).OrderBy(n => n).ToArray();

        public override object InitializeLifetimeService() => null;
    }
}
