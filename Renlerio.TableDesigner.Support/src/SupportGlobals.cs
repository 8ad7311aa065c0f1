namespace Renlerio.TableDesigner.Support
{
	/// <summary>
	/// This class holds shared values between various DLLs that must be set by the running program.
	/// </summary>
	public static class SupportGlobals
	{
		/// <summary>
		/// The timeout for all SqlCommand instances in seconds.
		/// </summary>
		public static int CommandTimeout = 30;
	}
}
