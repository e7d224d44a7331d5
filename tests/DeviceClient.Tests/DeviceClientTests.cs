using System.Net;
using Garvevik.WebServiceModel;
using Garvevik.Types;
using ServiceStack.Plugins.ProtoBuf;
using ServiceStack.ServiceClient.Web;
using Xunit;

namespace DeviceClient.Tests
{
    /// <summary>
    /// Error answers of the device (stand-in at 127.0.0.2 and 127.0.0.3, which
    /// stubs/DeviceStandIn/start.sh starts) as the protobuf client surfaces them; the service's
    /// job tests take the successful requests.
    /// </summary>
    public class DeviceClientTests
    {
        private const string EncoderUri = "https://127.0.0.2";
        private const string DecoderUri = "https://127.0.0.3";
        private const string User = "admin";
        private const string Password = "DEFAULT_DEVICE_PASSWORD";

        static DeviceClientTests()
        {
            // The same rule as the service's CertificateValidation.
            ServicePointManager.ServerCertificateValidationCallback +=
                (sender, cert, chain, errors) => cert.Subject.ToUpperInvariant().Contains("MATROX");
        }

        private static ProtoBufServiceClient Client(string uri, string password = Password)
        {
            return new ProtoBufServiceClient(uri) { Credentials = new NetworkCredential(User, password) };
        }

        [Fact]
        public void DeleteOfAMissingFileAnswersAFailureResult()
        {
            using (ProtoBufServiceClient client = Client(DecoderUri))
            {
                DeleteFileResponse response = client.Delete<DeleteFileResponse>(new DeleteFile { FileName = "missing.mp4" });

                Assert.True(response.Results.IsFailurePresent());
                Assert.Null(response.ContextData);
            }
        }

        [Fact]
        public void WrongPasswordSurfacesAsWebServiceException401()
        {
            using (ProtoBufServiceClient client = Client(EncoderUri, "wrong"))
            {
                WebServiceException ex = Assert.Throws<WebServiceException>(() => client.Post<Result>(new CommandReboot()));

                Assert.Equal(401, ex.StatusCode);
            }
        }
    }
}
