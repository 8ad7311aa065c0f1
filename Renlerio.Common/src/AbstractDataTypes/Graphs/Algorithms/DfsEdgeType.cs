/*
 * Names the kinds of edge a depth-first search can classify, starting with Undiscovered.
 */
namespace Renlerio.Common.AbstractDataTypes.Graphs.Algorithms
{
    internal enum DfsEdgeType
    {
        Undiscovered,
        Tree,
        Back,
        Forward,
        Cross,
    }
}
