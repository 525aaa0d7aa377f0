/*
 * Builds a new DataContractJsonSerializer for one type, for a List of it, or for a Dictionary of
 * two types, so callers need not write the typeof expression themselves.
 */
using System.Collections.Generic;
using System.Runtime.Serialization.Json;

namespace zenlezo
{
    class JsonSerializer
    {
        public static DataContractJsonSerializer Serializer<T>() { return new DataContractJsonSerializer(typeof(T)); }
        public static DataContractJsonSerializer SerializerList<T>() { return new DataContractJsonSerializer(typeof(List<T>)); }
        public static DataContractJsonSerializer SerializerDictionary<TKey,TValue>() { return new DataContractJsonSerializer(typeof(Dictionary<TKey, TValue>)); }
    }
}
