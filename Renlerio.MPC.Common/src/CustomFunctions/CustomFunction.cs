/*
 * Adapts a CustomFunctionBase to the calc engine's FunctionInfo contract by forwarding argument
 * limits, name, reference acceptance and volatility to the wrapped function. The constructor binds
 * the wrapped function to one property sheet by setting its Fps, and it refuses a function that is
 * already bound. Evaluate checks the sheet's recalc flag, stores the arguments on the wrapped
 * function and then delegates to it. Calls and results are traced through Spew.
 */
using System;
using System.Linq;
using Renlerio.Core.Utility;
using FarPoint.CalcEngine;
using Spew = Renlerio.MPC.Common.CalcEngine.Spew;

namespace Renlerio.MPC.Common.CustomFunctions
{
	internal sealed class CustomFunction : FunctionInfo
	{
		private readonly IPropSheetCalc _propSheet;

		internal CustomFunction(PropSheet propSheet, CustomFunctionBase baseFunction)
		{
			_propSheet = propSheet;

			WrappedFunction = baseFunction;

			// A wrapped instance holds only one Fps, so wrapping it for a second sheet would
			// rebind it; a non-null Fps is rejected here before the assignment below.
			if (baseFunction.Fps != null)
			{
				throw new UserNotifyException("Custom function instances are intrinsically bound to a single series/model instance; nested configurations not supported in this scenario.\r\n"
					+ "Your integration library must implement the WebIntegratorContext.CustomFunctionBuilder property to expose functions rather than the deprecated WebIntegratorContext.CustomFunctions property.");
			}

			baseFunction.Fps = propSheet;
		}

		internal CustomFunctionBase WrappedFunction { get; }

		#region FunctionInfo Overrides

		public override int MinArgs => WrappedFunction.MinArgs;

		public override int MaxArgs => WrappedFunction.MaxArgs;

		public override string Name => WrappedFunction.Name;

		public override bool AcceptsReference(int i)
		{
			return WrappedFunction.AcceptsReference(i);
		}

		public override bool IsVolatile()
		{
			return WrappedFunction.IsVolatile;
		}

		public override object Evaluate(object[] args)
		{
			Spew.WriteLine(() => $"cc> CustomFunction.Evaluate[{Name}] - calling   - args ({args.Length}): {{{String.Join(", ", args.Select(objectInfo))}}}");

			// With recalc disabled, #N/A is returned without calling the wrapped function, so its
			// Args keep the values from its last evaluation.
			if (!_propSheet.AllowCustomFunctionRecalc)
			{
				return CalcError.NotAvailable;
			}

			// Args is set before delegating so the wrapped function can also read the current
			// arguments through its Args property.
			WrappedFunction.Args = args;
			object result = WrappedFunction.Evaluate(args);
			Spew.WriteLine(() => $"cc< CustomFunction.Evaluate[{Name}] - returning - args ({args.Length}): {{{String.Join(", ", args.Select(objectInfo))}}} - result: {objectInfo(result)}");
			return result;
		}

		#endregion

		#region System Overrides

		/// <summary>
		/// Formats a value as "(TypeName) value" for trace output; for example, null yields
		/// "(Object) (null)".
		/// </summary>
		private string objectInfo(dynamic obj)
		{
			Type type = obj?.GetType();
			return $"({type?.Name ?? "Object"}) {(obj == null ? "(null)" : Convert.ChangeType(obj, type))}";
		}

		#endregion
	}
}
