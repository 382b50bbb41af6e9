namespace Fdi.Ui
{
	/// <summary>
	/// Provides the edit context for a new window or dialog
	/// </summary>
	/// <param name="parentEditContext">the edit context of the invoking window</param>
	/// <param name="targetIsDialog">true if the new edit context is for a dialog; otherwise false</param>
	/// <returns>The edit context for the new window or dialog</returns>
	public delegate IEditContext EditContextProvider(IEditContext parentEditContext, bool targetIsDialog);
}
