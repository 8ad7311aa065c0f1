namespace Renlerio.Common.Utility
{
	public enum CompressionResult
	{
		/// <summary>
		/// Failure is 0, so an unset result reads as failure.
		/// </summary>
		Failure = 0,

		SuccessCompressed = 1,

		SuccessNetGrowth = 2
	}
}
