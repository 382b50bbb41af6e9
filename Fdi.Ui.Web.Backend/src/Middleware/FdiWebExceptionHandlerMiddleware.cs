/*
 * Wraps the rest of the pipeline and turns any exception it throws into a JSON body {state} with
 * an HTTP status. FdiWebExceptionBase supplies both codes, and any other exception maps to E_FAIL
 * and 500. Every exception is traced in full first. If the response has already started, the
 * exception is rethrown instead of being answered.
 */
using System;
using System.Threading.Tasks;
using Fdi.DeviceAccess;
using Fdi.Frame;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;

namespace Fdi.Ui.Web.Backend.Middleware
{
    internal class FdiWebExceptionHandlerMiddleware
    {
        private readonly RequestDelegate _next;

        private readonly ITrace _uipHostTrace;

        public FdiWebExceptionHandlerMiddleware(RequestDelegate next, ITrace uipHostTrace)
        {
            _next = next ?? throw new ArgumentNullException(nameof(next));
            _uipHostTrace = uipHostTrace ?? throw new ArgumentNullException(nameof(uipHostTrace));
        }

        public async Task Invoke(HttpContext context)
        {
            try
            {
                await _next(context);
            }
            catch (FdiWebExceptionBase fdiWebException)
            {
                await HandleError(context, fdiWebException, fdiWebException.StatusCode,
                    fdiWebException.HttpStatusCode);
            }
            catch (Exception exception)
            {
                await HandleError(context, exception, StatusCode.E_FAIL, 500);
            }
        }

        private async Task HandleError(HttpContext context, Exception exception, StatusCode fdiStatusCode, int httpStatusCode)
        {
            var exceptionMessage = exception.ToString();
            _uipHostTrace.TraceEvent(TraceEventTypes.Error, GetType().Name, exceptionMessage);
            // Once the response has started, its status and content type can no longer be changed,
            // so the exception goes back up the pipeline, after a break when a debugger is
            // attached.
            if (context.Response.HasStarted)
            {
                _uipHostTrace.TraceEvent(TraceEventTypes.Error, GetType().Name,
                    $"The response has already started, the '{GetType().Name}' middleware will not be executed.");

                if (System.Diagnostics.Debugger.IsAttached)
                    // Break here if a debugger is attached
                    System.Diagnostics.Debugger.Break();

                throw exception;
            }

            // Clear discards headers and any buffered body written before the failure, so the JSON
            // error body replaces them.
            context.Response.Clear();
            context.Response.StatusCode = httpStatusCode;
            context.Response.ContentType = "application/json";

            var serializedFailureResponse = JsonConvert.SerializeObject(new
                {state = fdiStatusCode});
            await context.Response.WriteAsync(serializedFailureResponse);
        }
    }
}
