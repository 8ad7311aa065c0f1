/*
 * Three vertex colors for a depth-first search; White is zero and so the default.
 */
namespace Renlerio.Common.AbstractDataTypes.Graphs.Algorithms
{
    internal enum DfsVertexColor
    {
        White,
        Grey,
        Black,
    }
}
