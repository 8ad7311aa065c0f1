using System.Collections.Generic;
using Renlerio.Imaging.Script.Interpretation;

namespace Renlerio.Imaging.Script.Core.Types
{
    /// <summary>
    /// A script value that can be called: functions, methods, native functions and classes.
    /// </summary>
    public interface ICallable
    {
        int Arity();

        object Call(Interpreter interpreter, IList<object> arguments);
    }
}
