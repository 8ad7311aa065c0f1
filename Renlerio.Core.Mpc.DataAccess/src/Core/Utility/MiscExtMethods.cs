/*
 * Extension helpers for sequences: searching, joining and splitting, uniqueness checks, iteration
 * with indexes, and two ways to walk a tree. Several methods are iterators (they use yield), so
 * their work, including argument checks, runs only when the result is enumerated. The params
 * ConcatAll passes its array to the sequence overload, and the sequence overload of
 * EnumDescendants copies its input to a list before calling the list overload. WalkHierarchy picks
 * a stack or a queue and hides the choice behind two local delegates, adding children through the
 * ForEach helper.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Renlerio.Core.Utility
{
	public static class IEnumerableExt
	{
	public static int FirstIndexOf<T>(this IEnumerable<T> source, Func<T, bool> predicate, int startIndex = 0)
	{
		// The result is an index into the whole source, not into the skipped tail. For example,
		// with [a,b,c], startIndex 1 and a match on c, currentIndex is 1, so the result is 2. It
		// stays -1 when nothing matches.
		var result = -1;
		var currentIndex = 0;

		foreach (var item in source.Skip(startIndex))
		{
			if (predicate(item))
			{
				result = currentIndex + startIndex;
				break;
			}

			currentIndex += 1;
		}

		return result;
	}

	public static bool TryFirst<T>(this IEnumerable<T> source, Func<T, bool> predicate, out T result)
	{
		var success = false;
		// On a miss, result stays default(T), so callers must check the returned flag.
		result = default(T);
		foreach (var item in source)
		{
			if (predicate(item))
			{
				result = item;
				success = true;
				break;
			}
		}

		return success;
	}

	public static IEnumerable<T> ConcatAll<T>(this IEnumerable<IEnumerable<T>> source)
	{
		// Builds a chain of lazy Concat calls, so no inner sequence is read until the result is
		// enumerated.
		return source.Aggregate(Enumerable.Empty<T>(), (all, next) => all.Concat(next));
	}

	public static IEnumerable<T> ConcatAll<T>(params IEnumerable<T>[] sources)
	{
		return sources.ConcatAll();
	}

	public static IEnumerable<T> ToEnumerable<T>(this T item)
	{
		yield return item;
	}

	public static void AddRange<T>(this HashSet<T> hashSet, IEnumerable<T> items)
	{
		foreach (var item in items)
		{
			hashSet.Add(item);
		}
	}

	/// <summary> Adds the items in order, for collections that lack their own AddRange. </summary>
	public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
	{
		foreach (var item in items)
		{
			collection.Add(item);
		}
	}

	/// <summary> True when every element equals the first under the comparer; an empty source counts as equal. </summary>
	public static bool AllEqual<T>(this IEnumerable<T> source, IEqualityComparer<T> comparer = null)
	{
		comparer = comparer ?? EqualityComparer<T>.Default;
		using (var e = source.GetEnumerator())
		{
			if (!e.MoveNext()) return true;
			var first = e.Current;
			while (e.MoveNext())
			{
				if (!comparer.Equals(first, e.Current)) return false;
			}
		}
		return true;
	}

	/// <summary> The smallest and the largest element, found in one pass; an empty source throws, as Min and Max do. </summary>
	public static (T min, T max) Extremes<T>(this IEnumerable<T> source, IComparer<T> comparer = null)
	{
		comparer = comparer ?? Comparer<T>.Default;
		using (var e = source.GetEnumerator())
		{
			if (!e.MoveNext()) throw new InvalidOperationException("Sequence contains no elements");
			T min = e.Current, max = e.Current;
			while (e.MoveNext())
			{
				if (comparer.Compare(e.Current, min) < 0) min = e.Current;
				if (comparer.Compare(e.Current, max) > 0) max = e.Current;
			}
			return (min, max);
		}
	}

	/// <summary> Pairs each element with its index, counted from 0. </summary>
	public static IEnumerable<(int, T)> Indexed<T>(this IEnumerable<T> source)
	{
		return source.Select((item, index) => (index, item));
	}

	public static bool AllUniqueValues<T>(this IEnumerable<T> source)
	{
		var values = new HashSet<T>();
		// HashSet.Add returns false for a value already seen, and All stops at the first false, so
		// the scan ends at the first duplicate.
		return source.All(item => values.Add(item));
	}

	public static bool AllUniqueValues<T, V>(this IEnumerable<T> source, Func<T, V> predicate)
	{
		var values = new HashSet<V>();
		// Uniqueness is judged on the values the selector returns, not on the items themselves.
		return source.All(item => values.Add(predicate(item)));
	}

	public static IEnumerable<T> Flatten<T>(this IEnumerable<IEnumerable<T>> data)
	{
		return data.SelectMany(set => set);
	}

	public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
	{
		foreach (var s in source)
		{
			action(s);
		}
	}

	public static void ForEachWithIndex<T>(this IEnumerable<T> source, Action<T, int> action)
	{
		var idx = 0;
		foreach (var s in source)
		{
			action(s, idx++);
		}
	}

	public static IEnumerable<T> EnumReverse<T>(this List<T> source)
	{
		for (var i = source.Count - 1; i >= 0; i--)
		{
			yield return source[i];
		}
	}

	public static IEnumerable<T> EnumReverse<T>(this T[] source)
	{
		for (var i = source.Length - 1; i >= 0; i--)
		{
			yield return source[i];
		}
	}

	public static IEnumerable<T> Intersperse<T, K>(this IEnumerable<T> source, Func<K> fn)
		where K : T
	{
		// The source is copied to a list unless it already is one, because Count is needed to tell
		// which item is last.
		var items = source as IList<T> ?? source.ToList();
		for (var i = 0; i < items.Count; i++)
		{
			yield return items[i];
			// fn is called once for each gap. [a,b,c] gives a, s, b, s, c; a single item or an
			// empty source gives no separator.
			if (i < items.Count - 1)
				yield return (T)(object)fn();
		}
	}

	public static IEnumerable<T> Generate<T>(int count, Func<int, T> fnPredicate)
	{
		for (var i = 0; i < count; i++)
			yield return fnPredicate(i);
	}

	private class DelegateComparer<T, TIdentity> : IEqualityComparer<T>
	{
		private readonly Func<T, TIdentity> _fnIdentity;

		public DelegateComparer(Func<T, TIdentity> fnIdentity)
		{
			_fnIdentity = fnIdentity;
		}

		public bool Equals(T x, T y)
		{
			// Two items are equal when their identity values are equal under object.Equals.
			return Equals(_fnIdentity(x), _fnIdentity(y));
		}

		public int GetHashCode(T obj)
		{
			return _fnIdentity(obj).GetHashCode();
		}
	}

	public static IEnumerable<T> Distinct<T, TIdentity>(this IEnumerable<T> source, Func<T, TIdentity> fnIdentity)
	{
		// Enumerable.Distinct keeps the first item seen for each identity value.
		return source.Distinct(new DelegateComparer<T, TIdentity>(fnIdentity));
	}

	public static IEnumerable<T> EnumDescendants<T>(this IEnumerable<T> source, T root, bool includeRoot = false)
		where T : IParentedNode
	{
		// This overload is not an iterator, so the source is copied into a list when the method is
		// called, not when the result is enumerated.
		return EnumDescendants(source.ToList(), root, includeRoot);
	}
	//! this performs a breadth-first traversal of hierarchical data and pulls from an enumerable list and 
	//! references the Parent property to walk down the tree... breadth-first traversal
	public static IEnumerable<T> EnumDescendants<T>(this List<T> source, T root, bool includeRoot = false)
		where T : IParentedNode
	{
		// This check runs only on enumeration. A null root yields nothing.
		if (root == null) yield break;
		var data = new { source, toProcess = new Queue<T>() };

		Action<T> fnAppendChildren = (parent) =>
		{
			// Matches parents by reference, so only the same instance counts. Each call scans the
			// whole list.
			foreach (var child in data.source.Where(x => (object)x.Parent == (object)parent))
				data.toProcess.Enqueue(child);
		};

		if (includeRoot)
		{
			yield return root;
		}

		fnAppendChildren(root);

		// The queue makes the order level by level: all children of root come before any
		// grandchild.
		while (data.toProcess.Any())
		{
			var next = data.toProcess.Dequeue();
			yield return next;

			fnAppendChildren(next);
		}
	}

	public static string StringJoin<T>(this IEnumerable<T> source, Func<T, string> selector = null, string delimiter = ":")
	{
		// The default selector concatenates each item with an empty string, so null items become
		// empty text.
		selector = selector ?? ((obj) => string.Empty + obj);
		return string.Join(delimiter, source.Select(selector));
	}

	/// <summary>
	/// Splits into lists of count items, with a shorter final list. For example, 5 items with count
	/// 2 give [1,2], [3,4], [5]. With count 0, no list ever reaches that size, so every item ends
	/// up in one list.
	/// </summary>
	public static IEnumerable<IEnumerable<T>> Chunk<T>(this IEnumerable<T> enumerable, int count)
	{
		var slot = new List<T>(count);
		foreach (var item in enumerable)
		{
			slot.Add(item);
			if (slot.Count != count) continue;

			yield return slot;
			// A fresh list after each yield keeps chunks already handed out from changing.
			slot = new List<T>(count);
		}

		if (slot.Count > 0)
			yield return slot;
	}

	public static IEnumerable<T> WalkHierarchy<T>(
		this T root
		, Func<T, IEnumerable<T>> childSelector
		, HierarchyWalkPattern walkPattern = HierarchyWalkPattern.BreadthFirst
		)
	{
		var stack = null as Stack<(T item, bool ignoreChildren)>;
		var queue = null as Queue<(T item, bool ignoreChildren)>;

		WalkPatternInject<T> injectToPattern;
		WalkPatternExtract<T> extractFromPattern;

		switch (walkPattern)
		{
			case HierarchyWalkPattern.DepthFirst:
				stack = new Stack<(T item, bool ignoreChildren)>();
				injectToPattern = (item, ignoreChildren) => stack.Push((item, ignoreChildren));
				// Pop on an empty stack throws InvalidOperationException, which here signals the
				// end of the walk.
				extractFromPattern = (out (T item, bool ignoreChildren) item) =>
				{
					try
					{
						item = stack.Pop();
						return true;
					}
					catch (InvalidOperationException)
					{
						//ignore; we're done
						item = default((T item, bool ignoreChildren));
						return false;
					}
				};
				break;
			case HierarchyWalkPattern.BreadthFirst:
				queue = new Queue<(T item, bool ignoreChildren)>();
				injectToPattern = (item, ignoreChildren) => queue.Enqueue((item, ignoreChildren));
				extractFromPattern = (out (T item, bool ignoreChildren) item) =>
				{
					try
					{
						item = queue.Dequeue();
						return true;
					}
					catch (InvalidOperationException)
					{
						//ignore; we're done
						item = default((T item, bool ignoreChildren));
						return false;
					}
				};
				break;
			default:
				// Because the method is an iterator, this throws on the first MoveNext, not at the
				// call.
				throw new ArgumentException($"{walkPattern} is not a valid value for {nameof(walkPattern)}");
		}

		injectToPattern(root, false);

		while (extractFromPattern(out var context))
		{
			if (context.ignoreChildren == false)
			{
				// ToArray makes childSelector run only once per node.
				var children = childSelector(context.item).ToArray();
				if (children.Any())
				{
					// In depth-first order, a parent is pushed back under its children, marked so
					// it is not expanded again. This makes it come out after all of its
					// descendants. For root R with children A and B, the order is B, A, R, since
					// the last child pushed pops first.
					if (walkPattern == HierarchyWalkPattern.DepthFirst)
						injectToPattern(context.item, true);

					children.ForEach(child => injectToPattern(child, false));

					if (walkPattern == HierarchyWalkPattern.DepthFirst)
						continue;
				}
			}

			// In breadth-first order, a node is yielded as soon as it is dequeued, after its
			// children are queued, so R, A, B. Leaves and already-expanded parents are yielded
			// here in both orders.
			yield return context.item;
		}
	}
}
}
