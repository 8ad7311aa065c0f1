/*
 * Models a directed graph whose vertices carry values and whose edges are stored both in the graph
 * and in per-vertex in and out lists. Graph<T> creates vertices and edges, keeps the four
 * adjacency lists of each GraphVertex<T> in step with its own edge list, and matches vertex values
 * with a caller-supplied equality function. Vertices and edges also carry depth-first-search
 * bookkeeping that Graph<T>.DfsInitialize resets before a traversal. GraphPath<T> records an
 * ordered sequence of edges.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Renlerio.Common.AbstractDataTypes.Graphs.Algorithms;

namespace Renlerio.Common.AbstractDataTypes.Graphs
{
	[DebuggerDisplay("{From.Value} - {To.Value}")]
	public class GraphEdge<T>
	{
		/// <summary>
		/// Traversal state whose value means something only after Graph.DfsInitialize has reset
		/// every edge.
		/// </summary>
		internal DfsEdgeType DfsType { get; set; }
		internal void DfsInitialize()
		{
			DfsType = DfsEdgeType.Undiscovered;
		}

		public GraphVertex<T> From { get; private set; }
		public GraphVertex<T> To { get; private set; }
		public GraphEdge(GraphVertex<T> from, GraphVertex<T> to)
		{
			From = from;
			To = to;
		}
	}

	public class Graph<T>
	{
		private readonly List<GraphVertex<T>> _vertexes = new List<GraphVertex<T>>();
		private readonly List<GraphEdge<T>> _edges = new List<GraphEdge<T>>();

		/// <summary>
		/// Must run before each search so that colors, times and edge types from an earlier run
		/// don't carry into the next one.
		/// </summary>
		internal void DfsInitialize()
		{
			foreach (var vertex in _vertexes)
				vertex.DfsInitialize();

			foreach (var edge in _edges)
				edge.DfsInitialize();
		}

		/// <summary>
		/// Used both to find vertices and to detect duplicate edges, so two vertices with equal
		/// values count as the same edge target.
		/// </summary>
		private readonly System.Func<T, T, bool> _vertexValueEquals;

		public Graph(System.Func<T, T, bool> vertexValueEquals)
		{
			_vertexValueEquals = vertexValueEquals;
		}

		public IEnumerable<GraphVertex<T>> Vertexes
		{
			get { return _vertexes; }
		}
		public IEnumerable<GraphEdge<T>> Edges
		{
			get { return _edges; }
		}

		/// <summary>
		/// Always appends a new vertex, even when one with an equal value already exists;
		/// FindOrAddVertex avoids that duplicate.
		/// </summary>
		public GraphVertex<T> AddVertex(T value)
		{
			var v1 = new GraphVertex<T>(this, value);
			_vertexes.Add(v1);
			return v1;
		}
		public GraphEdge<T> AddEdge(GraphVertex<T> v1, GraphVertex<T> v2)
		{
			// An edge counts as existing when any out edge of v1 leads to a vertex whose value
			// equals v2's value, so adding A->B twice returns the first edge and leaves every list
			// unchanged.
			var edge = v1.EdgesOut.FirstOrDefault(e => _vertexValueEquals(e.To.Value, v2.Value));
			if (null == edge)
			{
				// Both vertex lists, both edge lists and the graph's edge list are updated
				// together so that the in and out views of the two endpoints agree.
				v1._out.Add(v2);
				v2._in.Add(v1);
				edge = new GraphEdge<T>(v1, v2);
				_edges.Add(edge);
				v1._outEdges.Add(edge);
				v2._inEdges.Add(edge);
			}

			return edge;
		}
		public GraphVertex<T> FindVertex(T value)
		{
			return _vertexes.FirstOrDefault(v => _vertexValueEquals(v.Value, value));
		}
		public GraphVertex<T> FindOrAddVertex(T value)
		{
			// Reuses the first matching vertex in insertion order and adds a new one only when
			// FindVertex returns null.
			return FindVertex(value) ?? AddVertex(value);
		}
	}

	[DebuggerDisplay("{Value}")]
	public class GraphVertex<T>
	{
		private readonly Graph<T> _parentGraph;

		/// <summary>
		/// Graph.AddEdge writes these lists directly, and the public properties expose them as
		/// sequences.
		/// </summary>
		internal readonly List<GraphVertex<T>> _in = new List<GraphVertex<T>>();
		internal readonly List<GraphVertex<T>> _out = new List<GraphVertex<T>>();

		internal readonly List<GraphEdge<T>> _inEdges = new List<GraphEdge<T>>();
		internal readonly List<GraphEdge<T>> _outEdges = new List<GraphEdge<T>>();

		internal DfsVertexColor DfsColor { get; set; }
		internal int DfsDiscoveryTime { get; set; }
		internal int DfsFinishingTime { get; set; }

		internal void DfsInitialize()
		{
			DfsColor = DfsVertexColor.White;
			DfsDiscoveryTime = 0;
			DfsFinishingTime = 0;
		}

		public GraphVertex(Graph<T> parentGraph, T value)
		{
			_parentGraph = parentGraph;
			Value = value;
		}

		public T Value { get; private set; }

		public IEnumerable<GraphVertex<T>> VertexesIn
		{
			get { return _in; }
		}
		public IEnumerable<GraphVertex<T>> VertexesOut
		{
			get { return _out; }
		}

		public IEnumerable<GraphEdge<T>> EdgesIn
		{
			get { return _inEdges; }
		}
		public IEnumerable<GraphEdge<T>> EdgesOut
		{
			get { return _outEdges; }
		}
	}

	public class GraphPath<T>
	{
		private readonly List<GraphEdge<T>> _edges = new List<GraphEdge<T>>();

		public GraphPath(IEnumerable<GraphEdge<T>> edges)
		{
			_edges.AddRange(edges);
		}

		public IEnumerable<GraphEdge<T>> Edges
		{
			get
			{
				return _edges;
			}
		}

		public IEnumerable<GraphVertex<T>> Vertexes
		{
			get
			{
				// An empty path yields no vertices. Otherwise the first edge's start is followed
				// by each edge's end, so edges A->B and B->C yield A, B, C; Add does not check
				// that a new edge starts where the previous one ended.
				if (_edges.Count > 0)
				{
					yield return _edges[0].From;
					foreach (var edge in _edges)
						yield return edge.To;
				}
			}
		}
		/// <summary>
		/// Counts edges, so a path through three vertices has a Length of 2.
		/// </summary>
		public int Length
		{
			get
			{
				return _edges.Count;
			}
		}
		public void Add(GraphEdge<T> edge)
		{
			_edges.Add(edge);
		}
	}
}
