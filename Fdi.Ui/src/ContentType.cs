namespace Fdi.Ui
{
	/// <summary>
	/// Represents the type of a UID element
	/// </summary>
	public enum ContentType
	{
		// VariableIdentifier
		/// <summary>
		/// An element corresponding to a variable
		/// </summary>
		Variable,
		
		// GraphReference
		/// <summary>
		/// An element a Chart 
		/// </summary>
		Chart,
		
		// GraphReference
		/// <summary>
		/// An element for a Graph
		/// </summary>
		Graph,
		
		// GridIdentifier
		/// <summary>
		/// An element for a Grid 
		/// </summary>
		Grid,
		
		// ImageIdentifier
		/// <summary>
		/// An element for an Image
		/// </summary>
		Image,
		
		// MethodIdentifier
		/// <summary>
		/// An element for a Method
		/// </summary>
		Method,
		
		// PluginIdentifier
		/// <summary>
		/// An element for a Plugin
		/// </summary>
		Plugin,
		
		// String
		/// <summary>
		/// An element for non-referenced text
		/// </summary>
		StaticText,

		/// <summary>
		/// An element of layout orientation
		/// </summary>
		Rowbreak,

		/// <summary>
		/// An element of layout orientation
		/// </summary>
		Columnbreak
	}
}
