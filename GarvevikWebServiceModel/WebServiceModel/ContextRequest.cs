using System;
using Garvevik.Types;
using ProtoBuf;
using ServiceStack.ServiceHost;

namespace Garvevik.WebServiceModel
{
    /// <summary>
    /// GET: the device's context. The marks are the last ones the caller knows; zero marks (or a
    /// boot mark older than the device's) ask for the complete context.
    /// </summary>
    [ProtoContract]
    public class ContextRequest : IReturn<ContextRequestResponse>
    {
        [ProtoMember(1)]
        public long BootMark { get; set; }

        [ProtoMember(2)]
        public long GeneralMark { get; set; }

        [ProtoMember(3)]
        public long InfoMark { get; set; }

        [ProtoMember(4)]
        public long SettingsMark { get; set; }

        [ProtoMember(5)]
        public long StatisticsMark { get; set; }
    }

    [ProtoContract]
    public class ContextRequestResponse
    {
        [ProtoMember(1)]
        public Result Result { get; set; }

        [ProtoMember(2)]
        public ContextData ContextData { get; set; }
    }

    public static class ContextDataExtensions
    {
        /// <summary>
        /// The context a file command's response carries, as the service's store takes it.
        /// </summary>
        public static ContextData ToContextData(this ContextData contextData)
        {
            return contextData;
        }
    }
}
