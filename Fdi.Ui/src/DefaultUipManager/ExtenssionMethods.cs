/*
 * Translates between the engine-side UiEngineErrorCode values and the UipServiceErrorCode values
 * carried in WCF faults, in both directions. ToUipServiceErrorCode reads the numeric ErrorCode of
 * an exception so it can be sent, and ToUiEngineException turns a received code back into a new
 * UiEngineException. The two switches cover the same eleven codes as inverse pairs, so a listed
 * code survives a round trip unchanged. Any other value falls back to UipDoomed on either side.
 */
using System.ServiceModel;

namespace Fdi.Ui.DefaultUipManager
{
    internal static class ExtenssionMethods
    {
        /// <summary>
        /// Converts UiEngine exception to FaultException wcf contract
        /// </summary>
        /// <param name="uiEngineException">The client exception object.</param>
        /// <returns><see cref="UipServiceErrorCode"/> that can be transferred over wcf.</returns>
        public static UipServiceErrorCode ToUipServiceErrorCode(this UiEngineException uiEngineException)
        {
            // ErrorCode is cast to UiEngineErrorCode, so a numeric value with no matching case
            // falls through the switch to the fallback below instead of throwing.
            switch ((UiEngineErrorCode)uiEngineException.ErrorCode)
            {
                case UiEngineErrorCode.UipHostProcessStartupTimeout:
                    return UipServiceErrorCode.UipHostProcessStartupTimeout;
                case UiEngineErrorCode.UipOpeningAborted:
                    return UipServiceErrorCode.UipOpeningAborted;
                case UiEngineErrorCode.UipInUnexpectedState:
                    // The names in this pair differ only by their suffix. ToUiEngineException maps
                    // UipInUnexpectedStateException back to UipInUnexpectedState, which keeps the
                    // round trip exact.
                    return UipServiceErrorCode.UipInUnexpectedStateException;
                case UiEngineErrorCode.FailedToLoadUipAssembly:
                    return UipServiceErrorCode.FailedToLoadUipAssembly;
                case UiEngineErrorCode.UipObjectNotFoundInAssembly:
                    return UipServiceErrorCode.UipObjectNotFoundInAssembly;
                case UiEngineErrorCode.FailedToShowUip:
                    return UipServiceErrorCode.FailedToShowUip;
                case UiEngineErrorCode.UipDoomed:
                    return UipServiceErrorCode.UipDoomed;
                case UiEngineErrorCode.UipServiceCallbackOperationInvocationNotAllowed:
                    return UipServiceErrorCode.UipServiceCallbackOperationInvocationNotAllowed;
                case UiEngineErrorCode.CreateUipHostWindowFailure:
                    // The names in this pair also differ, and the reverse mapping restores
                    // CreateUipHostWindowFailure.
                    return UipServiceErrorCode.FailedToCreateUipHostWindow;
                case UiEngineErrorCode.UipHtmlFilePathIsEmptyOrNotSpecified:
                    return UipServiceErrorCode.UipHtmlFilePathIsEmptyOrNotSpecified;
                case UiEngineErrorCode.UnknownUipServiceError:
                    return UipServiceErrorCode.UnknownUipServiceError;
            }

            // Fallback for any value outside the eleven cases; such an error is reported over WCF
            // as UipDoomed.
            return UipServiceErrorCode.UipDoomed;
        }

        /// <summary>
        /// Converts FaultException to UiEngine equivalent exception.
        /// </summary>
        /// <param name="uipServiceErrorCode">FaultException object received over wcf connection.</param>
        /// <returns></returns>
        public static UiEngineException ToUiEngineException(this UipServiceErrorCode uipServiceErrorCode)
        {
            // Each case builds a fresh exception, so the caller can throw the returned object
            // directly, as FaultHandledUipServiceCallbackProxy does with the Detail of a caught
            // fault.
            switch (uipServiceErrorCode)
            {
                case UipServiceErrorCode.UipHostProcessStartupTimeout:
                    return new UiEngineException(UiEngineErrorCode.UipHostProcessStartupTimeout);
                case UipServiceErrorCode.UipOpeningAborted:
                    return new UiEngineException(UiEngineErrorCode.UipOpeningAborted);
                case UipServiceErrorCode.UipInUnexpectedStateException:
                    return new UiEngineException(UiEngineErrorCode.UipInUnexpectedState);
                case UipServiceErrorCode.FailedToLoadUipAssembly:
                    return new UiEngineException(UiEngineErrorCode.FailedToLoadUipAssembly);
                case UipServiceErrorCode.UipObjectNotFoundInAssembly:
                    return new UiEngineException(UiEngineErrorCode.UipObjectNotFoundInAssembly);
                case UipServiceErrorCode.FailedToShowUip:
                    return new UiEngineException(UiEngineErrorCode.FailedToShowUip);
                case UipServiceErrorCode.UipDoomed:
                    return new UiEngineException(UiEngineErrorCode.UipDoomed);
                case UipServiceErrorCode.UipServiceCallbackOperationInvocationNotAllowed:
                    return new UiEngineException(UiEngineErrorCode.UipServiceCallbackOperationInvocationNotAllowed);
                case UipServiceErrorCode.FailedToCreateUipHostWindow:
                    return new UiEngineException(UiEngineErrorCode.CreateUipHostWindowFailure);
                case UipServiceErrorCode.UipHtmlFilePathIsEmptyOrNotSpecified:
                    return new UiEngineException(UiEngineErrorCode.UipHtmlFilePathIsEmptyOrNotSpecified);
                case UipServiceErrorCode.UnknownUipServiceError:
                    return new UiEngineException(UiEngineErrorCode.UnknownUipServiceError);
            }

            // An unrecognised service code becomes a UipDoomed engine exception, mirroring the
            // fallback of ToUipServiceErrorCode.
            return new UiEngineException(UiEngineErrorCode.UipDoomed);
        }
    }
}
