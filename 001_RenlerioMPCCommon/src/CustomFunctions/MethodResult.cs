using System;
using System.Collections.Generic;
using System.Linq;

namespace Renlerio.MPC.Common.RuntimeExtensibility.Plugin
{
    /// <summary>
    /// The parameters of a plug-in method call (QueryLib, CreateListLib): the type name and value of
    /// each argument, in order. Copied into the plug-in's AppDomain.
    /// </summary>
    [Serializable]
    public sealed class InvokerMethodParams
    {
        public InvokerMethodParams(string[] typeNames, object[] values)
        {
            if ((typeNames?.Length ?? 0) != (values?.Length ?? 0))
                throw new ArgumentException("Each method parameter needs a type name and a value.");
            TypeNames = typeNames ?? new string[0];
            Values = values ?? new object[0];
        }

        public string[] TypeNames { get; }
        public object[] Values { get; }
        public int Count => Values.Length;
    }

    /// <summary>
    /// What a plug-in method returned: rows of output values (one column per requested output) or
    /// the error it failed with. Made inside the plug-in's AppDomain and read from the caller's.
    /// </summary>
    public sealed class MethodResult : MarshalByRefObject
    {
        private object[][] _rows = new object[0][];

        public string ErrorMessage { get; set; }

        public bool Success => ErrorMessage == null;

        public int ResultCount => _rows.Length;

        /// <summary>A missing column of a row reads as null.</summary>
        public object this[int row, int column] => column < _rows[row].Length ? _rows[row][column] : null;

        public void SetRows(IEnumerable<object[]> rows)
        {
            _rows = rows.ToArray();
        }
    }
}
