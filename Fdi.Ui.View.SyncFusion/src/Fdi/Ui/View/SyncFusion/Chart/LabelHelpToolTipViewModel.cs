namespace Fdi.Ui.View.SyncFusion.Chart
{
	/// <summary>
	/// A helper class to show the label and it's help text.
	/// </summary>
	internal class LabelHelpToolTipViewModel
	{
		private readonly string _label;
		private readonly string _help;

		/// <summary>
		/// Initializes a new instance of the <see cref="LabelHelpToolTipViewModel" /> class.
		/// </summary>
		/// <param name="label">The label.</param>
		/// <param name="help">The help.</param>
		public LabelHelpToolTipViewModel(string label, string help)
		{
			this._label = label;
			this._help = help;
		}

		/// <summary>
		/// Label and help are fixed at construction; no change notification is ever raised for
		/// them.
		/// </summary>
		public string Label { get { return this._label; } }

		public string Help { get { return this._help; } }
	}
}
