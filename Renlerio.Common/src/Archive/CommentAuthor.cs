namespace Renlerio.Common.Archive
{
	/// <summary>
	/// Enumeration of possible comment authors.
	/// </summary>
	public enum CommentAuthor
	{
		/// <summary>
		/// Author will be an anonymous user.
		/// </summary>
		Anonymous = 0,
		/// <summary>
		/// Author will be the currently logged in user.
		/// </summary>
		CurrentUser = 1,
		/// <summary> Written by the system: no author is recorded, as for <see cref="Anonymous"/>. </summary>
		System = Anonymous,
		/// <summary> Written by a publish: the user running it is recorded, as for <see cref="CurrentUser"/>. </summary>
		Publish = 2
	}
}
