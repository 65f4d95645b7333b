// Stand-in for RestSharp.Serializers.NewtonsoftJson (served only at a version that does not fit
// RestSharp 112): the UseNewtonsoftJson extension that RestUtils calls, serializing with Json.NET.
using Newtonsoft.Json;
using RestSharp.Serializers;

namespace RestSharp.Serializers.NewtonsoftJson
{
    public class JsonNetSerializer : IRestSerializer, ISerializer, IDeserializer
    {
        public ISerializer Serializer => this;
        public IDeserializer Deserializer => this;
        public string[] AcceptedContentTypes => ContentType.JsonAccept;
        public SupportsContentType SupportsContentType => contentType => contentType.Value.Contains("json");
        public DataFormat DataFormat => DataFormat.Json;
        public ContentType ContentType { get; set; } = ContentType.Json;

        public string Serialize(Parameter parameter) => Serialize(parameter.Value);

        /// <summary>
        /// Json.NET's default settings are used here, so property names keep their case, whereas
        /// the library's serializer writes camel case by default.
        /// </summary>
        public string Serialize(object obj) => obj == null ? null : JsonConvert.SerializeObject(obj);

        public T Deserialize<T>(RestResponse response) => response.Content == null ? default : JsonConvert.DeserializeObject<T>(response.Content);
    }

    public static class RestClientExtensions
    {
        public static SerializerConfig UseNewtonsoftJson(this SerializerConfig config)
        {
            return config.UseSerializer(() => new JsonNetSerializer());
        }
    }
}
