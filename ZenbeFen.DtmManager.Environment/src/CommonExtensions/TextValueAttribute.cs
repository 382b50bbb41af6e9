using System;

namespace ZenbeFen.DtmManager.Environment.CommonExtensions
{
	/// <summary>
	/// Description Attribute for enums
	/// </summary>
	[AttributeUsage( AttributeTargets.Field, Inherited = false, AllowMultiple = false )]
	public sealed class TextValueAttribute : Attribute
	{
		/// <summary>
		/// Set once in the constructor; AllowMultiple = false keeps one text per field, so the text
		/// lookups find at most one.
		/// </summary>
		private readonly string _Text;

		/// <summary>
		/// Creates instance of <see cref="TextValueAttribute"/>
		/// </summary>
		/// <param name="text">Display value of enumerated value.</param>
		public TextValueAttribute( string text )
		{
			_Text = text;
		}

		/// <summary>
		/// The text value of enumeration item.
		/// </summary>
		public string Text => _Text;
	}
}
