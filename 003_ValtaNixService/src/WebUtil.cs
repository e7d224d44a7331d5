/*
 * Formats a WebException's status as name and numeric code, adding the HTTP status name and code
 * when the response is HTTP, e.g. "ProtocolError (7) : NotFound (404)".
 */
namespace ValtaNix.Service
{
    using System.Globalization;
    using System.Net;

    internal static class WebUtil
    {
        public static string GetWebExceptionDetails(WebException webEx)
        {
            HttpWebResponse response = webEx.Response as HttpWebResponse;
            if (response != null)
            {
                return string.Format(CultureInfo.InvariantCulture, "{0} ({1}) : {2} ({3})", webEx.Status, (int)webEx.Status, response.StatusCode, (int)response.StatusCode);
            }

            return string.Format(CultureInfo.InvariantCulture, "{0} ({1})", webEx.Status, (int)webEx.Status);
        }
    }
}
