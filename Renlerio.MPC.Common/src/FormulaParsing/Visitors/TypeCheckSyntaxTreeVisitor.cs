using System;
using System.Linq;
using Renlerio.MPC.Common.Compiler;
using Renlerio.MPC.Common.FormulaParsing.AbstractSyntaxTree;
using Renlerio.MPC.Common.FormulaParsing.Checking;
using Renlerio.MPC.Common.FormulaParsing.TypeChecking;
using static Renlerio.MPC.Common.FormulaParsing.Checking.FormulaChecker;
using static Renlerio.MPC.Common.FormulaParsing.AbstractSyntaxTree.FormulaParsingExtensions;

namespace Renlerio.MPC.Common.FormulaParsing.Visitors
{
    /// <summary>
    /// Performs a Top-Down Type Check algorithm over each AST.
    /// </summary>
    /// <remarks>
    /// Not concerned with identifier scoping.  Though symbols *could* be added in the future, and track scoping via a child symbol table context
    /// for each recursion call into a new scope.
    /// </remarks>
    internal sealed class TypeCheckSyntaxTreeVisitor : IFormulaSyntaxTreeVisitor
    {
        #region Fields

        private readonly DeclaredTypeInfo _expectedFormulaType;
        private readonly FormulaCheckerMessageDelegate _errorMessageEmitterAction;
        private readonly IFunctionTypeResolver _functionTypeResolver;
        private readonly IReferenceResolver _referenceResolver;

        #endregion



        #region Properties

        /// <summary>
        /// Gets whether every check performed so far has succeeded.
        /// </summary>
        public bool OverallSuccess { get; private set; }

        #endregion



        #region Construction

        public TypeCheckSyntaxTreeVisitor(DeclaredTypeInfo expectedFormulaType, IFunctionTypeResolver functionTypeResolver,
            IReferenceResolver referenceResolver, FormulaCheckerMessageDelegate errorMessageEmitterAction)
        {
            if (expectedFormulaType == null)
                throw new ArgumentNullException("expectedFormulaType");
            if (functionTypeResolver == null)
                throw new ArgumentNullException("functionTypeResolver");
            if (referenceResolver == null)
                throw new ArgumentNullException("referenceResolver");
            if (errorMessageEmitterAction == null)
                throw new ArgumentNullException("errorMessageEmitterAction");

            _expectedFormulaType = expectedFormulaType;
            _errorMessageEmitterAction = errorMessageEmitterAction;
            _functionTypeResolver = functionTypeResolver;
            _referenceResolver = referenceResolver;
            // By default, assume everything is successful until we encounter something that is not.  Hence, the "overall success" becomes the aggregation of each successful check as we traverse the tree.
            OverallSuccess = true;
        }

        #endregion


        #region Public Members

        /// <summary>
        /// Forces checking of entire AST root.
        /// </summary>
        public VisitorResultBase Visit(FormulaSyntaxTree tree)
        {
            // The root is assumed to yield a VisitorResult of ObservedTypeInfo; any other result
            // type makes this cast throw InvalidCastException rather than report a message.
            var rootType = ((VisitorResult<ObservedTypeInfo>)tree.Root.Accept(this)).Value;

            // The root of the AST should always be a conditional statment, represented by the root.Root node's result type info.
            // Check this type against the type that we were told to expect to result from the ENTIRE formula.
            expectType(_expectedFormulaType, rootType, "overall formula type");

            // The observed root type is returned even when it failed the expected-type check, so
            // callers must consult OverallSuccess to learn whether the formula passed.
            return new VisitorResult<ObservedTypeInfo>(rootType);
        }

        /// <summary>
        /// Performs type checking of relational expression nodes.
        /// </summary>
        public VisitorResultBase Visit(RelationalExpression node)
        {
            // Both operands are visited before any check, so messages from inside either operand
            // are always emitted ahead of messages about this comparison.
            ObservedTypeInfo leftOperandType = ((VisitorResult<ObservedTypeInfo>)node.Left.Accept(this)).Value;
            ObservedTypeInfo rightOperandType = ((VisitorResult<ObservedTypeInfo>)node.Right.Accept(this)).Value;

            // NOTE:  Propogate expected type from left-side operand.

            if (leftOperandType.Type == DesignCenterType.Text)
            {
                // A Text left operand sets the expectation for the right side only; the left is
                // already known to be Text, so it needs no check.
                expectType(DeclaredTypeInfo.MakeType(DesignCenterType.Text), rightOperandType,
                    string.Format("right operand of '{0}' operation", node.RelOp));
            }
            else if (leftOperandType.Type == DesignCenterType.Boolean)
            {
                // This check on the left operand always passes, since the branch is only taken
                // when its type is Boolean; only the right-hand check can report.
                expectType(DeclaredTypeInfo.MakeType(DesignCenterType.Boolean), leftOperandType,
                    string.Format("left operand of '{0}' operation", node.RelOp));
                expectType(DeclaredTypeInfo.MakeType(DesignCenterType.Boolean), rightOperandType,
                    string.Format("right operand of '{0}' operation", node.RelOp));
            }
            else
            {
                // Any left type other than Text or Boolean, including Unspecific and Void, falls
                // through to a numeric comparison and both sides are expected to be Number.
                expectType(DeclaredTypeInfo.MakeType(DesignCenterType.Number), leftOperandType,
                    string.Format("left operand of '{0}' operation", node.RelOp));
                expectType(DeclaredTypeInfo.MakeType(DesignCenterType.Number), rightOperandType,
                    string.Format("right operand of '{0}' operation", node.RelOp));
            }


            // A comparison always yields Boolean, even when an operand mismatched, so one bad
            // operand does not cascade into mismatches further up the tree.
            return new VisitorResult<ObservedTypeInfo>(ObservedTypeInfo.MakeType(DesignCenterType.Boolean));
        }

        /// <summary>
        /// Enforces concatenanation operations to be Text type.
        /// </summary>
        public VisitorResultBase Visit(ConcatenationExpression node)
        {
            for (int i = 0; i < node.Operands.Length; i++)
            {
                ObservedTypeInfo operandType = ((VisitorResult<ObservedTypeInfo>)node.Operands[i].Accept(this)).Value;
                // Operand positions are reported from 1, so the first operand reads "1st operand"
                // rather than "0th".
                expectType(DeclaredTypeInfo.MakeType(DesignCenterType.Text), operandType, string.Format("{0}{1} operand of '&' operation", i + 1, getOrdinalSuffix(i + 1)));
            }
            return new VisitorResult<ObservedTypeInfo>(ObservedTypeInfo.MakeType(DesignCenterType.Text));
        }

        /// <summary>
        /// Additive type checking.
        /// </summary>
        public VisitorResultBase Visit(AdditiveExpression node)
        {
            for (int i = 0; i < node.Operands.Length; i++)
            {
                ObservedTypeInfo operandType = ((VisitorResult<ObservedTypeInfo>)node.Operands[i].Accept(this)).Value;
                expectType(DeclaredTypeInfo.MakeType(DesignCenterType.Number), operandType, string.Format("{0}{1} operand of '+/-' operation", i + 1, getOrdinalSuffix(i + 1)));
            }
            // The result is Number whatever the operands were, which keeps a single mismatch from
            // producing more messages at enclosing nodes.
            return new VisitorResult<ObservedTypeInfo>(ObservedTypeInfo.MakeType(DesignCenterType.Number));
        }

        /// <summary>
        /// Type checking of multiplicative nodes.
        /// </summary>
        public VisitorResultBase Visit(MultiplicativeExpression node)
        {
            for (int i = 0; i < node.Operands.Length; i++)
            {
                ObservedTypeInfo operandType = ((VisitorResult<ObservedTypeInfo>)node.Operands[i].Accept(this)).Value;
                expectType(DeclaredTypeInfo.MakeType(DesignCenterType.Number), operandType, string.Format("{0}{1} operand of '*/' operation", i + 1, getOrdinalSuffix(i + 1)));
            }
            return new VisitorResult<ObservedTypeInfo>(ObservedTypeInfo.MakeType(DesignCenterType.Number));
        }

        /// <summary>
        /// Type checking of Exponent Expressions (Power).
        /// </summary>
        public VisitorResultBase Visit(ExponentExpression node)
        {
            for (int i = 0; i < node.Operands.Length; i++)
            {
                ObservedTypeInfo operandType = ((VisitorResult<ObservedTypeInfo>)node.Operands[i].Accept(this)).Value;
                expectType(DeclaredTypeInfo.MakeType(DesignCenterType.Number), operandType, string.Format("{0}{1} operand of '^' operation", i + 1, getOrdinalSuffix(i + 1)));
            }
            return new VisitorResult<ObservedTypeInfo>(ObservedTypeInfo.MakeType(DesignCenterType.Number));
        }

        /// <summary>
        /// Type checking of unary expression (Positive, Negative)
        /// </summary>
        public VisitorResultBase Visit(UnaryExpression node)
        {
            ObservedTypeInfo operandType = ((VisitorResult<ObservedTypeInfo>)node.Operand.Accept(this)).Value;
            // The only unary operators are the signs + and -; logical NOT is the NOT() function,
            // which is checked through its signature.
            expectType(DeclaredTypeInfo.MakeType(DesignCenterType.Number), operandType, "operand of '" + node.UnaryOp.ToDisplayString() + "' operation");
            return new VisitorResult<ObservedTypeInfo>(ObservedTypeInfo.MakeType(DesignCenterType.Number));
        }

        /// <summary>
        /// Type checking of function calls.
        /// </summary>
        public VisitorResultBase Visit(FunctionCall node)
        {
            string functionName = node.FunctionName;

            // An unknown function still has its arguments visited, so mismatches nested inside
            // them are reported as well as the unrecognized-name warning.
            if (!_functionTypeResolver.FunctionExists(functionName))
            {
                // Type check the arguments.  Eventually, we need the ability to determine custom user-created function return types
                // based on an expected schema, or signature pattern or something.
                foreach (var arg in node.Args)
                {
                    arg.Accept(this);
                }
                // Even though this is raised as a Warning, it still sets OverallSuccess to false,
                // because every emitted message does.
                emitWarning("Unrecognized function '" + functionName + "' (may be a custom function)", CompilerMessageType.Warning);
                // Unspecific is returned as the call's type so the enclosing expression can keep
                // being checked without knowing a real return type.
                return new VisitorResult<ObservedTypeInfo>(
                    ObservedTypeInfo.MakeType(DesignCenterType.Unspecific));
            }
            else
            {
                // The runtime has serveral implicit cast/conversions builtin, we should be able to look at the formal type of the function signature and widen/narrow 
                //   the types given the rules of the runtime, so we can assume worst-case everything is an ExperNumber, and resolve the argument types against that, and go forward.
                // Eventually we may do better than this though, when we encounter issues of types not being convertable.
                // It would be nice to ensure that the corresponding arguments have the same types (but only applies to a few places, like IIF, CASE, etc).

                ObservedTypeInfo[] argTypes = new ObservedTypeInfo[node.Args.Length];
                for (int i = 0; i < node.Args.Length; i++)
                {
                    // Argument types are gathered in call order, since the signature automaton
                    // consumes them as an ordered sequence.
                    argTypes[i] = ((VisitorResult<ObservedTypeInfo>)node.Args[i].Accept(this)).Value;
                }

                // The resolver picks the matching overload for this name; when none accepts the
                // argument sequence, Success is false.
                SignatureMatchResult matchResult = _functionTypeResolver.TrySignatureMatch(functionName, argTypes);

                if (matchResult.Success)
                {
                    return new VisitorResult<ObservedTypeInfo>(matchResult.ReturnType.ToObserved());
                }
                else
                {
                    // A failed signature match is emitted as an Error, unlike the Warning given
                    // for an unknown function name.
                    emitWarning(string.Format("Unable to identify function {0}({1}).", functionName, string.Join(", ", argTypes.Select(a => a.FriendlyName))), CompilerMessageType.Error);
                    return new VisitorResult<ObservedTypeInfo>(ObservedTypeInfo.MakeType(DesignCenterType.Unspecific));
                }
            }
        }

        /// <summary>
        /// Type checking of empty argument nodes.
        /// </summary>
        public VisitorResultBase Visit(EmptyArgument node)
        {
            // Special case for empty argument node.
            return new VisitorResult<ObservedTypeInfo>(ObservedTypeInfo.MakeType(DesignCenterType.Void));
        }


        public VisitorResultBase Visit(BooleanLiteral node)
        {
            return new VisitorResult<ObservedTypeInfo>(ObservedTypeInfo.MakeType(DesignCenterType.Boolean));
        }

        public VisitorResultBase Visit(IntegerLiteral node)
        {
            return new VisitorResult<ObservedTypeInfo>(ObservedTypeInfo.MakeType(DesignCenterType.Number));
        }

        public VisitorResultBase Visit(FloatingLiteral node)
        {
            return new VisitorResult<ObservedTypeInfo>(ObservedTypeInfo.MakeType(DesignCenterType.Number));
        }

        public VisitorResultBase Visit(StringLiteral node)
        {
            return new VisitorResult<ObservedTypeInfo>(ObservedTypeInfo.MakeType(DesignCenterType.Text));
        }

        /// <summary>
        /// Resolves the type of the referenced property through the reference resolver.
        /// </summary>
        public VisitorResultBase Visit(PropertyReference node)
        {
            var resolvedType = _referenceResolver.GetPropertyType(node.PropId);

            DesignCenterType typeToReport;
            if (resolvedType == null)
            {
                // An unresolved property is reported as an Error, and checking continues with an
                // Unspecific type instead of stopping.
                emitWarning("Failed to resolve type of property \"" + node.PropId + "\".", CompilerMessageType.Error);
                typeToReport = DesignCenterType.Unspecific;
            }
            else
                typeToReport = resolvedType.Value;

            // The second argument of true is set only for property references; literals and
            // operator results are built without it.
            return new VisitorResult<ObservedTypeInfo>(ObservedTypeInfo.MakeType(typeToReport, true));
        }

        #endregion



        #region Helper Methods

        /// <summary>
        /// If the declared type does NOT accept the observed type, a warning is emitted.
        /// </summary>
        private void expectType(DeclaredTypeInfo expectedType, ObservedTypeInfo actualType, string context)
        {
            // Acceptance is decided by DeclaredTypeInfo.Accepts, so widening rules such as array
            // or Unspecific handling live there and not here.
            if (!expectedType.Accepts(actualType))
            {
                emitWarning("Type mismatch:  Encountered " + actualType.FriendlyName + " but expected " + expectedType.FriendlyName + " for " + context + ". Conversion will occur when it's evaluated.", CompilerMessageType.Warning);
            }
        }

        /// <summary>
        /// Sends an error message to the error handler, and updates the OverallSuccess property.
        /// </summary>
        private void emitWarning(string msg, CompilerMessageType msgType)
        {
            // The flag is never set back to true, so one message of any severity marks the whole
            // traversal as unsuccessful.
            OverallSuccess = false;
            _errorMessageEmitterAction(new FormulaCheckerMessage(msg, msgType));
        }

        /// <summary>
        /// Returns the ordinal "th" component of a number, ie; "1st", "2nd", "3rd", "4th", ... etc.
        /// </summary>
        private static string getOrdinalSuffix(int i)
        {
            // The 11 to 13 range is tested first so that 11, 12, 13, 111 and similar give "th";
            // otherwise 12 would give "nd".
            int lastTwoDigits = i % 100;
            if (lastTwoDigits >= 11 && lastTwoDigits <= 13)
                return "th";
            // For 22, 22 % 100 is 22, outside 11 to 13, and 22 % 10 is 2, giving "22nd".
            switch (i % 10)
            {
                case 1: return "st";
                case 2: return "nd";
                case 3: return "rd";
                default: return "th";
            }
        }
        #endregion


    }
}
