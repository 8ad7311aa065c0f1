/*
 * Collects timestamped lines (12-hour hh:mm:ss) in a StringBuilder and hands them to Log.Write as
 * one titled entry on Flush or Dispose. A null message is recorded as a marker, and an empty one
 * adds a blank line.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Text;


namespace Renlerio.Common.Utility
{
  [DebuggerStepThrough]
  public sealed class BufferedLog
    : IDisposable
  {
    [Conditional("DEBUG")]
    public void DebugWrite(string message)
    {
      this.Write(message);
    }

    public void Write(string message)
    {
      _hasData = true;

      if (message == null)
      {
        _data.AppendFormat("[{0:hh:mm:ss}] [NULL MESSAGE]\r\n", DateTime.Now);
      }
      else if (message.Length == 0)
      {
        _data.Append("\r\n");
      }
      else
      {
        _data.AppendFormat("[{0:hh:mm:ss}] {1}\r\n", DateTime.Now, message);
      }
    }

    public void Flush()
    {
      this.Flush("Buffered Log Output");
    }

    public void Flush(string logEntryTitle)
    {
      if (_hasData)
      {
        Log.Write(_data.ToString(), logEntryTitle);

        // Resetting after the write means a second Flush with nothing new logs nothing.
        _hasData = false;
        _data = new StringBuilder();
      }
    }

    public void Dispose()
    {
      this.Flush();
    }

    private bool _hasData;
    private StringBuilder _data = new StringBuilder();
  }
}
