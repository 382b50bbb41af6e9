namespace Fdi.Ui.ViewModel
{
	/// <summary>
	/// What clicking an image does, from the link element of the UID ImageT.
	/// </summary>
	public enum ImageLinkType
	{
		None,
		Window,
		Dialog,
		Action,
		Plugin,
	}
}
