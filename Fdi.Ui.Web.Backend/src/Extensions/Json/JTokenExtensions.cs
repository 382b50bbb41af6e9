/*
 * Null-tolerant helpers for reading optional JSON tokens.
 */
using Newtonsoft.Json.Linq;

namespace Fdi.Ui.Web.Backend.Extensions.Json
{
    public static class JTokenExtensions
    {
        /// <summary>
        /// Null references, JSON null, empty strings, empty arrays and empty objects count as
        /// empty; 0, false and a string of spaces do not.
        /// </summary>
        public static bool IsNullOrEmpty(this JToken jToken)
        {
            return (jToken == null) ||
                   (jToken.Type == JTokenType.Array && !jToken.HasValues) ||
                   (jToken.Type == JTokenType.Object && !jToken.HasValues) ||
                   (jToken.Type == JTokenType.String && jToken.ToString() == string.Empty) ||
                   (jToken.Type == JTokenType.Null);
        }

        /// <summary>
        /// Returns default(T) for empty tokens, so a missing bool reads as false.
        /// </summary>
        public static T GetValue<T>(this JToken jToken)
        {
            if (jToken.IsNullOrEmpty())
            {
                return default;
            }

            return jToken.Value<T>();
        }
    }
}
