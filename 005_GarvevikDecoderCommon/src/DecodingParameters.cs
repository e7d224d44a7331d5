using System;
using System.Globalization;
using System.Runtime.InteropServices;
using Garvevik.Common;

namespace Garvevik.Decoder.Common
{
    /// <summary>
    /// Parameters of a decoding session. It sits inside DecodingParametersAuditEntry, so its fields,
    /// in this order, are part of that record's binary form; the stream address takes a fixed
    /// GarvevikTypes.MaxStreamAddressSize bytes there.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class DecodingParameters
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = GarvevikTypes.MaxStreamAddressSize)]
        private string streamAddress = string.Empty;

        private GarvevikTypes.StreamingProtocol streamProtocol;

        private uint latency;

        private uint maxLateness;

        private uint renderDelay;

        [MarshalAs(UnmanagedType.Bool)]
        private bool enableViewport;

        private GarvevikTypes.Rect viewport;

        private PresentDecodingParameters parametersPresents;

        /// <summary>Address of the stream to decode.</summary>
        public string StreamAddress
        {
            get { return streamAddress; }
            set { streamAddress = value; }
        }

        /// <summary>Streaming protocol.</summary>
        public GarvevikTypes.StreamingProtocol StreamProtocol
        {
            get { return streamProtocol; }
            set { streamProtocol = value; }
        }

        /// <summary>Decoding latency in ms.</summary>
        public uint Latency
        {
            get { return latency; }
            set { latency = value; }
        }

        /// <summary>Maximum allowed lateness in ms.</summary>
        public uint MaxLateness
        {
            get { return maxLateness; }
            set { maxLateness = value; }
        }

        /// <summary>Video rendering delay in ms.</summary>
        public uint RenderDelay
        {
            get { return renderDelay; }
            set { renderDelay = value; }
        }

        /// <summary>Whether the viewport crops the decoded stream.</summary>
        public bool EnableViewport
        {
            get { return enableViewport; }
            set { enableViewport = value; }
        }

        /// <summary>The region of the decoded stream that is shown.</summary>
        public GarvevikTypes.Rect Viewport
        {
            get { return viewport; }
            set { viewport = value; }
        }

        /// <summary>Which of the parameters above are to be applied.</summary>
        public PresentDecodingParameters ParametersPresents
        {
            get { return parametersPresents; }
            set { parametersPresents = value; }
        }

        public static bool operator ==(DecodingParameters value1, DecodingParameters value2)
        {
            if (ReferenceEquals(value1, value2))
            {
                return true;
            }
            if (((object)value1 == null) || ((object)value2 == null))
            {
                return false;
            }
            return value1.Equals(value2);
        }

        public static bool operator !=(DecodingParameters value1, DecodingParameters value2)
        {
            return !(value1 == value2);
        }

        public override bool Equals(object obj)
        {
            DecodingParameters to = obj as DecodingParameters;
            return (to != null) &&
                   (to.StreamAddress == StreamAddress) &&
                   (to.StreamProtocol == StreamProtocol) &&
                   (to.Latency == Latency) &&
                   (to.MaxLateness == MaxLateness) &&
                   (to.RenderDelay == RenderDelay) &&
                   (to.EnableViewport == EnableViewport) &&
                   (to.Viewport == Viewport) &&
                   (to.ParametersPresents == ParametersPresents);
        }

        public override int GetHashCode()
        {
            return (StreamAddress ?? string.Empty).GetHashCode() ^ StreamProtocol.GetHashCode() ^ Latency.GetHashCode() ^
                   MaxLateness.GetHashCode() ^ RenderDelay.GetHashCode() ^ EnableViewport.GetHashCode() ^
                   Viewport.GetHashCode() ^ ParametersPresents.GetHashCode();
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "DecodingParameters stream address = {0}, stream protocol = {1}, latency = {2}, maximum lateness = {3}, render delay = {4}, viewport enabled = {5}, viewport = {6}, present = {7}",
                                 StreamAddress, StreamProtocol, Latency, MaxLateness, RenderDelay, EnableViewport, Viewport, ParametersPresents);
        }
    }

    /// <summary>
    /// Flags that indicate whether a parameter is present in the parent structure.
    /// </summary>
    [System.Flags]
    public enum PresentDecodingParameters
    {
        None = 0,
    }
}
