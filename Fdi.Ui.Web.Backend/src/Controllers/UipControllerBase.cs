/*
 * Turns the outcome of controller actions into uniform HTTP responses. Derived controllers wrap
 * each action body in HandleErrors, which first rejects requests whose model binding failed and
 * otherwise runs the body and returns its result. Thrown exceptions are caught: a cancellation
 * maps straight to BadRequestCancelledByRequest, and any other exception goes through
 * ConvertException to a device access status code. Either way a 500 response carrying a
 * FailureResponse with that state is returned. Every failure is traced through the injected trace
 * service, under a classification built from the runtime controller type name and the request
 * path. GoodResult is a single static instance that derived controllers return on success.
 */
using Fdi.DeviceAccess;
using Fdi.Ui.Web.Backend.Models;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Fdi.Ui.Web.Backend.Controllers
{
 /// <summary>
 /// The base class for UIP controllers.
 /// </summary>
 public abstract class UipControllerBase : Controller
 {
  #region Fields
  /// <summary>
  /// Trace sink used by every failure path in this class; it is set once in the constructor.
  /// </summary>
  private readonly Frame.ITrace _uipHostTrace;
  /// <summary>
  /// The good result, i.e. an OK response carrying the good status code.
  /// </summary>
  public static IActionResult GoodResult { get; } = new OkObjectResult(new DataWithErrorInfo<StatusCode>(DeviceAccess.StatusCode.Good));
  #endregion Fields
  #region Constructor
  /// <summary>
  /// Initializes a new instance of the <see cref="UipControllerBase"/> class.
  /// </summary>
  /// <param name="uipHostTrace">The UIP trace service.</param>
  public UipControllerBase(Frame.ITrace uipHostTrace) => _uipHostTrace = uipHostTrace;
  #endregion Constructor
  #region Protected Methods
  /// <summary>
  /// Handles the errors.
  /// </summary>
  /// <param name="func">The function.</param>
  /// <returns>The action result.</returns>
  protected IActionResult HandleErrors(Func<IActionResult> func)
  {
   try
   {
    // Validation is checked before func runs, so an action body bound from an invalid request is
    // never invoked; for example, a malformed JSON body yields 400 without calling any service.
    if (!ModelState.IsValid)
    {
     return CreateInvalidModelStateErrorResult(ModelState);
    }

    return func.Invoke();
   }
   catch (OperationCanceledException oce)
   {
    // This handler comes before the general one because catch clauses are tried in order;
    // otherwise a cancellation would be mapped through ConvertException instead.
    return CreateErrorResult(DeviceAccess.StatusCode.BadRequestCancelledByRequest, oce);
   }
   catch (Exception e)
   {
    var state = ConvertException(e);
    return CreateErrorResult(state, e);
   }
  }
  /// <summary>
  /// Handles the errors.
  /// </summary>
  /// <param name="func">The function.</param>
  /// <returns>The action result.</returns>
  protected async Task<IActionResult> HandleErrors(Func<Task<IActionResult>> func)
  {
   try
   {
    if (!ModelState.IsValid)
    {
     return CreateInvalidModelStateErrorResult(ModelState);
    }

    // Awaiting inside the try makes exceptions from the asynchronous body land in these catch
    // blocks; returning the task unawaited would let them escape.
    return await func.Invoke();
   }
   catch (OperationCanceledException oce)
   {
    return CreateErrorResult(DeviceAccess.StatusCode.BadRequestCancelledByRequest, oce);
   }
   catch (Exception e)
   {
    var state = ConvertException(e);
    return CreateErrorResult(state, e);
   }
  }
  #endregion Protected Methods
  #region Private Methods
  /// <summary>
  /// Every exception path ends here with HTTP 500 whatever the state, so the state in the body is
  /// what tells the client the cause.
  /// </summary>
  private IActionResult CreateErrorResult(StatusCode state, Exception exception)
  {
   var response = new FailureResponse();
   response.State = state;
   const int httpStatusCode = 500;

   var sb = new StringBuilder();
   // The enum format "x" writes the underlying value as hexadecimal digits without a prefix.
   sb.AppendLine("DeviceAccess.StatusCode = " + state.ToString("x"));
   sb.AppendLine("HttpStatusCode = " + httpStatusCode);
   sb.AppendLine("Exception = " + exception.ToString());

   // GetType returns the derived controller, so a failure in LockServicesController on path
   // /uip/accesscontrol/lockservices/init is classified as
   // "LockServicesController./uip/accesscontrol/lockservices/init".
   _uipHostTrace.TraceEvent(Frame.TraceEventTypes.Error, string.Format("{0}.{1}", GetType().Name, Request.Path),
				 "Details:" + sb.ToString());
   var ret = new ObjectResult(response) { StatusCode = httpStatusCode };
   return ret;
  }
  /// <summary>
  /// Tracing sits in its own try so that a failure while formatting model errors still leaves a
  /// trace and the 400 response is still returned.
  /// </summary>
  private IActionResult CreateInvalidModelStateErrorResult(ModelStateDictionary modelState)
  {
   try
   {
    var errorText = GetModelErrorsAsString(modelState);
    _uipHostTrace.TraceEvent(Frame.TraceEventTypes.Error, string.Format("{0}.{1}", GetType().Name, Request.Path),
                                    "Invalid web request. ModelState is invalid. Error(s) in detail see next line(s): "
                                    + System.Environment.NewLine + " " + errorText);
   }
   catch (Exception)
   {
    // The fallback writes two entries, at Error and at Critical level, both without the error
    // details.
    _uipHostTrace.TraceEvent(Frame.TraceEventTypes.Error, string.Format("{0}.{1}", GetType().Name, Request.Path),
				  "Invalid web request. ModelState is invalid.");
    _uipHostTrace.TraceEvent(Frame.TraceEventTypes.Critical, string.Format("{0}.{1}", GetType().Name, Request.Path),
				  "Invalid web request. ModelState is invalid.");
   }

   // An invalid model gets 400 with state Bad, distinct from the 500 used for exceptions.
   var ret = new ObjectResult(new FailureResponse
   {
    State = DeviceAccess.StatusCode.Bad
   })
   { StatusCode = StatusCodes.Status400BadRequest };
   return ret;
  }
  private string GetModelErrorsAsString(ModelStateDictionary modelState)
  {
   // Only keys with at least one error are kept; with none, the result is an empty string.
   var errors = modelState.Where(e => e.Value.Errors.Count > 0).ToArray();

   var ret = new StringBuilder();
   if (errors.Any())
   {
    foreach (var error in errors)
    {
     // For each key this writes "Key:", then for each of its errors a message line, an exception
     // line (empty text when the error has no exception) and a blank line.
     ret.AppendLine(error.Key + ":");
     foreach (var modelError in error.Value.Errors)
     {
      ret.AppendLine("-> Message: " + modelError.ErrorMessage);
      ret.AppendLine(string.Format("-> Exception: {0}", modelError?.Exception));
      ret.AppendLine();
     }
    }
   }

   return ret.ToString();
  }
  /// <summary>
  /// The first matching case wins, so a type deriving from one listed earlier would get the earlier
  /// code; several types share a code, such as both already-opened exceptions mapping to
  /// BadTooManyOperations.
  /// </summary>
  private static StatusCode ConvertException(Exception exception)
  {
   switch (exception)
   {
    case Fdi.FdiAccessDeniedException fdiAccessDeniedException:
     return DeviceAccess.StatusCode.BadUserAccessDenied;

    case Fdi.FdiAlreadyLockedException fdiAlreadyLockedException:
     return unchecked((StatusCode)0x80290000);

    case Fdi.FdiAlreadyOpenedModalException fdiAlreadyOpenedModalException:
     return DeviceAccess.StatusCode.BadTooManyOperations;

    case Fdi.FdiAlreadyOpenedNonModalException fdiAlreadyOpenedNonModalException:
     return DeviceAccess.StatusCode.BadTooManyOperations;

    case Fdi.FdiCannotCloseUiException fdiCannotCloseUiException:
     return DeviceAccess.StatusCode.BadInvalidState;

    case Fdi.FdiInvalidArgumentsException fdiInvalidArgumentsException:
     return DeviceAccess.StatusCode.BadOutOfRange;

    case Fdi.FdiInvalidNodeException fdiInvalidNodeException:
     return DeviceAccess.StatusCode.BadNodeIdInvalid;

    case Fdi.FdiInvalidStateException fdiInvalidStateException:
     return DeviceAccess.StatusCode.BadInvalidState;

    case Fdi.FdiInvalidSubscriptionIdException fdiInvalidSubscriptionIdException:
     return DeviceAccess.StatusCode.BadSubscriptionIdInvalid;

    case Fdi.FdiIOException fdiIOException:
     return DeviceAccess.StatusCode.BadUnexpectedError;

    case Fdi.FdiLockRequiredException fdiLockRequiredException:
     return DeviceAccess.StatusCode.BadUnexpectedError;

    case Fdi.FdiMaxAgeInvalidException fdiMaxAgeInvalidException:
     return DeviceAccess.StatusCode.BadMaxAgeInvalid;

    case Fdi.FdiNothingToDoException fdiNothingToDoException:
     return DeviceAccess.StatusCode.BadNothingToDo;

    case Fdi.FdiNotSupportedException fdiNotSupportedException:
     return DeviceAccess.StatusCode.BadNotSupported;

    case Fdi.FdiOutOfMemoryException fdiOutOfMemoryException:
     return DeviceAccess.StatusCode.BadUnexpectedError;

    case Fdi.FdiRequestCancelledException fdiRequestCancelledException:
     return DeviceAccess.StatusCode.BadRequestCancelledByRequest;

    case Fdi.FdiServiceResultException fdiServiceResultException:
     return DeviceAccess.StatusCode.BadOutOfService;

    case Fdi.FdiTimeoutException fdiTimeoutException:
     return DeviceAccess.StatusCode.BadRequestTimeout;

    case Fdi.FdiTooManyOperationsException fdiTooManyOperationsException:
     return DeviceAccess.StatusCode.BadTooManyOperations;

    case Fdi.FdiTooManySubscriptionsException fdiTooManySubscriptionsException:
     return DeviceAccess.StatusCode.BadTooManySubscriptions;

    case Fdi.FdiUnexpectedErrorException fdiUnexpectedErrorException:
     return DeviceAccess.StatusCode.BadUnexpectedError;

    default:
     // Any unlisted exception, such as a NullReferenceException, yields Uncertain rather than a
     // Bad code, and is still sent with HTTP 500.
     return DeviceAccess.StatusCode.Uncertain;
   }
  }
  #endregion Private Methods
 }
}
