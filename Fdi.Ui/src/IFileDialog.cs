namespace Fdi.Ui
{
	/// <summary>Represents a platform-agnostic file dialog</summary>
	public interface IFileDialog
	{
        /// <summary>
        /// Shows the dialog.
        /// </summary>
		System.Nullable<bool> ShowDialog();

        /// <summary>
		/// Gets the fully qualified name of an existing selected file.
		/// </summary>
		/// <value>A string that represents the fully qualified path and file name.</value>
		string FullyQualifiedFileName { get;}

        /// <summary>
		/// Gets the index of the filter selected by the user.
		/// </summary>
		/// <value>The index of the selected filter.</value>
        int SelectedFilterIndex { get;}
	}
}
