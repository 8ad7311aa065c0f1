/*
 * Orders ParamBase<T> items ascending by their Value, using T's own CompareTo.
 */
using System.Collections.Generic;

namespace Renlerio.TableDesigner.Support.Util
{
    public class ParamComparer<T> : IComparer<ParamBase<T>> where T : System.IComparable
    {
        public int Compare(ParamBase<T> x, ParamBase<T> y)
        {
            return x.Value.CompareTo(y.Value);
        }
    }
}
