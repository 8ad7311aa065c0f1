namespace Renlerio.Common.Utility
{
	public enum CompressionResult
	{
		/// <summary>
		/// Failure is 0, so an unset result reads as failure.
		/// </summary>
		Failure = 0,

		SuccessCompressed = 1,

		SuccessNetGrowth = 2,

		/// <summary> Same as <see cref="SuccessCompressed"/>: the output is smaller than the input. </summary>
		Compressed = SuccessCompressed,

		/// <summary> Same as <see cref="SuccessCompressed"/>. </summary>
		Success = SuccessCompressed,

		/// <summary> Same as <see cref="SuccessCompressed"/>. </summary>
		OK = SuccessCompressed,

		/// <summary> Same as <see cref="SuccessNetGrowth"/>: compression gave no gain, so the raw input is kept. </summary>
		Raw = SuccessNetGrowth
	}
}
