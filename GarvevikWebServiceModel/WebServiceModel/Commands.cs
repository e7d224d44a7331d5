using System;
using Garvevik.Types;
using ProtoBuf;
using ServiceStack.ServiceHost;

namespace Garvevik.WebServiceModel
{
    /// <summary>
    /// PUT: apply settings (and the extra data that goes with them). Start and stop of encoding,
    /// recording and decoding are settings too.
    /// </summary>
    [ProtoContract]
    public class SetSettingsRequest : IReturn<SetSettingsRequestResponse>
    {
        [ProtoMember(1)]
        public DeviceSettingsData DeviceSettings { get; set; }

        [ProtoMember(2)]
        public DeviceSettingsExtraData ExtraData { get; set; }
    }

    [ProtoContract]
    public class SetSettingsRequestResponse
    {
        public SetSettingsRequestResponse()
        {
            Results = new ResultCollection();
        }

        [ProtoMember(1)]
        public ResultCollection Results { get; set; }

        [ProtoMember(2)]
        public ContextData ContextData { get; set; }
    }

    /// <summary>
    /// POST: reboot the device. Answers a Result.
    /// </summary>
    [ProtoContract]
    public class CommandReboot : IReturn<Result>
    {
    }

    /// <summary>
    /// PUT: set the device's clock. Answers a Result.
    /// </summary>
    [ProtoContract]
    public class TimeRequest : IReturn<Result>
    {
        public TimeRequest()
        {
        }

        public TimeRequest(SystemTime time)
        {
            Time = time;
        }

        [ProtoMember(1)]
        public SystemTime Time { get; set; }
    }

    /// <summary>
    /// GET: the role of the user whose credentials the request carries.
    /// </summary>
    [ProtoContract]
    public class GetUserRoleRequest : IReturn<GetUserRoleRequestResponse>
    {
    }

    [ProtoContract]
    public class GetUserRoleRequestResponse
    {
        [ProtoMember(1)]
        public UserRole Role { get; set; }
    }

    /// <summary>
    /// PATCH: set the access code (password) of a user. Answers a Result.
    /// </summary>
    [ProtoContract]
    public class SetUserAccessCodeRequest : IReturn<Result>
    {
        [ProtoMember(1)]
        public string Username { get; set; }

        [ProtoMember(2)]
        public string AccessCode { get; set; }
    }
}
