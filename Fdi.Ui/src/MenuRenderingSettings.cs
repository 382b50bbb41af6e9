using Fdi.Ui.DataModel;
using System.Collections.ObjectModel;

namespace Fdi.Ui
{
	/// <summary>
	/// Provides information
	/// </summary>
	public class MenuRenderingSettings
	{
		/// <summary>
		/// Instances are built only inside this assembly; the two dictionaries are stored as given,
		/// so the lookups a caller sees are read-only views.
		/// </summary>
		internal MenuRenderingSettings(MenuStyleT displayedStyle, MenuStyleT childLayoutStyle,
					ReadOnlyDictionary<MenuStyleT, RenderingOption> childMenusRenderingSettings, 
					ReadOnlyDictionary<ContentType, RenderingOption> childContentRenderingSettings)
		{
			DefaultStyleOfChildMenu = displayedStyle;
			DefaultStyleOfEmptyChildMenu =  childLayoutStyle;
			// Menu styles and content types missing from these dictionaries have no rendering
			// option here; callers must handle a failed lookup.
			ChildMenuRenderingOptions = childMenusRenderingSettings;
			ChildContentRenderingOptions = childContentRenderingSettings;
		}

		/// <summary>
		/// Gets the default rendering style of a child menu
		/// </summary>
		public MenuStyleT DefaultStyleOfChildMenu { get; }

		/// <summary>
		/// Gets the default rendering style of a child menu that does not have any children items.
		/// </summary>
		public MenuStyleT DefaultStyleOfEmptyChildMenu { get; }

		/// <summary>
		/// Gets a dictionary that determines the renderring option of a child menu. 
		/// </summary>
		public ReadOnlyDictionary<MenuStyleT, RenderingOption> ChildMenuRenderingOptions { get; }

		/// <summary>
		/// Gets a dictionary that determines the renderring option of a child content.
		/// </summary>
		public ReadOnlyDictionary<ContentType, RenderingOption> ChildContentRenderingOptions { get; }
	}
}
