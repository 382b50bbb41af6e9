namespace Fdi.Ui.ViewModel
{
	/// <summary>
	/// Presentation context associated with <see cref="IUidLayoutViewModel"/>.
	/// </summary>
	public sealed class UidLayoutContext
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="UidLayoutContext"/> class.
		/// </summary>
		public UidLayoutContext(int groupNesting, bool isModal, bool isPage, bool isTable, bool isMethodUi)
		{
			// The values are stored without checks and cannot change afterwards. A new context is
			// needed for a different nesting level or mode.
			GroupNesting = groupNesting;
			IsModal = isModal;
			IsPage = isPage;
			IsTable = isTable;
			IsMethodUi = isMethodUi;
		}

		/// <summary>
		/// Gets the group nesting level.
		/// </summary>
		public int GroupNesting { get; }

		/// <summary>
		/// Gets a value indicating whether to display the layout in modal mode.
		/// </summary>
		public bool IsModal { get; }

		/// <summary>
		/// Gets a value indicating whether to display the layout as a Page (Window).
		/// </summary>
		public bool IsPage { get; }

		/// <summary>
        /// Gets a value indicating whether to display the layout as a Table (DataGrid).
        /// </summary>
        public bool IsTable { get; }

        /// <summary>
        /// Gets a value indicating whether to display the layout as a MethodUi.
        /// </summary>
        public bool IsMethodUi { get; }
    }
}
