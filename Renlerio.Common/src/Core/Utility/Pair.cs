namespace Renlerio.Core.Utility
{
	/// <summary>
	/// Two values that belong together. The parts can be changed after construction (merges
	/// overwrite them in place).
	/// </summary>
	public class Pair<TFirst, TSecond>
	{
		public Pair(TFirst first, TSecond second)
		{
			First = first;
			Second = second;
		}

		public TFirst First { get; set; }

		public TSecond Second { get; set; }
	}

	/// <summary> Two values of one type. </summary>
	public class Pair<T> : Pair<T, T>
	{
		public Pair(T first, T second)
			: base(first, second)
		{
		}
	}

	/// <summary> Two strings, e.g. a name and a value. </summary>
	public class StringPair : Pair<string>
	{
		public StringPair(string first, string second)
			: base(first, second)
		{
		}
	}
}
