using System.Collections.Generic;

namespace Renlerio.Common.AbstractDataTypes.Graphs.Algorithms
{
	/// <summary>
	/// Depth-first search over a directed graph that colours the vertexes, records discovery and
	/// finishing times, classifies every edge as tree, back, forward or cross, and collects one
	/// cycle for each back edge. The walk keeps its own stack, so deep graphs do not exhaust the
	/// call stack.
	/// </summary>
	public sealed class DepthFirstSearch<T>
	{
		private readonly Graph<T> _graph;
		private readonly List<GraphPath<T>> _cycles = new List<GraphPath<T>>();
		private int _time;

		public DepthFirstSearch(Graph<T> graph)
		{
			_graph = graph;
		}

		/// <summary>
		/// The cycles found by the last search: for each back edge from u to v, the tree path from
		/// v down to u closed by that edge, so the path starts and ends at v.
		/// </summary>
		public IEnumerable<GraphPath<T>> Cycles
		{
			get { return _cycles; }
		}

		public void PerformSearch()
		{
			_graph.DfsInitialize();
			_cycles.Clear();
			_time = 0;

			foreach (var vertex in _graph.Vertexes)
			{
				if (vertex.DfsColor == DfsVertexColor.White)
					visit(vertex);
			}
		}

		private void visit(GraphVertex<T> root)
		{
			// treeEdges holds the tree path from root to the vertex on top of the stack.
			var treeEdges = new List<GraphEdge<T>>();
			var stack = new Stack<(GraphVertex<T> vertex, IEnumerator<GraphEdge<T>> edges)>();

			discover(root);
			stack.Push((root, root.EdgesOut.GetEnumerator()));

			while (stack.Count > 0)
			{
				var (from, edges) = stack.Peek();
				if (!edges.MoveNext())
				{
					from.DfsColor = DfsVertexColor.Black;
					from.DfsFinishingTime = ++_time;
					stack.Pop();
					if (treeEdges.Count > 0)
						treeEdges.RemoveAt(treeEdges.Count - 1);
					continue;
				}

				GraphEdge<T> edge = edges.Current;
				GraphVertex<T> to = edge.To;
				switch (to.DfsColor)
				{
					case DfsVertexColor.White:
						edge.DfsType = DfsEdgeType.Tree;
						treeEdges.Add(edge);
						discover(to);
						stack.Push((to, to.EdgesOut.GetEnumerator()));
						break;
					case DfsVertexColor.Grey:
						edge.DfsType = DfsEdgeType.Back;
						_cycles.Add(cycleOf(treeEdges, edge));
						break;
					default:
						edge.DfsType = from.DfsDiscoveryTime < to.DfsDiscoveryTime ? DfsEdgeType.Forward : DfsEdgeType.Cross;
						break;
				}
			}
		}

		private void discover(GraphVertex<T> vertex)
		{
			vertex.DfsColor = DfsVertexColor.Grey;
			vertex.DfsDiscoveryTime = ++_time;
		}

		/// <summary>
		/// The back edge's target is grey, so it lies on the current tree path (or is the edge's
		/// own source, for a self loop).
		/// </summary>
		private static GraphPath<T> cycleOf(List<GraphEdge<T>> treeEdges, GraphEdge<T> backEdge)
		{
			int start = treeEdges.FindIndex(e => e.From == backEdge.To);
			var path = new GraphPath<T>(start < 0 ? new GraphEdge<T>[0] : treeEdges.GetRange(start, treeEdges.Count - start).ToArray());
			path.Add(backEdge);
			return path;
		}
	}
}
