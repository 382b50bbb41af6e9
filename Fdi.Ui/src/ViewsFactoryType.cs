/*
 * Two view factory kinds; an unassigned field holds the first, value 0.
 */
namespace Fdi.Ui
{
	public enum ViewsFactoryType
	{
		GRAPECITY = 0,
		SYNCFUSION = 1,
	}
}
