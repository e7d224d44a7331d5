using System;
using System.Net;
using System.Threading;
using Garvevik.Types;
using Garvevik.WebServiceModel;
using ServiceStack.Plugins.ProtoBuf;
using ServiceStack.ServiceClient.Web;
using Xunit;

namespace DeviceClient.Tests
{
    /// <summary>
    /// Requests of each kind through the protobuf client to the device stand-in (encoder at
    /// 127.0.0.2, decoder at 127.0.0.3), which stubs/DeviceStandIn/start.sh starts.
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
        public void GetContextWithZeroMarksGivesTheCompleteContext()
        {
            using (ProtoBufServiceClient client = new ProtoBufServiceClient(EncoderUri))
            {
                ContextRequestResponse response = client.Get(new ContextRequest());

                Assert.True(response.Result.IsSuccess);
                Assert.IsType<EncoderInfoData>(response.ContextData.Info);
                Assert.IsType<EncoderSettingsData>(response.ContextData.Settings);
                Assert.NotEmpty(response.ContextData.Statistics);
                Assert.True(response.ContextData.General.BootMark > 0);
            }
        }

        [Fact]
        public void PutSettingsStartsAndStopsEncoding()
        {
            using (ProtoBufServiceClient client = Client(EncoderUri))
            {
                var settings = (EncoderSettingsData)client.Get(new ContextRequest()).ContextData.Settings;
                try
                {
                    settings.Action = StreamAction.Start;
                    SetSettingsRequestResponse started = client.Put<SetSettingsRequestResponse>(
                        new SetSettingsRequest { DeviceSettings = settings, ExtraData = new DeviceSettingsExtraData() });

                    Assert.True(started.Results.IsCompleteSuccess());
                    Assert.Equal(EncoderState.Encoding, ((EncoderInfoData)started.ContextData.Info).State);
                }
                finally
                {
                    settings.Action = StreamAction.Stop;
                    SetSettingsRequestResponse stopped = client.Put<SetSettingsRequestResponse>(
                        new SetSettingsRequest { DeviceSettings = settings, ExtraData = new DeviceSettingsExtraData() });
                    Assert.Equal(EncoderState.Ready, ((EncoderInfoData)stopped.ContextData.Info).State);
                }
            }
        }

        [Fact]
        public void PostBeginAndEndFileUploadGiveASessionAndTheContext()
        {
            using (ProtoBufServiceClient client = Client(DecoderUri))
            {
                BeginFileUploadResponse begun = client.Post<BeginFileUploadResponse>(new BeginFileUpload());
                EndFileUploadResponse ended = client.Post<EndFileUploadResponse>(new EndFileUpload { SessionKey = begun.SessionKey });

                Assert.False(String.IsNullOrEmpty(begun.SessionKey));
                Assert.True(ended.Results.IsCompleteSuccess());
                Assert.IsType<DecoderInfoData>(ended.ContextData.ToContextData().Info);
            }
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
        public void PatchAccessCodeChangesThePasswordTheDeviceChecks()
        {
            const string NewPassword = "changed-by-test";
            using (ProtoBufServiceClient client = Client(EncoderUri))
            {
                Result changed = client.Patch<Result>(new SetUserAccessCodeRequest { Username = User, AccessCode = NewPassword });
                try
                {
                    Assert.True(changed.IsSuccess);
                    using (ProtoBufServiceClient newClient = Client(EncoderUri, NewPassword))
                    {
                        Assert.Equal(UserRole.Administrator, newClient.Get(new GetUserRoleRequest()).Role);
                    }
                }
                finally
                {
                    using (ProtoBufServiceClient newClient = Client(EncoderUri, NewPassword))
                    {
                        newClient.Patch<Result>(new SetUserAccessCodeRequest { Username = User, AccessCode = Password });
                    }
                }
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

        [Fact]
        public void GetAsyncCallsOnSuccessWithTheResponse()
        {
            ContextRequestResponse received = null;
            Exception error = null;
            using (var done = new ManualResetEvent(false))
            using (ProtoBufServiceClient client = new ProtoBufServiceClient(DecoderUri))
            {
                client.GetAsync<ContextRequestResponse>(
                    new ContextRequest(),
                    response => { received = response; done.Set(); },
                    (response, ex) => { error = ex; done.Set(); });

                Assert.True(done.WaitOne(TimeSpan.FromSeconds(30)));
            }

            Assert.Null(error);
            Assert.IsType<DecoderSettingsData>(received.ContextData.Settings);
        }
    }
}
