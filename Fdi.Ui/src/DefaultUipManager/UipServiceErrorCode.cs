/*
 * Fault detail codes declared by BeginInitialize in IUipServiceContract.
 */
namespace Fdi.Ui.DefaultUipManager
{
	public enum UipServiceErrorCode
	{
		UipHostProcessStartupTimeout,
		UipOpeningAborted,
		UipInUnexpectedStateException,
		FailedToCreateUipHostWindow,
		FailedToLoadUipAssembly,
		UipObjectNotFoundInAssembly,
		FailedToShowUip,
		UipServiceCallbackOperationInvocationNotAllowed,
		UipDoomed,
		UipHtmlFilePathIsEmptyOrNotSpecified,
		
		/// <summary>
		/// Has value 10, so inserting a code above it shifts its number.
		/// </summary>
		UnknownUipServiceError
	}
}
