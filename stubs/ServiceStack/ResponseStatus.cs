// Stand-in for ServiceStack v3's client, written from its callers: the error status a response
// DTO may carry, and ToResponseStatus() that reads it.
using System;
using System.Reflection;

namespace ServiceStack.ServiceInterface.ServiceModel
{
    /// <summary>
    /// Error details a response DTO can carry in a ResponseStatus property.
    /// </summary>
    public class ResponseStatus
    {
        public string ErrorCode { get; set; }

        public string Message { get; set; }

        public override string ToString()
        {
            return String.Format("{0}: {1}", ErrorCode, Message);
        }
    }

    public static class ResponseStatusExtensions
    {
        /// <summary>
        /// Returns the response's ResponseStatus property, or null when it has none.
        /// </summary>
        public static ResponseStatus ToResponseStatus(this object response)
        {
            if (response == null)
            {
                return null;
            }

            PropertyInfo property = response.GetType().GetProperty("ResponseStatus");
            return property == null ? null : property.GetValue(response, null) as ResponseStatus;
        }
    }
}
