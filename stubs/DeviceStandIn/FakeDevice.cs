// Stand-in for one network encoder or decoder (see Program.cs): its state, and its answer to each
// request of Garvevik.WebServiceModel.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security;
using Garvevik.Types;
using Garvevik.WebServiceModel;

namespace DeviceStandIn
{
    public partial class FakeDevice
    {
        /// <summary>
        /// HTTP verb of each request the device answers.
        /// </summary>
        private static readonly Dictionary<string, string> Verbs = new Dictionary<string, string>
        {
            [nameof(ContextRequest)] = "GET",
            [nameof(SetSettingsRequest)] = "PUT",
            [nameof(CommandReboot)] = "POST",
            [nameof(TimeRequest)] = "PUT",
            [nameof(BeginFileUpload)] = "POST",
            [nameof(EndFileUpload)] = "POST",
            [nameof(DeleteFile)] = "DELETE",
            [nameof(DeleteFiles)] = "DELETE",
            [nameof(GetUserRoleRequest)] = "GET",
            [nameof(SetUserAccessCodeRequest)] = "PATCH",
        };

        private readonly object syncLock = new object();
        private readonly Dictionary<string, string> passwords = new Dictionary<string, string>(StringComparer.Ordinal);
        private readonly string adminUser;
        private readonly HashSet<string> uploadSessions = new HashSet<string>();

        private long bootMark;
        private long generalMark = 1;
        private long infoMark = 1;
        private long settingsMark = 1;
        private long statisticsMark = 1;
        private long userAccountMark = 1;
        private TimeSpan clockOffset = TimeSpan.Zero;
        private DateTime lastStatisticsTime = DateTime.MinValue;

        private DeviceInfoData info;
        private DeviceSettingsData settings;
        private DeviceStatistics statistics;

        public FakeDevice(DeviceType type, string serial, IPAddress address, string failsafeFolder, string user, string password)
        {
            Type = type;
            Serial = serial;
            Address = address;
            FailsafeFolder = failsafeFolder;
            Directory.CreateDirectory(failsafeFolder);
            adminUser = user;
            passwords[user] = password;

            // The boot mark grows across restarts of the stand-in too.
            bootMark = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            settings = CreateSettings();
            info = CreateInfo();
            statistics = SampleStatistics();
        }

        public DeviceType Type { get; private set; }

        public string Serial { get; private set; }

        public IPAddress Address { get; private set; }

        public string FailsafeFolder { get; private set; }

        /// <summary>
        /// Answers one request. Every request but ContextRequest needs the credentials of a known
        /// user (else 401).
        /// </summary>
        public object Handle(string method, string name, byte[] body, string user, string password, out int status)
        {
            string verb;
            if (!Verbs.TryGetValue(name, out verb))
            {
                status = 404;
                return null;
            }

            if (verb != method)
            {
                status = 405;
                return null;
            }

            Type requestType = typeof(ContextRequest).Assembly.GetType(typeof(ContextRequest).Namespace + "." + name);
            object request;
            using (var stream = new MemoryStream(body))
            {
                request = ProtoBuf.Serializer.NonGeneric.Deserialize(requestType, stream);
            }

            lock (syncLock)
            {
                string knownPassword;
                bool authenticated = user != null && passwords.TryGetValue(user, out knownPassword) && knownPassword == password;
                if (!(request is ContextRequest) && !authenticated)
                {
                    status = 401;
                    return null;
                }

                status = 200;
                switch (request)
                {
                    case ContextRequest contextRequest:
                        return new ContextRequestResponse { Result = Success(), ContextData = Context(contextRequest) };
                    case SetSettingsRequest setSettings:
                        return Apply(setSettings);
                    case CommandReboot _:
                        Reboot();
                        return Success();
                    case TimeRequest timeRequest:
                        return SetTime(timeRequest);
                    case BeginFileUpload _:
                        string sessionKey = Guid.NewGuid().ToString("N");
                        uploadSessions.Add(sessionKey);
                        return new BeginFileUploadResponse { Results = new ResultCollection(Success()), SessionKey = sessionKey };
                    case EndFileUpload endUpload:
                        return EndUpload(endUpload);
                    case DeleteFile deleteFile:
                        return Delete(deleteFile);
                    case DeleteFiles _:
                        return DeleteAll();
                    case GetUserRoleRequest _:
                        return new GetUserRoleRequestResponse { Role = user == adminUser ? UserRole.Administrator : UserRole.Observer };
                    case SetUserAccessCodeRequest accessCode:
                        return SetAccessCode(accessCode);
                    default:
                        status = 404;
                        return null;
                }
            }
        }

        /// <summary>
        /// The UPnP device description the service's UPnP finder reads: UDN uuid:&lt;serial&gt;, and
        /// a model name naming Encoder or Decoder.
        /// </summary>
        public string DescriptionDocument()
        {
            return "<?xml version=\"1.0\"?>\n" +
                "<root xmlns=\"urn:schemas-upnp-org:device-1-0\">\n" +
                "  <specVersion><major>1</major><minor>0</minor></specVersion>\n" +
                "  <URLBase>https://" + Address + "/</URLBase>\n" +
                "  <device>\n" +
                "    <deviceType>urn:schemas-upnp-org:device:GarvevikUpnpDevice:1</deviceType>\n" +
                "    <friendlyName>" + SecurityElement.Escape(settings.FriendlyName) + "</friendlyName>\n" +
                "    <modelName>Garvevik " + Type + "</modelName>\n" +
                "    <serialNumber>" + Serial + "</serialNumber>\n" +
                "    <UDN>uuid:" + SecurityElement.Escape(Serial) + "</UDN>\n" +
                "  </device>\n" +
                "</root>\n";
        }

        private static Result Success()
        {
            return new Result(ResultValue.Success, ResultSource.WebService);
        }

        /// <summary>
        /// General always; Info, Settings and Statistics when their mark moved past the asked one,
        /// or all of them when the asked boot mark is not this boot's (or no request is given).
        /// </summary>
        private ContextData Context(ContextRequest asked)
        {
            if (DateTime.UtcNow - lastStatisticsTime >= TimeSpan.FromSeconds(1))
            {
                lastStatisticsTime = DateTime.UtcNow;
                statistics = SampleStatistics();
                statisticsMark++;
            }

            bool complete = asked == null || asked.BootMark != bootMark;
            var context = new ContextData
            {
                General = new GeneralData
                {
                    BootMark = bootMark,
                    GeneralMark = generalMark,
                    InfoMark = infoMark,
                    SettingsMark = settingsMark,
                    StatisticsMark = statisticsMark,
                    UserAccountMark = userAccountMark,
                    Time = new SystemTime(DateTime.Now + clockOffset),
                },
            };
            if (complete || asked.InfoMark < infoMark)
            {
                context.Info = info;
            }

            if (complete || asked.SettingsMark < settingsMark)
            {
                context.Settings = settings;
            }

            if (complete || asked.StatisticsMark < statisticsMark)
            {
                context.Statistics = new[] { statistics };
            }

            return context;
        }

        private SetSettingsRequestResponse Apply(SetSettingsRequest request)
        {
            Type expected = Type == DeviceType.Encoder ? typeof(EncoderSettingsData) : typeof(DecoderSettingsData);
            if (request.DeviceSettings == null || request.DeviceSettings.GetType() != expected)
            {
                return new SetSettingsRequestResponse
                {
                    Results = new ResultCollection(new Result(ResultValue.FailInvalidArgument, ResultSource.WebService,
                        "settings are not " + expected.Name)),
                };
            }

            ApplySettings(request.DeviceSettings);
            settingsMark++;
            return new SetSettingsRequestResponse { Results = new ResultCollection(Success()), ContextData = Context(null) };
        }

        private void Reboot()
        {
            // A reboot here only moves the boot mark and resets the marks and upload sessions, at
            // once and while still answering requests. Settings, info, statistics and passwords
            // stay as they were, while a real device drops off the network while it restarts.
            bootMark = Math.Max(bootMark + 1, DateTimeOffset.UtcNow.ToUnixTimeSeconds());
            generalMark = infoMark = settingsMark = statisticsMark = userAccountMark = 1;
            uploadSessions.Clear();
            Console.WriteLine("{0} {1}: rebooted (boot mark {2})", Type, Serial, bootMark);
        }

        private Result SetTime(TimeRequest request)
        {
            if (request.Time == null)
            {
                return new Result(ResultValue.FailInvalidArgument, ResultSource.WebService, "no time");
            }

            // The clock itself is not set in this stub: only an offset from the host's local clock
            // is kept, and Context adds it when reporting the time, while a real device sets its
            // own clock.
            clockOffset = DateTime.SpecifyKind(request.Time.DateTime, DateTimeKind.Local) - DateTime.Now;
            generalMark++;
            return Success();
        }

        private EndFileUploadResponse EndUpload(EndFileUpload request)
        {
            if (request.SessionKey == null || !uploadSessions.Remove(request.SessionKey))
            {
                return new EndFileUploadResponse
                {
                    Results = new ResultCollection(new Result(ResultValue.FailInvalidArgument, ResultSource.WebService, "unknown session")),
                };
            }

            FailsafeFilesChanged();
            return new EndFileUploadResponse { Results = new ResultCollection(Success()), ContextData = Context(null) };
        }

        private DeleteFileResponse Delete(DeleteFile request)
        {
            string path = Path.Combine(FailsafeFolder, Path.GetFileName(request.FileName ?? string.Empty));
            if (string.IsNullOrEmpty(request.FileName) || !File.Exists(path))
            {
                return new DeleteFileResponse
                {
                    Results = new ResultCollection(new Result(ResultValue.FailInvalidArgument, ResultSource.WebService,
                        "no file " + request.FileName)),
                };
            }

            File.Delete(path);
            FailsafeFilesChanged();
            return new DeleteFileResponse { Results = new ResultCollection(Success()), ContextData = Context(null) };
        }

        private DeleteFilesResponse DeleteAll()
        {
            foreach (string path in Directory.GetFiles(FailsafeFolder))
            {
                File.Delete(path);
            }

            FailsafeFilesChanged();
            return new DeleteFilesResponse { Results = new ResultCollection(Success()), ContextData = Context(null) };
        }

        private Result SetAccessCode(SetUserAccessCodeRequest request)
        {
            if (string.IsNullOrEmpty(request.Username) || string.IsNullOrEmpty(request.AccessCode) || !passwords.ContainsKey(request.Username))
            {
                return new Result(ResultValue.FailInvalidArgument, ResultSource.WebService, "unknown user or empty access code");
            }

            passwords[request.Username] = request.AccessCode;
            userAccountMark++;
            return Success();
        }
    }
}
