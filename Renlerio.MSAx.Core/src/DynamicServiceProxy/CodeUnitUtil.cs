using System;
using System.CodeDom;
using System.Linq;

namespace Renlerio.MPC.Utilities.DynamicServiceProxy
{
    /// <summary>
    /// Changes to a generated compile unit before it is compiled.
    /// </summary>
    public static class CodeUnitUtil
    {
        /// <summary>
        /// Adds the method to the generated class of that name; throws when the unit has no such
        /// class, since the proxy would then lack an operation its callers rely on.
        /// </summary>
        public static void AddMethod(this CodeCompileUnit codeCompileUnit, CodeMemberMethod method, string className)
        {
            var type = FindType(codeCompileUnit, className)
                ?? throw new ArgumentException($"The generated code has no class {className}.", nameof(className));
            type.Members.Add(method);
        }

        /// <summary>
        /// Imports the namespace into every namespace of the unit that does not import it yet.
        /// </summary>
        public static void AddCodeNamespace(this CodeCompileUnit codeCompileUnit, string namespaceName)
        {
            foreach (CodeNamespace ns in codeCompileUnit.Namespaces)
            {
                if (!ns.Imports.Cast<CodeNamespaceImport>().Any(i => i.Namespace == namespaceName))
                    ns.Imports.Add(new CodeNamespaceImport(namespaceName));
            }
        }

        /// <summary>
        /// The class, struct or interface of that simple or namespace-qualified name; null if none.
        /// </summary>
        public static CodeTypeDeclaration FindType(CodeCompileUnit codeCompileUnit, string typeName)
        {
            foreach (CodeNamespace ns in codeCompileUnit.Namespaces)
            {
                foreach (CodeTypeDeclaration type in ns.Types)
                {
                    if (type.Name == typeName || (ns.Name + "." + type.Name) == typeName)
                        return type;
                }
            }
            return null;
        }
    }
}
