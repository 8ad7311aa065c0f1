namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
	/// <summary>
	/// Provides a hook in the client.
	/// </summary>
	internal enum ClientInitializedControl
	{
		/// <summary>
		/// None means the control needs no client-side setup.
		/// </summary>
		None,
		Calendar,
		DependentList,
		ComboBox,
		Slider
	}

	/// <summary>
	/// Provides the ability to fire a client-state action.
	/// </summary>
	public interface IActiveClientControl
	{
		/// <summary>
		/// Client-side identifier of the control that the action function is run against.
		/// </summary>
		string ClientControlId { get; }
		/// <summary>
		/// Name of the JavaScript function the client calls to fire this control's action.
		/// </summary>
		string ClientActionJSFunction { get; }
	}
}
