/*
 * Gates requests on a transactionId from a header or the query string. A request continues only if
 * the id is non-empty and Remove on the web request id collection returns true for it. Development
 * and UnitTest environments let every request through. Any other request gets a warning trace and
 * a 400 JSON reply with E_BAD_PARAMETER and the reason.
 */
using System.Threading.Tasks;
using Fdi.DeviceAccess;
using Fdi.Frame;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;

namespace Fdi.Ui.Web.Backend.Middleware
{
    public class SecurityMiddleware
    {
        private readonly RequestDelegate _next;
        private readonly ITrace _trace;
        private readonly IWebRequestIdCollection _webRequestIdCollection;
        private readonly IHostingEnvironment _environment;

        public SecurityMiddleware(ITrace trace, IWebRequestIdCollection webRequestIdCollection,
            IHostingEnvironment environment, RequestDelegate next)
        {
            _trace = trace;
            _webRequestIdCollection = webRequestIdCollection;
            _environment = environment;
            _next = next;
        }

        public async Task InvokeAsync(HttpContext context)
        {
            var transactionId = context.Request.GetHeaderOrQueryValue("transactionId");

            // Remove runs before the environment check, so it is called for every non-empty id
            // even in Development or UnitTest.
            if (!string.IsNullOrEmpty(transactionId) && _webRequestIdCollection.Remove(transactionId))
            {
                await _next(context);
            }
            else if (_environment.IsDevelopment() || _environment.EnvironmentName == "UnitTest")
            {
                await _next(context);
            }
            else
            {
                // The message distinguishes a missing id from one that Remove rejected.
                var errorMessage = string.IsNullOrEmpty(transactionId)
                    ? "transactionId not set."
                    : "transactionId invalid.";

                _trace.TraceEvent(TraceEventTypes.Warning, nameof(HttpRequest), errorMessage);

                var errorResponse = JsonConvert.SerializeObject(new
                {
                    state = StatusCode.E_BAD_PARAMETER,
                    error = errorMessage
                });

                context.Response.StatusCode = 400;
                await context.Response.WriteAsync(errorResponse);
            }
        }
    }
}
