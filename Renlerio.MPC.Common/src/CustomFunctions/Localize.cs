using System;
using FarPoint.CalcEngine;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.Common;
using Renlerio.Common.Utility;
using Renlerio.Core.Mpc.DataAccess.Identifiers;

namespace Renlerio.MPC.Common.CustomFunctions
{
  /// <summary>
  /// Custom function translate message keys to text of current 
  /// user's language
  /// </summary>
  public sealed class Localize : CustomFunctionBase
  {
    private const string LOCALIZE_FUNCTION_NAME = "Localize";

    /// <summary>
    /// Min arguments passed to formula
    /// Localize(string keyName, string langId=null)
    /// </summary>
    public override int MinArgs
    {
      get { return 1; }
    }

    /// <summary>
    /// Max arguments passed to formula 
    /// Localize(string keyName, string langId=null)
    /// </summary>
    public override int MaxArgs
    {
      get { return 2; }
    }

    /// <summary>
    /// Function name
    /// </summary>
    public override string Name
    {
      get { return LOCALIZE_FUNCTION_NAME; }
    }

    /// <summary>
    /// User's Published Market identifier
    /// </summary>
    private PublishSetIdentifier _pubSetId = null;

    /// <summary>
    /// User's language identifier
    /// </summary>
    private string _langId = null;

    /// <summary>
    /// Evaluate Localize custom function
    /// </summary>
    /// <param name="args">
    /// Array of string payloads - 1st is string key, 2nd (optional) language id (like 'en-US')
    /// </param>
    /// <returns>Localized string or original string if translated string not exist</returns>
    public override object Evaluate(object[] args)
    {
      initValues();
      return 1 == args.Length
        ? evaluateImpl(safeToString(args[0]))
        : evaluateImpl(safeToString(args[0]), safeToString(args[1]));
    }

    /// <summary>
    /// Look up the key in the localization dictionary
    /// </summary>
    /// <param name="keyName"></param>
    /// <param name="langId"></param>
    /// <returns></returns>
    private object evaluateImpl(string keyName, string langId = null)
    {
      string localizedString = null;
      // A null or empty key is returned unchanged without a lookup.
      if (string.IsNullOrEmpty(keyName)) return keyName;
      try
      {
        // An explicit language argument overrides the user's language.
        localizedString = MasterCache.GetUserLocalizedString(_pubSetId, keyName, langId ?? _langId);
      }
      catch (Exception e)
      {
        Log.WriteException(e);
        return CalcError.NotAvailable;
      }

      // A missing translation falls back to the key itself.
      return localizedString ?? keyName;
    }

    private string safeToString(object obj)
    {
        return obj != null ? obj.ToString() : null;
    }

    /// <summary>
    /// Init object values
    /// </summary>
    private void initValues()
    {
      // The engine values are read once and then reused for later calls on this instance. _langId
      // acts as the initialized marker, so a null language name makes this run again each time.
      if (null == _langId)
      {
        CompatEngine engine = Fps.Engine;
        _pubSetId = engine.Series;
        _langId = engine.CategoryOptionInfo.Language.Name;
      }
    }
  }
}
