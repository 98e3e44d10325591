/*
 * Lets RestSharp read and write JSON through the MongoDB BSON serializer, so models annotated with
 * Bson attributes control the JSON shape.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using RestSharp;
using RestSharp.Serialization;

namespace NitoriNetwork.Common
{
    /// <summary>
    /// 用MongoDB的Bson序列化器读写JSON的RestSharp序列化器，模型用Bson特性标注
    /// </summary>
    public class MongoDBJsonSerializer : IRestSerializer
    {
        public string[] SupportedContentTypes { get; } = { "application/json", "text/json", "text/x-json", "text/javascript", "*+json" };

        public DataFormat DataFormat => DataFormat.Json;

        public string ContentType { get; set; } = "application/json";

        public string Serialize(object obj)
        {
            if (obj == null)
                return null;
            // Uses the runtime type rather than the static object type, so a subclass's own fields
            // are written too; null gives a null body.
            return obj.ToJson(obj.GetType());
        }

        public string Serialize(Parameter parameter)
        {
            return Serialize(parameter.Value);
        }

        public T Deserialize<T>(IRestResponse response)
        {
            return BsonSerializer.Deserialize<T>(response.Content);
        }
    }
}
