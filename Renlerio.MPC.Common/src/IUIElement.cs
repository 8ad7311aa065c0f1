/*
 * Declares the shared identity, tab, description and change members of a UI element.
 */
namespace Renlerio.MPC.Common
{
	public interface IUIElement
	{
		string ClientId { get; }
		string Id { get; }
		string TabId { get; }
		string Description { get; }
		bool UIChange { get; }
		void SyncLast();
	}
}
