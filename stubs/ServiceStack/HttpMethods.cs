// Stand-in for ServiceStack v3's client, written from its callers: the HTTP verbs the client sends.
namespace ServiceStack.Common.Web
{
    /// <summary>
    /// HTTP verbs used by the service clients.
    /// </summary>
    public static class HttpMethods
    {
        public const string Get = "GET";
        public const string Put = "PUT";
        public const string Post = "POST";
        public const string Delete = "DELETE";
        public const string Patch = "PATCH";
    }
}
