using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Runtime.CompilerServices;


namespace Renlerio.Common.Utility
{
  /// <summary>
  /// Provides convenient functionality for the current process command-line.
  /// </summary>
  ///<remarks>
  /// Parameters can be set using a flag character ('/' or '-').
  /// The switch name can be followed by ':' or '=' and then a value.
  /// 
  /// Example)
  /// MyExecutable.exe -enable -datapath:"C:\ProductionData" compress=true
  /// 
  /// In this example, there are 3 command-line &quot;switches&quot;: enable, datapath, and compress.
  /// 'enable' has no value, 'datapath' has a value of 'C:\ProductionData', and 'compress' has a value of 'true'.
  /// </remarks>
  [DebuggerStepThrough]
  public sealed class CommandLine
  {
    /// <summary>
    /// Initializes a new instance of the CommandLine class by parsing the
    /// current environments command line.
    /// </summary>
    public CommandLine()
      : this(Environment.GetCommandLineArgs())
    { }

    private readonly CommandLineSwitchCollection _list = new CommandLineSwitchCollection();

    /// <summary>
    /// Each token is split at the first ':' or '=' into a name and value; the name drops one
    /// leading '/' or '-' and is upper-cased. An empty token becomes a switch with an empty name.
    /// </summary>
    public CommandLine(string[] args)
    {
      for (int i = 0; i < args.Length; ++i)
      {
        string token = args[i];

        int valueIndex = token.IndexOfAny(new[] { ':', '=' });
        // 0 is excluded so a token such as "=x" becomes a switch with no value.
        if (valueIndex > 0)
        {
          string key =
            ((token[0] == '/' || token[0] == '-')
              ? token.Substring(1, valueIndex - 1)
              : token.Substring(0, valueIndex)).ToUpper();

          // Only the first separator splits, so "-path:C:\x" has value "C:\x".
          string value = token.Substring(valueIndex + 1);
          // A repeated name is added again; lookup by name returns the first, while index and
          // GetSwitchValues see all.
          _list.Add(key, new CommandLineSwitch(key, value, token));
        }
        else
        {
          // Tokens with no separator, including the executable path from GetCommandLineArgs, are
          // switches with an empty value.
          string key = ((token.Length > 0 && (token[0] == '/' || token[0] == '-')) ? token.Substring(1) : token).ToUpper();
          _list.Add(key, new CommandLineSwitch(key, string.Empty, token));
        }
      }
    }

    public int Count
    {
      get { return _list.Count; }
    }

    /// <summary>
    /// Grabs a command-line switch by index, starting at 0.
    /// </summary>
    /// <param name="index">The index of the command-line switch in the switch array starting at 0.</param>
    /// <returns>The command-line switch defined at the requested index or null.</returns>
    public CommandLineSwitch this[int index]
    {
      get { return _list[index]; }
    }

    /// <summary>
    /// Grabs a command-line switch by name.  It is not case sensitive.
    /// </summary>
    /// <param name="name">The switch name whose Value is being requested.</param>
    /// <returns>The command-line switch with the name defined at the index requested or null.</returns>
    public CommandLineSwitch this[string name]
    {
      // A null name throws here, unlike IsSwitchSet.
      get { return _list[name.ToUpper()]; }
    }

    /// <summary>
    /// Determines whether a requested switch is present in the command-line.
    /// </summary>
    /// <param name="switch">The switch name being searched for.  This shouldn't contain the command-line
    /// switch designator like / or -; e.g. 'compress'.</param>
    /// <returns>True if the command-line contains the switch and false if it does not.</returns>
    public bool IsSwitchSet(string @switch)
    {
      if (@switch == null)
        return false;

      // The name is not upper-cased here; NameObjectCollectionBase compares keys ignoring case by
      // default.
      return _list[@switch] != null;
    }

    /// <summary>
    /// Returns the value of the specified switch or the default value.
    /// </summary>
    /// <param name="switch">Name of the switch to locate.  Like IsSwitchSet,
    /// this doesn't include the command-line designator character like / or -.</param>
    /// <param name="defaultValue">If the switch cannot be found, this method will
    /// return this value.  It is the value to be returned if the switch cannot
    /// be found.</param>
    /// <returns>A string equalling the switch's value or the defaultValue.</returns>
    public string GetSwitchValue(string @switch, string defaultValue)
    {
      // A null or empty name throws in the collection indexer.
      CommandLineSwitch commandLineSwitch = _list[@switch];

      if (commandLineSwitch != null)
      {
        return commandLineSwitch.Value;
      }
      else
      {
        return defaultValue;
      }
    }

    public IEnumerable<string> GetSwitchValues(string @switch)
    {
      var i = 0;
      // Enumerating a NameObjectCollectionBase yields keys in order, so i tracks each key's index
      // for the value lookup.
      foreach (string name in _list)
      {
        if (string.Equals(name, @switch, StringComparison.OrdinalIgnoreCase))
        {
          yield return _list[i].Value;
        }
        i++;
      }
    }

    public IEnumerable<CommandLineSwitch> EnumParameters()
    {
      var i = 0;
      while (i < Count)
      {
        yield return this[i];
        i++;
      }
    }
  }

  internal sealed class CommandLineSwitchCollection
    : NameObjectCollectionBase
  {
    internal void Add(string name, CommandLineSwitch @switch)
    {
      this.BaseAdd(name, @switch);
    }

    /// <summary>
    /// Grabs a command-line switch by index, starting at 0.
    /// </summary>
    /// <param name="index">The index of the command-line switch in the switch array starting at 0.</param>
    /// <returns>The command-line switch defined at the requested index or null.</returns>
    internal CommandLineSwitch this[int index]
    {
      get { return this.BaseGet(index) as CommandLineSwitch; }
    }

    /// <summary>
    /// Grabs a command-line switch by name.  It is not case sensitive.
    /// </summary>
    /// <param name="name">The switch name whose Value is being requested.</param>
    /// <returns>The command-line switch with the name defined at the index requested or null.</returns>
    internal CommandLineSwitch this[string name]
    {
      get
      {
        // A leading '/' or '-' is stripped so lookups match the stored names; an empty name
        // throws.
        return (name[0] == '/' || name[0] == '-')
          ? this.BaseGet(name.Substring(1)) as CommandLineSwitch
          : this.BaseGet(name) as CommandLineSwitch;
      }
    }
  }

  public sealed class CommandLineSwitch
  {
    private readonly string _switch;
    private readonly string _value;
    private readonly string _fullSwitch;

    internal CommandLineSwitch(string @switch, string value, string fullSwitch)
    {
      _switch = @switch;
      _value = value;
      _fullSwitch = fullSwitch;
    }

    public string Switch
    {
      get { return _switch; }
    }

    public string Value
    {
      get { return _value; }
    }

    public string FullSwitch
    {
      get { return _fullSwitch; }
    }
  }
}
