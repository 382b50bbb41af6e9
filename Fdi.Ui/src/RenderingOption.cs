/*
 * Allowed is 0, so an unassigned RenderingOption reads as Allowed, not Default.
 */
namespace Fdi.Ui
{
	public enum RenderingOption
	{
		Allowed = 0,
		Default = 1,
		LinkToDisplayOnModalWindow = 2,
		LinkToDisplayOnModelessWindow = 3,
		DefaultWhenParentInWindowElseLinkToDisplayOnModelessWindow = 4,
		None = 5,
	}
}
