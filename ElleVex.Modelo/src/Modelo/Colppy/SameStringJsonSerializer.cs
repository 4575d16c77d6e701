/*
 * A RestSharp serializer that writes any object as its ToString, so a string already holding JSON
 * goes into the body unchanged instead of being quoted again. Responses are still read with
 * Json.NET.
 */
using RestSharp.Serializers;
using RestSharp;
using Newtonsoft.Json;

namespace ElleVex.Modelo.Colppy
{
    public class SameStringJsonSerializer : ISerializer
    {
        public string ContentType { get { return "application/json"; } set { } }

        public string DateFormat { get; set; }
        public string Namespace { get; set; }
        public string RootElement { get; set; }

        public string Serialize(object obj)
        {
            return obj.ToString();
        }

        public T Deserialize<T>(IRestResponse response)
        {
            return JsonConvert.DeserializeObject<T>(response.Content);
        }

        /// <summary>
        /// Each read creates a new instance rather than sharing one.
        /// </summary>
        public static SameStringJsonSerializer Default
        {
            get { return new SameStringJsonSerializer(); }
        }
    }
}
