using System.Collections.Generic;

namespace Renlerio.MPC.Common.FormulaParsing.TypeChecking
{
    /// <summary>
    /// Provides capabilities to allow resolution of functions by name only.
    /// </summary>
    internal interface IFunctionTypeResolver
    {
        /// <summary>
        /// Resolves a function by name alone; overloads are picked by TrySignatureMatch.
        /// </summary>
        bool FunctionExists(string functionName);

        /// <summary>
        /// Picks the overload that matches the observed argument types, and reports a mismatch if
        /// none does.
        /// </summary>
        SignatureMatchResult TrySignatureMatch(string functionName, IEnumerable<ObservedTypeInfo> actualArgTypes);
    }
}
