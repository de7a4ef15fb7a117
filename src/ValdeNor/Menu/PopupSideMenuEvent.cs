/*
 * Side menu popup actions: rename, change title, policy and inquiry.
 */
namespace ValdeNor.Menu
{
	public enum PopupSideMenuEvent
	{
		Rename,
		ChangeTitle,
		Policy,
		Inquiry
	}
}
