namespace Renlerio.Common.Configuration.Settings
{
	public enum ActionPanelState
	{
		/// <summary>
		/// Hidden is 0, so an unset state means Hidden.
		/// </summary>
		Hidden,
		
		Minimized, 
		
		Normal,

		/// <summary> Same as <see cref="Hidden"/>: no panel is shown. </summary>
		None = Hidden
	}
}
