namespace Renlerio.Core.Utility
{
	/// <summary>
	/// Extracts the next item of a hierarchy walk along with whether its children are to be ignored.
	/// </summary>
	internal delegate bool WalkPatternExtract<T>(out (T item, bool ignoreChildren) item);

	/// <summary>
	/// Injects an item into a hierarchy walk.
	/// </summary>
	internal delegate void WalkPatternInject<in T>(T item, bool ignoreChildren);
}
