/*
 * Turns data contracts into bytes or JSON text and back with the framework serializers. The byte
 * pair writes and reads XML through DataContractSerializer, and CloneDataContract chains that pair
 * to make a deep copy. Each call builds a new serializer for the static type T.
 */
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;

namespace ZenbeFen.FdiDtm.Core.Extensions
{
    /// <summary>Copies and (de)serializes data contracts with the DataContractSerializer.</summary>
    public static class DataContractExtensions
    {
        public static byte[] DataContractToBytes<T>(this T obj)
        {
            var serializer = new DataContractSerializer(typeof(T));
            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, obj);
                // ToArray copies the whole written buffer, whatever stream position WriteObject
                // left behind.
                return stream.ToArray();
            }
        }

        public static T DataContractFromBytes<T>(this byte[] bytes)
        {
            var serializer = new DataContractSerializer(typeof(T));
            // A null array makes the MemoryStream constructor throw ArgumentNullException.
            using (var stream = new MemoryStream(bytes))
            {
                return (T)serializer.ReadObject(stream);
            }
        }

        /// <summary>A deep copy made by a serialization round trip.</summary>
        public static T CloneDataContract<T>(this T obj)
        {
            // A null input is returned as it is; for value types the null test is always false, so
            // they always make the round trip.
            return obj == null ? obj : obj.DataContractToBytes().DataContractFromBytes<T>();
        }

        /// <summary>The JSON text of a data contract (the form <see cref="DeserializeJsonToDataContract{T}"/> reads).</summary>
        public static string SerializeDataContractToJson<T>(this T dataContract)
        {
            var serializer = new DataContractJsonSerializer(typeof(T));
            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, dataContract);
                // The JSON bytes are decoded as UTF-8, and the reader below encodes the text back
                // with UTF-8, so the two forms match.
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        public static T DeserializeJsonToDataContract<T>(this string json)
        {
            var serializer = new DataContractJsonSerializer(typeof(T));
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(json)))
            {
                return (T)serializer.ReadObject(stream);
            }
        }
    }
}
