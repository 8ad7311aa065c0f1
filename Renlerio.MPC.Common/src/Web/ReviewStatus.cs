namespace Renlerio.MPC.Common
{
	/// <summary>
	/// Comments for JetBrains' [PublicAPI]: whether a public member still needs an API review.
	/// </summary>
	public static class ReviewStatus
	{
		public const string NA = "Review not applicable";
		public const string Needed = "Review needed";
	}
}
