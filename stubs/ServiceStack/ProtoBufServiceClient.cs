// Stand-in for ServiceStack v3's client, written from its callers: the protobuf flavour of the
// service client, serializing with protobuf-net.
using System.IO;
using ServiceStack.ServiceClient.Web;

namespace ServiceStack.Plugins.ProtoBuf
{
    /// <summary>
    /// Service client whose requests and responses are protobuf-net messages.
    /// </summary>
    public class ProtoBufServiceClient : ServiceClientBase
    {
        public const string ProtoBufContentType = "application/x-protobuf";

        public ProtoBufServiceClient(string baseUri)
            : base(baseUri)
        {
        }

        public override string ContentType
        {
            get { return ProtoBufContentType; }
        }

        protected override void SerializeToStream(object request, Stream stream)
        {
            global::ProtoBuf.Serializer.NonGeneric.Serialize(stream, request);
        }

        protected override TResponse DeserializeFromStream<TResponse>(Stream stream)
        {
            return global::ProtoBuf.Serializer.Deserialize<TResponse>(stream);
        }
    }
}
