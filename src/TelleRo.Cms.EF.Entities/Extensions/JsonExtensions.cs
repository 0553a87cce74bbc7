/*
 * Extension that runs a Newtonsoft deserialization and returns a success flag with the result,
 * instead of throwing on malformed JSON.
 */
using Newtonsoft.Json;

namespace TelleRo.Cms.EF.Entities.Extensions
{
    public static class JsonExtensions
    {
        public static (bool Success, T Value) TryDeserializeObject<T>(this string json)
        {
            try
            {
                return (true, JsonConvert.DeserializeObject<T>(json));
            }
            catch (JsonException)
            {
                return (false, default(T));
            }
        }
    }
}
