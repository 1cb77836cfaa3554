using System.Runtime.Serialization.Json;
using System.IO;
using System.Text;
using RestSharp.Serializers;

namespace ObsaDex.CloudServices.Api
{
    /// <summary>
    /// Responsible for serializing objects using the .NET DataContractJsonSerializer. 
    /// </summary>
    public class RestSharpDataContractJsonSerializer : ISerializer
    {
        /// <summary>
        /// Default serializer
        /// </summary>
        public RestSharpDataContractJsonSerializer()
        {
            ContentType = "application/json";
        }

        /// <summary>
        /// Serializes the specified object using the DataContractJsonSerializer In the JSON format.
        /// </summary>
        /// <param name="obj">The object to serialize</param>
        /// <returns>A JSON string</returns>
        public string Serialize(object obj)
        {
            // The serializer is created for the runtime type, so derived types are written with
            // their own data members.
            using (var stream = new MemoryStream())
            {
                var serializerToUse = new DataContractJsonSerializer(obj.GetType());
                serializerToUse.WriteObject(stream, obj);
                var result = stream.ToArray();
                stream.Close();

                // DataContractJsonSerializer writes UTF-8, so the bytes are decoded as UTF-8.
                var escapedJsonString = Encoding.UTF8.GetString(result, 0, result.Length);
                return escapedJsonString;
            }
        }

        public string ContentType { get; set; }
        public string DateFormat { get; set; }
        public string RootElement { get; set; }
        public string Namespace { get; set; }
    }
}
