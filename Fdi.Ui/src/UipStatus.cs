/*
 * None is 0, so an unassigned UipStatus reads as None.
 */
namespace Fdi.Ui
{
	public enum UipStatus
	{
		None = 0,
		Created = 1,
		Operational = 2,
		Deactivating = 3,
		Deactivated = 4,
		Disposed = 5,
	}
}
