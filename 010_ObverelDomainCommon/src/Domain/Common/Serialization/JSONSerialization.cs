using Newtonsoft.Json;

namespace Obverel.Domain.Common.Serialization
{
    public static class JSONSerialization
    {
        /// <summary>
        /// Given an instance of an object in json serialzied format and the associated type of the serialized object instance
        /// deserialize the serialized object instance.
        /// </summary>
        public static T JSONDeserialize<T>(string serializedInstance) where T : class
        {
            // Json.NET returns null for the JSON literal null, and throws on malformed text.
            return JsonConvert.DeserializeObject<T>(serializedInstance);
        }
    }
}
