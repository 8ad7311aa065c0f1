using System.Linq;
using Renlerio.Common.AbstractDataTypes.Graphs;
using Renlerio.Common.AbstractDataTypes.Graphs.Algorithms;
using Xunit;

namespace Renlerio.Common.Tests
{
    public class GraphTests
    {
        [Fact]
        public void DepthFirstSearch_ReportsOneCyclePerBackEdge()
        {
            var graph = new Graph<int>((a, b) => a == b);
            var v = Enumerable.Range(1, 5).Select(graph.AddVertex).ToArray();
            graph.AddEdge(v[0], v[1]);   // 1 -> 2 -> 3 -> 1 is a cycle
            graph.AddEdge(v[1], v[2]);
            graph.AddEdge(v[2], v[0]);
            graph.AddEdge(v[2], v[3]);   // 3 -> 4 -> 5 is not
            graph.AddEdge(v[3], v[4]);
            graph.AddEdge(v[4], v[4]);   // 5 -> 5 is

            var dfs = new DepthFirstSearch<int>(graph);
            dfs.PerformSearch();

            var cycles = dfs.Cycles.Select(p => p.Vertexes.Select(x => x.Value).ToArray()).ToList();
            Assert.Equal(2, cycles.Count);
            Assert.Contains(new[] { 1, 2, 3, 1 }, cycles);
            Assert.Contains(new[] { 5, 5 }, cycles);
        }

        [Fact]
        public void DepthFirstSearch_FindsNoCycleInATree()
        {
            var graph = new Graph<string>((a, b) => a == b);
            graph.AddEdge(graph.FindOrAddVertex("a"), graph.FindOrAddVertex("b"));
            graph.AddEdge(graph.FindOrAddVertex("a"), graph.FindOrAddVertex("c"));
            graph.AddEdge(graph.FindOrAddVertex("b"), graph.FindOrAddVertex("c"));

            var dfs = new DepthFirstSearch<string>(graph);
            dfs.PerformSearch();

            Assert.Empty(dfs.Cycles);
        }
    }
}
