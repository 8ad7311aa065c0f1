/*
 * Shared helpers for custom functions: lenient conversions of calc values to Boolean, number and
 * OLE Automation date, lookups of categories and their runtime caches through a function's sheet,
 * and extraction of reference arguments. The conversions never throw. On failure they log a
 * diagnostic, with the caller's optional extra detail on its own line, and return false or 0. The
 * reference helpers accept either an ICalcReference or a calc-engine CalcReference, and wrap the
 * latter so callers can treat both alike.
 */
using Renlerio.Common.Utility;
using Renlerio.Core.Utility.Diagnostics;
using Renlerio.MPC.Common.PropSheetAbstractions;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.Utility;
using FarPoint.CalcEngine;
using System;

namespace Renlerio.MPC.Common.CustomFunctions
{
	public static class CustomFunctionUtil
	{
		/// <summary>
		/// Yields the caller's extra detail prefixed with a line break, or null so that the log
		/// message gains nothing when no callback is given.
		/// </summary>
		private static string evalDiagMsg(Func<string> fnDiagMsg)
		{
			if (fnDiagMsg == null)
				return null;
			else
				return Environment.NewLine + fnDiagMsg();
		}

		public static bool ConvertToBool(object value, Func<string> fnDiagMsg = null)
		{
			// Strings go to the string overload, so numeric text such as '1' or '0' is read as a
			// number instead of being passed to Convert.ToBoolean.
			if (value is string s)
				return ConvertToBool(s, fnDiagMsg);
			try
			{
				return Convert.ToBoolean(value);
			}
			catch (Exception er)
			{
				Log.WriteDiagIf(2, () => "Error converting value to Boolean: " + (value ?? "NULL") + Environment.NewLine + er.Message + evalDiagMsg(fnDiagMsg));
				return false;
			}
		}

		public static bool ConvertToBool(string value, Func<string> fnDiagMsg = null)
		{
			bool b;
			if (string.IsNullOrEmpty(value))
			{
				b = false;
			}
			else if (double.TryParse(value, out double result))
			{
				// Any number whose magnitude exceeds 0.0001 counts as true: '2' and '-1' give
				// true, while '0' and '0.00005' give false.
				b = Math.Abs(result) > 0.0001;
			}
			else
			{
				try
				{
					// Non-numeric text goes to Convert.ToBoolean, which accepts 'True' or 'false'
					// in any case and throws on other text such as 'yes', which here gives false.
					b = Convert.ToBoolean(value);
				}
				catch (Exception er)
				{
					Log.WriteDiagIf(2, () => "Error converting value to Boolean: " + value + Environment.NewLine + er.Message + evalDiagMsg(fnDiagMsg));
					b = false;
				}
			}
			return b;
		}

		public static double ConvertToNumber(object value, Func<string> fnDiagMsg = null)
		{
			string str = value as string;
			double numResult = 0.0;
			bool parsed = str != null && double.TryParse(str, out numResult);
			// This test is true for an empty string or for a string that does not parse as a
			// double; both cases log and give 0.
			if (!(str == null || str.Length != 0) || (str != null && !parsed))
			{
				Log.WriteDiagIf(2, () => "Unable to convert value to number: "+value + evalDiagMsg(fnDiagMsg));
				return 0.0;
			}
			try
			{
				return !(value is DateTime) ? (parsed ? numResult : Convert.ToDouble(value)) : ((DateTime)value).ToOADate();
			}
			catch (Exception er)
			{
				Log.WriteDiagIf(2, () => "Error converting value to number: " + (value ?? "NULL") + Environment.NewLine + er.Message + evalDiagMsg(fnDiagMsg));
				return 0.0;
			}
		}

        /// <param name="fnDiagMsg">function to get additional diagnostic output in case the conversion fails</param>
        public static double ConvertToNumber(string value, Func<string> fnDiagMsg = null)
		{
			if (string.IsNullOrEmpty(value))
				return 0.0;
			try
			{
				return Convert.ToDouble(value);
			}
			catch (Exception e)
			{
				Log.WriteDiagIf(2, () => "Error converting value to number: " + value + Environment.NewLine + e.Message + evalDiagMsg(fnDiagMsg));
				return 0.0;
			}
		}

		public static double ConvertToOADateTime(string value, long flags, Func<string> fnDiagMsg = null)
		{
			double oaDate;
			try
			{
				oaDate = DateTimeUtil.DateTimeFromString(value, flags).ToOADate();
			}
			catch (Exception er)
			{
				Log.WriteDiagIf(2, () => "Error converting value to datetime: " + value + Environment.NewLine + er.Message + evalDiagMsg(fnDiagMsg));
				oaDate = 0.0;
			}
			return oaDate;
		}

		public static SingleItemCustomFunctionCache GetRuntimeCategoryCache(CustomFunctionBase fn, string categoryId)
		{
			UserCategory category = GetCategory(fn, categoryId);
			if (category == null || !category.IsRuntimeCategory)
				return null;
			RuntimeCat customFunctionByName = (RuntimeCat)fn.Fps.GetCustomFunctionByName("RUNTIMECAT");
			return customFunctionByName.GetCategoryCache(category);
		}

		public static UserCategory GetCategory(CustomFunctionBase fn, string categoryId) => fn.Fps.Engine.CategoryOptionInfo.GetCategoryById(categoryId);

		public static bool IsEngineInitialized(CustomFunctionBase fn) => fn.Engine.InitComplete;

		/// <summary>
		/// Argument numbers in the error are one-based, so index 0 is reported as argument #1.
		/// </summary>
		internal static CalcReference GetCalcReference(object[] args, int index)
		{
			CalcReference calcReference = args[index] as CalcReference;
			if (calcReference == null)
				throw new ArgumentException(string.Format("Error converting argument #{0} to property reference.  Please ensure the argument is of the correct type.", index + 1));
			return calcReference;
		}

		internal static bool TryGetCalcReference(object[] args, int index, out CalcReference result)
		{
			result = args[index] as CalcReference;
			return result != null;
		}

		internal static ICalcReference GetICalcReference(object[] args, int index)
		{
			ICalcReference reference;
			if (TryGetICalcReference(args, index, out reference))
				return reference;
			throw new ArgumentException(string.Format("Error converting argument #{0} to {1}.  Please ensure the argument is of the correct type.", index + 1, nameof(ICalcReference)));
		}

		internal static bool TryGetICalcReference(object[] args, int index, out ICalcReference reference)
		{
			reference = null;
			object value = args[index];
			// An ICalcReference is used as is and a CalcReference is wrapped. Any other value,
			// including null, leaves the result null.
			if (value is ICalcReference r)
				reference = r;
			else if (value is CalcReference r2)
				reference = BasicCalcReference.FromCalcReference(r2);
			return reference != null;
		}
	}
}
