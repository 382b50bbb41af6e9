/*
 * Requires transactionId and methodName on every request, from a header or the query string. When
 * either is missing, it answers 400 with E_BAD_PARAMETER and the error list. For a valid request
 * the body is logged first. The response is then captured in a memory stream while later
 * middleware runs, logged at a level chosen from the status code, and copied to the real response
 * stream.
 */
using System;
using System.Collections.Immutable;
using System.IO;
using System.Threading.Tasks;
using Fdi.DeviceAccess;
using Fdi.Frame;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;

namespace Fdi.Ui.Web.Backend.Middleware
{
    public class LoggingMiddleware : IMiddleware
    {
        private const Frame.TraceEventTypes DefaultTraceEventType = Frame.TraceEventTypes.Verbose;

        private readonly ITrace _trace;

        public LoggingMiddleware(ITrace trace)
        {
            _trace = trace ?? throw new ArgumentNullException(nameof(trace));
        }

        public async Task InvokeAsync(HttpContext context, RequestDelegate next)
        {
            var transactionId = context.Request
                .GetHeaderOrQueryValue(
                    "transactionId"
                );

            var methodName = context.Request
                .GetHeaderOrQueryValue(
                    "methodName"
                );

            var errors = ValidateRequest(
                transactionId,
                methodName
            );

            // Validation errors end the request here, so no later middleware runs.
            if (errors.Count > 0)
            {
                await WriteErrorResponseAsync(context, errors);
                return;
            }

            // Buffering makes the body seekable, so logging can read it and the Seek below can
            // return it to the start for the next handler.
            context.Request.EnableBuffering();
            
            await LogRequestAsync(context, transactionId, methodName);
            
            context.Request.Body.Seek(0, SeekOrigin.Begin);

            // The finally restores the original stream even if next throws, so outer middleware
            // does not write to the disposed memory stream.
            var originalBody = context.Response.Body;
            try
            {
                using (var temporaryStream = new MemoryStream())
                {
                    context.Response.Body = temporaryStream;

                    await next(context);

                    // Logging must come before the copy, because ReadFromStreamAsync reads to the
                    // end and leaves the stream there; the Seek below rewinds it again for the
                    // copy.
                    await LogResponseAsync(context, transactionId, methodName);

                    temporaryStream.Seek(0, SeekOrigin.Begin);
                    await temporaryStream.CopyToAsync(originalBody);
                }
            }
            finally
            {
                context.Response.Body = originalBody;
            }
        }

        private async Task WriteErrorResponseAsync(HttpContext context, IImmutableList<string> errors)
        {
            context.Response.StatusCode = 400;
            var response = new
            {
                state = StatusCode.E_BAD_PARAMETER,
                errors
            };

            foreach (var error in errors)
            {
                _trace.TraceEvent(
                    Frame.TraceEventTypes.Verbose,
                    nameof(HttpRequest),
                    error
                );
            }

            var responseAsString = JsonConvert.SerializeObject(response);
            await context.Response.WriteAsync(responseAsString);
        }

        /// <summary>
        /// Example: 200 and 399 map to Verbose, 404 to Warning, 500 and above to Error.
        /// </summary>
        private static Frame.TraceEventTypes EventTypeFromStatusCode(int statusCode)
        {
            if (statusCode < 400)
            {
                return Frame.TraceEventTypes.Verbose;
            }

            if (statusCode < 500)
            {
                return Frame.TraceEventTypes.Warning;
            }

            return Frame.TraceEventTypes.Error;
        }

        /// <summary>
        /// leaveOpen stops disposing the reader from closing the request or response stream, which
        /// later steps still use.
        /// </summary>
        private static StreamReader NewLeaveOpenStreamReader(Stream stream)
        {
            return new StreamReader(stream, System.Text.Encoding.UTF8, detectEncodingFromByteOrderMarks: false,
                bufferSize: 1024, leaveOpen: true);
        }

        private static async Task<string> ReadFromStreamAsync(Stream stream)
        {
            stream.Seek(0, SeekOrigin.Begin);

            using (var reader = NewLeaveOpenStreamReader(stream))
            {
                return await reader.ReadToEndAsync();
            }
        }

        private async Task LogRequestAsync(HttpContext context, string transactionId, string methodName)
        {
            var requestContent = await ReadFromStreamAsync(context.Request.Body);
            _trace.TraceData(
                Frame.TraceEventTypes.Verbose,
                nameof(HttpRequest),
                $"TransactionId: {transactionId}, MethodName: {methodName}", requestContent
            );
        }

        private async Task LogResponseAsync(HttpContext context, string transactionId, string methodName)
        {
            var stream = context.Response.Body;

            // WebSocket requests skip response body logging.
            if (!context.WebSockets.IsWebSocketRequest)
            {
                var responseContent = await ReadFromStreamAsync(stream);

                _trace.TraceData(
                    EventTypeFromStatusCode(context.Response.StatusCode),
                    nameof(HttpResponse),
                    $"TransactionId: {transactionId}, MethodName: {methodName}", responseContent
                );
            }
        }

        /// <summary>
        /// Both messages are collected when both values are missing, so the client sees every
        /// problem in one reply.
        /// </summary>
        private IImmutableList<string> ValidateRequest(string transactionId, string methodName)
        {
            var errors = ImmutableList<string>.Empty;
            if (string.IsNullOrEmpty(transactionId))
            {
                errors = errors.Add("transactionId is required.");
            }

            if (string.IsNullOrEmpty(methodName))
            {
                errors = errors.Add("methodName is required.");
            }

            return errors;
        }
    }
}
