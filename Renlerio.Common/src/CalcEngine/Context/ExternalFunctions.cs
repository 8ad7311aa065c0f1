using System;
using System.Collections.Generic;
using Renlerio.CalcEngine.Formulas;

namespace Renlerio.CalcEngine.Context
{
    [Flags]
    public enum ExternalFunctionExecutionFlags
    {
        Default = 0,
        /// <summary>
        /// The function ran and its result is an error value.
        /// </summary>
        ErrorOccurred = 1,
        /// <summary>
        /// No function of that name is registered.
        /// </summary>
        FunctionNotPresentFlag = 2,
    }

    [Flags]
    public enum ExternalTokenEvaluationFlags
    {
        Default = 0,
        /// <summary>
        /// The token is unknown; its value is an error.
        /// </summary>
        TokenNotRecognized = 1,
    }

    /// <summary>
    /// Where an external function is being called: the formula and the value it computes.
    /// </summary>
    [CLSCompliant(false)]
    public class ExternalFunctionContext
    {
        public ExternalFunctionContext(string formulaId, SelectionPath selectionPath)
        {
            FormulaId = formulaId;
            SelectionPath = selectionPath;
        }

        public string FormulaId { get; }

        public SelectionPath SelectionPath { get; }
    }

    /// <summary>
    /// Runs the functions that formulas call but the engine does not know (the custom functions of
    /// the host), and the tokens it cannot evaluate itself.
    /// </summary>
    [CLSCompliant(false)]
    public interface IExternalFunctionExecutor
    {
        IEnumerable<string> RegisteredFunctions { get; }

        bool IsRegistered(string functionName);

        /// <summary>
        /// The type an argument is wanted as (converted before the call); null or object leaves it
        /// as evaluated. IPropertyReference passes a property reference itself (any other argument
        /// as evaluated).
        /// </summary>
        Type GetArgumentType(string functionName, int argumentIndex);

        /// <summary>
        /// True when the function takes whole columns of values (all selections of a category).
        /// </summary>
        bool IsAggregateFunction(string functionName);

        bool IsAggregateArgument(string functionName, int argumentIndex);

        (ExternalFunctionExecutionFlags, object) Execute(ExternalFunctionContext context, string functionName, object[] functionArgs);

        (ExternalTokenEvaluationFlags, object) EvaluateToken(ExternalFunctionContext context, string tokenText, FormulaNodeType nodeType);
    }
}
