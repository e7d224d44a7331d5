// Stand-in for ServiceStack v3's client, written from its callers in 003_ValtaNixService: the
// members they call (Get, Put, Post, Delete, Patch, GetAsync, CancelAsync, Credentials, Dispose)
// over HttpWebRequest. Route scheme of this stand-in: <METHOD> <BaseUri>/<RequestTypeName>; PUT,
// POST and PATCH carry the serialized request as the body, GET and DELETE carry it base64url-encoded
// in the query parameter "p". Credentials go out at once as an HTTP Basic header. An HTTP error
// status surfaces as WebServiceException; a transport failure stays a WebException.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using ServiceStack.Common.Web;
using ServiceStack.ServiceHost;

namespace ServiceStack.ServiceClient.Web
{
    /// <summary>
    /// Sends request DTOs to a service and reads back response DTOs; subclasses choose the format.
    /// </summary>
    public abstract class ServiceClientBase : IDisposable
    {
        private readonly object syncLock = new object();
        private HttpWebRequest pendingRequest;
        private bool cancelRequested;

        protected ServiceClientBase(string baseUri)
        {
            BaseUri = (baseUri ?? string.Empty).TrimEnd('/');
        }

        public string BaseUri { get; set; }

        public ICredentials Credentials { get; set; }

        public abstract string ContentType { get; }

        public TResponse Get<TResponse>(IReturn<TResponse> request)
        {
            return Send<TResponse>(HttpMethods.Get, request);
        }

        public TResponse Put<TResponse>(object request)
        {
            return Send<TResponse>(HttpMethods.Put, request);
        }

        public TResponse Post<TResponse>(object request)
        {
            return Send<TResponse>(HttpMethods.Post, request);
        }

        public TResponse Delete<TResponse>(object request)
        {
            return Send<TResponse>(HttpMethods.Delete, request);
        }

        public TResponse Patch<TResponse>(object request)
        {
            return Send<TResponse>(HttpMethods.Patch, request);
        }

        /// <summary>
        /// Sends a GET on a pool thread, then calls onSuccess with the response, or onError with
        /// the exception (and no response) when the call fails or is cancelled.
        /// </summary>
        public void GetAsync<TResponse>(object request, Action<TResponse> onSuccess, Action<TResponse, Exception> onError)
        {
            Task.Factory.StartNew(() =>
            {
                TResponse response;
                try
                {
                    response = Send<TResponse>(HttpMethods.Get, request);
                }
                catch (Exception ex)
                {
                    if (onError != null)
                    {
                        onError(default(TResponse), ex);
                    }

                    return;
                }

                if (onSuccess != null)
                {
                    onSuccess(response);
                }
            });
        }

        /// <summary>
        /// Aborts the request in flight; its caller gets a WebException (RequestCanceled).
        /// </summary>
        public void CancelAsync()
        {
            lock (syncLock)
            {
                cancelRequested = true;
                if (pendingRequest != null)
                {
                    pendingRequest.Abort();
                }
            }
        }

        public void Dispose()
        {
            lock (syncLock)
            {
                pendingRequest = null;
            }
        }

        protected abstract void SerializeToStream(object request, Stream stream);

        protected abstract TResponse DeserializeFromStream<TResponse>(Stream stream);

        private TResponse Send<TResponse>(string httpMethod, object request)
        {
            byte[] body;
            using (var buffer = new MemoryStream())
            {
                SerializeToStream(request, buffer);
                body = buffer.ToArray();
            }

            bool bodyInQuery = httpMethod == HttpMethods.Get || httpMethod == HttpMethods.Delete;
            string uri = BaseUri + "/" + request.GetType().Name;
            if (bodyInQuery)
            {
                uri += "?p=" + Convert.ToBase64String(body).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            }

            var webRequest = (HttpWebRequest)WebRequest.Create(uri);
            webRequest.Method = httpMethod;
            webRequest.Accept = ContentType;

            NetworkCredential credential = Credentials == null ? null : Credentials.GetCredential(webRequest.RequestUri, "Basic");
            if (credential != null)
            {
                string userPass = credential.UserName + ":" + credential.Password;
                webRequest.Headers[HttpRequestHeader.Authorization] =
                    "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(userPass));
            }

            lock (syncLock)
            {
                if (cancelRequested)
                {
                    throw new WebException("The request was canceled.", WebExceptionStatus.RequestCanceled);
                }

                pendingRequest = webRequest;
            }

            try
            {
                if (!bodyInQuery)
                {
                    webRequest.ContentType = ContentType;
                    webRequest.ContentLength = body.Length;
                    using (Stream requestStream = webRequest.GetRequestStream())
                    {
                        requestStream.Write(body, 0, body.Length);
                    }
                }

                using (var webResponse = (HttpWebResponse)webRequest.GetResponse())
                using (Stream responseStream = webResponse.GetResponseStream())
                {
                    return DeserializeFromStream<TResponse>(responseStream);
                }
            }
            catch (WebException ex)
            {
                var errorResponse = ex.Response as HttpWebResponse;
                if (ex.Status == WebExceptionStatus.ProtocolError && errorResponse != null)
                {
                    using (errorResponse)
                    {
                        throw new WebServiceException((int)errorResponse.StatusCode, errorResponse.StatusDescription, ex);
                    }
                }

                throw;
            }
            finally
            {
                lock (syncLock)
                {
                    if (pendingRequest == webRequest)
                    {
                        pendingRequest = null;
                    }
                }
            }
        }
    }
}
