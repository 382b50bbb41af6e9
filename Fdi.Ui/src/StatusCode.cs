/*
 * None is 0, so an uninitialized StatusCode reads as None, not as a failure.
 */
namespace Fdi.Ui
{
	public enum StatusCode
	{
		None = 0,
		FailedToAcquireLock = 1,
		PreparingModification = 2,
		PreparingModificationFailed = 3,
		CompletingModification = 4,
		CompletingModificationFailed = 5,
		WritingParameterToServerFailed = 6,
	}
}
