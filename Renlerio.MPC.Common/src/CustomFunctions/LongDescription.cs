using System;

namespace Renlerio.MPC.Common.CustomFunctions
{
  internal class LongDescription : CustomFunctionBase
  {
    public override int MinArgs
    {
      get
      {
        return 1;
      }
    }

    public override int MaxArgs
    {
      get
      {
        return 1;
      }
    }

    public override string Name
    {
      get
      {
        return "LongDescription";
      }
    }

    #region Custom Overrides

    public override object Evaluate (object[] args)
    {
      // Get the ID from the underlying cell. Use it to look up the long description stored in Options.
      try
      {
        string id = args[0].ToString();
        string longDescription = string.IsNullOrEmpty(id)
          ? null
          : CategoryOptionInfo.GetOptionById(id)?.LongDescription;
        return (longDescription ?? string.Empty);
      }
      catch (Exception)
      {
        return null;
      }
    }

    #endregion
  }
}
