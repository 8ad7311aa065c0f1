/*
 * Gates diagnostic logging for spreadsheet custom functions on bits of the configured
 * FunctionTraceLevel. Each message is formatted as a named header, an optional separator line and
 * body text, and every emitted message goes both to Log and to the diagnostic output channel.
 * GetTimer hands out a disposable timer. With Timing enabled, disposing it logs the elapsed time,
 * plus the arguments when that bit is set; otherwise it is a dummy whose disposal logs only the
 * arguments, when the Arguments bit is on.
 */
using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.Utility;
using Renlerio.Common.Messaging;
using Renlerio.MPC.Common.PropSheetAbstractions;
using FarPoint.CalcEngine;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

namespace Renlerio.MPC.Common.CustomFunctions
{
  public static class CustomFunctionHelper
  {
    internal const string Separator = "==================================================";

    public static bool IsFlagSet(FunctionTraceLevel traceLevel)
    {
      // True only when every bit of traceLevel is set in the configured level; e.g. a configured
      // Timing|Errors passes Timing but not Messages. A value with no bits always passes.
      return (FunctionTraceLevel)((uint)traceLevel & (uint)ExpSettings.Diagnostics.Web.FunctionTraceLevel) == traceLevel;
    }

    public static void TryLogDiagMessage(int requiredLevel, CustomFunctionBase customFunction, Func<string> fnMessage)
    {

      TryLogDiagMessage(requiredLevel, customFunction.Name, fnMessage);
    }

    public static void TryLogDiagMessage(int requiredLevel, string customFunctionName, Func<string> fnMessage)
    {
      if (!IsFlagSet(FunctionTraceLevel.Messages))
        return;
      // The header and fnMessage are evaluated inside the delegate given to WriteDiagIf, so
      // building the text is left to that call and requiredLevel.
      Log.WriteDiagIf(requiredLevel, () =>
      {
        StringBuilder sbLog = getLogHeader(customFunctionName, "DIAG MESSAGE");
        sbLog.AppendLine(fnMessage());
        return sbLog.ToString();
      });
    }

    public static void TryLogMessage(CustomFunctionBase customFunction, Func<string> fnMessage)
    {
      if (!IsFlagSet(FunctionTraceLevel.Messages))
        return;
      StringBuilder sbLog = getLogHeader(customFunction.Name, "MESSAGE");
      sbLog.AppendLine(fnMessage());
      // Uses the configured log verbosity, unlike the timing, argument and message-based error
      // logs, which use Basic.
      emitInfo(sbLog, ExpSettings.Log.Verbosity);
    }

    public static void TryLogTiming(CustomFunctionBase customFunction, Stopwatch stopwatch)
    {
      if (!IsFlagSet(FunctionTraceLevel.Timing))
        return;
      StringBuilder sbLog = getLogHeader(customFunction.Name, "TIMING");
      
      sbLog.Append("Elapsed time: ");
      sbLog.AppendLine(stopwatch.Elapsed.ToString());
      sbLog.AppendLine();

      // Arguments are appended only when their own bit is also on, so Timing alone gives just the
      // elapsed time.
      if(IsFlagSet(FunctionTraceLevel.Arguments))
        sbLog.Append(GetArgumentString(customFunction.Args));
      
      emitInfo(sbLog, LogVerbosity.Basic);
    }

    public static void TryLogArguments(CustomFunctionBase customFunction)
    {
      if (!IsFlagSet(FunctionTraceLevel.Arguments))
        return;
      StringBuilder sbLog = getLogHeader(customFunction.Name, "ARGUMENTS ONLY");
      sbLog.Append(GetArgumentString(customFunction.Args));
      emitInfo(sbLog, LogVerbosity.Basic);
    }

    public static void TryLogError(ICustomFunction customFunction, Exception er)
    {
      if (!IsFlagSet(FunctionTraceLevel.Errors))
        return;
      
      // Exceptions go through Log.WriteException with diagnostic, header and detail verbosity bits
      // rather than Basic.
      emitException(er, getErrorHeader(customFunction, er.Message), LogVerbosity.Diagnostic | LogVerbosity.Header | LogVerbosity.Details);
    }

    public static void TryLogError(CustomFunctionBase customFunction, Func<string> fnGetErrorMessage)
    {
      if (!IsFlagSet(FunctionTraceLevel.Errors))
        return;

      // fnGetErrorMessage runs only after the Errors bit is confirmed, so the message is not built
      // when errors are not traced.
      emitError(getErrorHeader(customFunction, fnGetErrorMessage()), LogVerbosity.Basic);
    }

    private static StringBuilder getErrorHeader(ICustomFunction customFunction, string errorMessage)
    {
      // Only get the full header if (a) we have an error message, or (b) we've enabled arguments
      bool isVerbose = !string.IsNullOrEmpty(errorMessage) || IsFlagSet(FunctionTraceLevel.Arguments);
  
      // When not verbose, the header is only "Name trace - ERROR", with no separator and no body.
      var sbLog = getLogHeader(customFunction.Name, "ERROR", isVerbose);

      if(isVerbose)
      {
        if (!string.IsNullOrEmpty(errorMessage))
          sbLog.AppendLine("Message: " + errorMessage);
        sbLog.AppendLine();
        sbLog.Append(GetArgumentString(customFunction.Args));
      }

      return sbLog;
    }

    public static string GetArgumentString (IEnumerable<object> args)
    {
      if (args == null)
        return string.Empty;
      StringBuilder sbLog = new StringBuilder();
      int counter = 0;
      foreach (var argument in args)
      {
        // Numbering starts at 1; cell references print a fixed placeholder instead of their
        // contents, and null prints [NULL]. For example, {5, null} gives "1: 5" and "2: [NULL]" on
        // separate lines.
        sbLog.Append((++counter).ToString());
        sbLog.Append(": ");
        if (argument is CalcReference
            || argument is ICalcReference)
          sbLog.AppendLine("{ Property Array }");
        else
          sbLog.AppendLine(argument?.ToString() ?? "[NULL]");
      }

      return sbLog.ToString();
    }

    public static CustomFunctionTimerBase GetTimer(CustomFunctionBase customFunction)
    {
      // The dummy uses the base Dispose, which still logs the arguments when that bit is set.
      if (!IsFlagSet(FunctionTraceLevel.Timing))
        return new DummyCustomFunctionTimer(customFunction);
      else
        return new CustomFunctionTimer(customFunction);
    }

    

    private static StringBuilder getLogHeader(string customFunctionName, string headerMessage, bool includeSeparator = true)
    {
      StringBuilder sbLog = new StringBuilder();

      sbLog.Append(customFunctionName);
      sbLog.Append(" trace");

      // For example, name "RegexMatch" with "TIMING" starts "RegexMatch trace - TIMING", followed
      // by a newline and the separator when includeSeparator is true; an empty headerMessage
      // leaves off the " - " part.
      if (!string.IsNullOrEmpty(headerMessage))
      {
        sbLog.Append(" - ");
        sbLog.Append(headerMessage);
      }

      if(includeSeparator)
      {
        sbLog.AppendLine();
        sbLog.AppendLine(Separator);
      }

      return sbLog;
    }

    private static void emitInfo(StringBuilder sb, LogVerbosity verbosity)
    {
      // The text is taken once, so Log and the channel delegate report the same message.
      string message = sb.ToString();
      Log.Write(message, verbosity);
      IMessageChannel channel = MessageHelper.GetDiagOutputChannel();
      channel.Send(() => message, MessageType.Information);
    }

    private static void emitError(StringBuilder sb, LogVerbosity verbosity)
    {
      string message = sb.ToString();
      Log.WriteError(message, verbosity);
      IMessageChannel channel = MessageHelper.GetDiagOutputChannel();
      channel.Send(() => message, MessageType.Error);
    }

    private static void emitException(Exception er, StringBuilder sb, LogVerbosity verbosity)
    {
      string message = sb.ToString();
      Log.WriteException(er, message, verbosity);
      IMessageChannel channel = MessageHelper.GetDiagOutputChannel();
      channel.Send(() => message, MessageType.Error);
    }

  }

  public abstract class CustomFunctionTimerBase : IDisposable
  {

    internal CustomFunctionTimerBase(CustomFunctionBase customFunction)
    {
      CustomFunction = customFunction;
    }

    protected CustomFunctionBase CustomFunction { get; }

    public virtual void Dispose()
    {
      // Note: Always log the arguments, too (they aren't logged in the error message for timers).
      CustomFunctionHelper.TryLogArguments(CustomFunction);
    }
  }

  public class CustomFunctionTimer : CustomFunctionTimerBase
  {
    private Stopwatch _stopwatch;

    internal CustomFunctionTimer(CustomFunctionBase customFunction)
      : base(customFunction)
    {
      // Timing starts at construction, so the measured span runs from GetTimer to Dispose.
      _stopwatch = Stopwatch.StartNew();
    }

    /// <summary>
    /// Does not call the base Dispose; arguments appear only through TryLogTiming, when the
    /// Arguments bit is on.
    /// </summary>
    public override void Dispose()
    {
      _stopwatch.Stop();
      CustomFunctionHelper.TryLogTiming(CustomFunction, _stopwatch);
      _stopwatch = null;
    }
  }

  public class DummyCustomFunctionTimer : CustomFunctionTimerBase
  {
    internal DummyCustomFunctionTimer(CustomFunctionBase customFunction) :
      base(customFunction)
    {
    }
  }


}
