/*
 * Two CreateListSQL variants that add no behavior of their own; they differ from the base and from
 * each other only in the Name they report, which also titles their trace log headers.
 */
using Renlerio.Core.Utility;

namespace Renlerio.MPC.Common.CustomFunctions
{
  internal class CreateListSQLUser : CreateListSQL
  {
    public CreateListSQLUser(ICustomFunctionCache cache) :
      base(cache)
    {

    }
    public override string Name
    {
      get
      {
        return "CreateListSQLUser";
      }
    }
  }

  internal class CreateListSQLGlobal : CreateListSQL
  {
    public CreateListSQLGlobal(ICustomFunctionCache cache) :
      base(cache)
    {

    }
    public override string Name
    {
      get
      {
        return "CreateListSQLGlobal";
      }
    }
  }
}
