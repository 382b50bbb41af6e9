/*
 * Reads a value by key from headers first, then the query string; null if neither has it.
 */
using System.Linq;
using Microsoft.AspNetCore.Http;

namespace Fdi.Ui.Web.Backend.Middleware
{
    internal static class HttpRequestExtensions
    {
        public static string GetHeaderOrQueryValue(this HttpRequest request, string key)
        {
            return request.Headers[key].FirstOrDefault() ?? request.Query[key].FirstOrDefault();
        }
    }
}
