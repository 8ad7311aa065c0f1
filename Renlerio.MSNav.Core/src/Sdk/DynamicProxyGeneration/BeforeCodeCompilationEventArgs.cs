using System;
using System.CodeDom;

namespace Renlerio.MSNav.Core.Sdk.DynamicProxyGeneration
{
    /// <summary>
    /// Carries the generated compile unit to handlers so they can add members before compilation.
    /// </summary>
    public class BeforeCodeCompilationEventArgs : EventArgs
    {
        public BeforeCodeCompilationEventArgs(CodeCompileUnit codeCompileUnit)
        {
            CodeCompileUnit = codeCompileUnit;
        }

        /// <summary>
        /// Handlers change the unit in place; the generator compiles the object it passed in, not
        /// whatever this property is set to afterwards.
        /// </summary>
        public CodeCompileUnit CodeCompileUnit { get; set; }
    }
}
