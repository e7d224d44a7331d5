/*
 * Describes a video mode and its timings for protobuf transfer. VideoParameters wraps a VideoMode,
 * which wraps a Size, and each link is a class reference that may be null.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Garvevik.Types
{
    /// <summary>
    /// A video mode with its timings (the fixed modes of VideoModeList.xml among them). Device-side
    /// twin of ValtaNix.Core.VideoParameters, VideoMode and Size (same member names).
    /// </summary>
    [Serializable]
    [ProtoContract]
    public class VideoParameters
    {
        [ProtoMember(1)]
        public VideoMode Mode { get; set; }

        /// <summary>
        /// Plain ints with no units or range checks here; the porch and sync values pass through as
        /// given.
        /// </summary>
        [ProtoMember(2)]
        public int PixelClock { get; set; }

        [ProtoMember(3)]
        public int HorizontalFrontPorch { get; set; }

        [ProtoMember(4)]
        public int HorizontalBackPorch { get; set; }

        [ProtoMember(5)]
        public int HorizontalSync { get; set; }

        [ProtoMember(6)]
        public int VerticalFrontPorch { get; set; }

        [ProtoMember(7)]
        public int VerticalBackPorch { get; set; }

        [ProtoMember(8)]
        public int VerticalSync { get; set; }
    }

    [Serializable]
    [ProtoContract]
    public class VideoMode
    {
        [ProtoMember(1)]
        public Size FrameSize { get; set; }

        /// <summary>
        /// A double, so rates that are not whole numbers can be carried. Interlacing is a separate
        /// flag.
        /// </summary>
        [ProtoMember(2)]
        public double FrameRate { get; set; }

        [ProtoMember(3)]
        public bool IsInterlaced { get; set; }
    }

    [Serializable]
    [ProtoContract]
    public class Size
    {
        [ProtoMember(1)]
        public int Width { get; set; }

        [ProtoMember(2)]
        public int Height { get; set; }
    }
}
