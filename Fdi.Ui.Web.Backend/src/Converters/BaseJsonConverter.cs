/*
 * Abstract base for the converters here, adding one helper that turns a JSON number array into a
 * byte array.
 */
using System;
using System.Linq;
using Fdi.Ui.Web.Backend.Extensions.Json;
using Fdi.Ui.Web.Backend.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Fdi.Ui.Web.Backend.Converters
{
    internal abstract class BaseJsonConverter : JsonConverter
    {
        /// <summary>
        /// Returns null, not an empty array, for a null or empty token; each element must fit in a
        /// byte, so [1, 300] throws on 300.
        /// </summary>
        internal static byte[] ConvertJsonByteArrayToDotNetByteArray(JToken dataToken)
        {
            byte[] data = null;
            if (!dataToken.IsNullOrEmpty())
            {
                // Convert dataToken which has a format like [1, 2, 3] into a byte array.
                data = new byte[dataToken.Count()];
                int i = 0;
                foreach (JToken dataValue in dataToken)
                {
                    data[i] = (dataValue.ToObject<byte>());
                    i++;
                }
            }

            return data;
        }
    }
}
