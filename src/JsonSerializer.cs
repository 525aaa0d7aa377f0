using System.Collections.Generic;
using System.Runtime.Serialization.Json;

namespace zenlezo
{
    /// <summary>
    /// Each call returns a new serializer for the requested type; nothing is cached between calls.
    /// </summary>
    class JsonSerializer
    {
        public static DataContractJsonSerializer Serializer<TYpe>() { return new DataContractJsonSerializer(typeof(TYpe)); }
        public static DataContractJsonSerializer SerializerList<TYpe>() { return new DataContractJsonSerializer(typeof(List<TYpe>)); }
        /// <summary>
        /// Keys and values are serialized through the data contract dictionary format.
        /// </summary>
        public static DataContractJsonSerializer SerializerDictionary<TYpe1,TYpe2>() { return new DataContractJsonSerializer(typeof(Dictionary<TYpe1, TYpe2>)); }
    }
}
