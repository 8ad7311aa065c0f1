/*
 * Holds a function's name, declared return type and formal argument list, all set once by the
 * constructor, stored without null checks and exposed through get-only properties.
 */
using System.Collections.Generic;

namespace Renlerio.MPC.Common.FormulaParsing.TypeChecking
{
    public sealed class FunctionInfo
    {
        public string Name { get; }
        public DeclaredTypeInfo ReturnType { get; }
        public List<FormalInfo> Arguments { get; }

        public FunctionInfo(string name, DeclaredTypeInfo returnType, List<FormalInfo> arguments)
        {
            Name = name;
            ReturnType = returnType;
            Arguments = arguments;
        }
    }
}
