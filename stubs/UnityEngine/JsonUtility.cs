// Stand-in for UnityEngine.JsonUtility: JSON over the serialized fields (public and [SerializeField]), through Newtonsoft.Json.
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private static readonly JsonSerializerSettings Settings =
            new JsonSerializerSettings { ContractResolver = new FieldContractResolver(null) };

        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json, Settings);
    }
}
