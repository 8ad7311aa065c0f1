using System;

namespace Renlerio.Core.Utility
{
	/// <summary>
	/// Goes with [Obsolete] on members kept only for older callers: HideFromEditor keeps them out
	/// of the editor's member lists, so new code does not pick them up.
	/// </summary>
	[AttributeUsage(AttributeTargets.All, Inherited = false)]
	public sealed class ObsoleteExAttribute : Attribute
	{
		public ObsoleteExAttribute(bool hideFromEditor)
		{
			HideFromEditor = hideFromEditor;
		}

		public bool HideFromEditor { get; }
	}
}
