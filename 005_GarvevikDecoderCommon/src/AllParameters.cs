using System;
using System.Collections.Generic;
using Garvevik.Common;

namespace Garvevik.Decoder.Common
{
    /// <summary>
    /// Every setting of a decoder, read or applied in one request.
    /// </summary>
    [Serializable]
    public class AllParameters
    {
        public DecodingParameters DecodingParameters { get; set; }

        public DisplayParameters HdmiDisplayParam { get; set; }

        public AudioPlaybackParameters HdmiAudioPlayback { get; set; }

        public AudioPlaybackParameters AnalogAudioPlayback { get; set; }

        public NetworkInfoData[] NetworkInterfaces { get; set; }

        public string FriendlyName { get; set; }

        /// <summary>
        /// The network interfaces by adapter name.
        /// </summary>
        public Dictionary<string, NetworkInfoData> ConvertNetworkInterfacesToDictionary()
        {
            var interfaces = new Dictionary<string, NetworkInfoData>();
            foreach (var networkInfo in NetworkInterfaces)
            {
                interfaces[networkInfo.AdapterName] = networkInfo;
            }
            return interfaces;
        }
    }
}
