/*
 * Layout choices numbered 0 to 2; an unassigned LayoutType reads as Default.
 */
namespace Fdi.Ui
{
	public enum LayoutType
	{
		Default = 0,
		COLUMNWIDTH_EQUAL = 1,
		COLUMNWIDTH_OPTIMIZED = 2,
	}
}
