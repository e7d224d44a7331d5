// Stand-in for ServiceStack v3's client, written from its callers: the exception the client throws
// when the server answers with an HTTP error status.
using System;

namespace ServiceStack.ServiceClient.Web
{
    /// <summary>
    /// An HTTP error status returned by a service. Transport failures stay WebExceptions.
    /// </summary>
    [Serializable]
    public class WebServiceException : Exception
    {
        public WebServiceException(int statusCode, string statusDescription, Exception innerException)
            : base(String.Format("{0} {1}", statusCode, statusDescription), innerException)
        {
            StatusCode = statusCode;
            StatusDescription = statusDescription;
        }

        public int StatusCode { get; private set; }

        public string StatusDescription { get; private set; }
    }
}
