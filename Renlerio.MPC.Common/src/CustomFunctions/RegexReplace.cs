/*
 * Applies a .NET regular-expression replacement to the first argument, with an optional fourth
 * argument parsed into RegexOptions. Null arguments become empty strings. A failed replacement,
 * such as one caused by an invalid pattern, is logged with its inputs and returns NotAvailable.
 */
using Renlerio.Common.Utility;
using FarPoint.CalcEngine;
using System;
using System.Text.RegularExpressions;

namespace Renlerio.MPC.Common.CustomFunctions
{
	internal class RegexReplace : CustomFunctionBase
	{
		public override int MinArgs
		{
			get
			{
				return 3;
			}
		}

		public override int MaxArgs
		{
			get
			{
				return 4;
			}
		}

		public override string Name
		{
			get
			{
				return "RegexReplace";
			}
		}

		public override object Evaluate(object[] args)
		{
			int upperBound = args.GetUpperBound(0);
			string input = (args[0] ?? string.Empty).ToString();
			string pattern = (args[1] ?? string.Empty).ToString();
			string replacement = (args[2] ?? string.Empty).ToString();
			// An upperBound below 3 means only three arguments were passed, so no options apply.
			RegexOptions options = upperBound < 3 ? RegexOptions.None : RegexMatch.ParseRegexOptions(args[3].ToString());
			try
			{
				return Regex.Replace(input, pattern, replacement, options);
			}
			catch (Exception exception)
			{
				Log.WriteException(exception, string.Format("Error in RegexReplace evaluation:\r\nInput: {0}\r\nPattern: {1}\r\nReplacement: {2} \r\nOptions: {3} ", input, pattern, replacement, options));
				return CalcError.NotAvailable;
			}
		}
	}
}
