/*
 * Default function resolver used by FormulaSyntaxTree's type check: both members pass their
 * arguments unchanged to the static FunctionTypeRegistry, so the known function names and their
 * signatures are defined there, not here.
 */
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.FormulaParsing.Checking;
using Renlerio.MPC.Common.FormulaParsing.TypeChecking;
using Renlerio.MPC.Common.FormulaParsing.Visitors;
using System.Collections.Generic;

namespace Renlerio.MPC.Common.FormulaParsing.AbstractSyntaxTree {
    /// <summary>
    /// Concrete implementation of IFunctionTypeResolver being applied by default in the FormulaSyntaxTree.
    /// </summary>
    internal sealed class BuiltInFunctionTypeResolver : IFunctionTypeResolver {
        public bool FunctionExists(string functionName) {
            return FunctionTypeRegistry.FunctionExists(functionName);
        }

        /// <summary>
        /// The match result for the observed argument types comes straight from the registry.
        /// </summary>
        public SignatureMatchResult TrySignatureMatch(string functionName, IEnumerable<ObservedTypeInfo> actualArgTypes) {
            return FunctionTypeRegistry.TrySignatureMatch(functionName, actualArgTypes);
        }
    }
}
