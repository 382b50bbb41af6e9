namespace Fdi.Ui.ViewModel
{
	/// <summary>
	/// Item of <see cref="IInputOptionViewModel.Options"/>.
	/// </summary>
	public sealed class VariantOptionItem
	{
		private readonly string _label;
		private readonly string _help;
		private readonly object _value;

		/// <summary>
		/// Only code in this assembly can create items. Value is stored as given and may be any
		/// object, including null.
		/// </summary>
		internal VariantOptionItem(string label, string help, object value)
		{
			_label = label;
			_help = help;
			_value = value;
		}

		/// <summary>
		/// Gets the label that should be displayed to the user.
		/// </summary>
		public string Label => _label;

		/// <summary>
		/// Gets help associated with the enumeration.
		/// </summary>
		public string Help => _help;

		/// <summary>
		/// Gets the value. It could be integer, Label or a string.
		/// </summary>
		public object Value => _value;
	}
}
