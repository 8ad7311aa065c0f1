using Renlerio.Common;
using Renlerio.Common.Utility;

namespace Renlerio.MPC.Common.CustomFunctions
{
  internal sealed class DBQuery : CustomFunctionBase
  {
    #region Settings

    public override int MinArgs { get { return 2; } }

    public override int MaxArgs { get { return 22; } }

    public override string Name
    {
      get
      {
        return "DBQuery";
      }
    }

    #endregion

    #region Custom Overrides

    public override object Evaluate (object[] args)
    {
      // This function is a facade for DBQueryLookup - always returns an empty string!
      return string.Empty;
    }

    #endregion
  }
}
