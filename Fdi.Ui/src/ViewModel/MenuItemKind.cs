namespace Fdi.Ui.ViewModel
{
	/// <summary>
	/// What selecting a menu item does: show a menu, open a window or dialog, run an action, or
	/// show a group of parameters.
	/// </summary>
	public enum MenuItemKind
	{
		Menu,
		Window,
		Dialog,
		Action,
		ParameterGroup,
	}
}
