using System;
using System.Runtime.InteropServices;
using System.Net;

namespace Garvevik.Common
{
	/// <summary>This class defines the datatypes used.</summary>
	public sealed class GarvevikTypes
	{
        /// <summary>The maximum stream address size.</summary>
        public const int MaxStreamAddressSize = 128;

		/// <summary>The maximum count of overlays.</summary>
		public const uint MaxOverlay = 19;

		/// <summary>The maximum size of a buffer.</summary>
		public const uint MaxBufferCount = 58;

		/// <summary>The minimum value of the supported target bitrate.</summary>
		public const uint MinEncodingTargetBitrate = 100;

		/// <summary>The maximum value of the supported target bitrate.</summary>
		public const uint MaxEncodingTargetBitrate = 50000;

		/// <summary>Private constructor to make sure nobody will ever attempt to create this class.</summary>
		private GarvevikTypes()
		{
		}

		#region Encoding / Decoding structures

		/// <summary>Enum that represents which streaming server implementation is being used.
		/// Used to differentiate the protocol used, eg RTP/RTSP and RTP/RTMP.</summary>
		public enum StreamingServer
		{
			/// <summary>Indicates WOWZA.</summary>
			WOWZA = 0,

			/// <summary>Indicates Ustream.</summary>
			UStream,

			/// <summary>Indicates Justin.tv.</summary>
			JustinTV,

			/// <summary>Indicates LiveStream.</summary>
			LiveStream,

			/// <summary>Indicates Nil.</summary>
			Unknown
		};

		/// <summary>Enum that represents which type of streaming connection is to be used.</summary>
		public enum StreamingType
		{
			/// <summary>Indicates TCP as the transport and RTP/RTSP/SDP as the protocol.</summary>
			Rtsp = 0,

			/// <summary>Indicates TCP as the transport and RTP/RTMP as the protocol.</summary>
			Rtmp
		};

		/// <summary>Enum that represents streaming protocol to be used.</summary>
		public enum StreamingProtocol
		{
			/// <summary>Indicates nil.</summary>
			Invalid,

			/// <summary>Indicates UDP/RTP protocol with "Unicast" traffic.</summary>
			UdpUnicast,

			/// <summary>Indicates UDP/RTP protocol with "Multicast" traffic.</summary>
			UdpMulticast,

			/// <summary>Indicates TCP/RTP protocol with RTSP or RTMP channel.</summary>
			Tcp,
		};

		/// <summary>Enum used to indicate the port we wish to use for capturing.</summary>
		public enum VideoInPort
		{
			/// <summary>HDMI Input port.</summary>
			Hdmi = 0,

			/// <summary>Number of input ports.</summary>
			Count,

			/// <summary>Requests the engine to figure out which is the active input port.</summary>
			Nil = -1,
		};

		/// <summary>Enum used to indicate the port we wish to use for displaying.</summary>
		public enum VideoOutPort
		{
			/// <summary>HDMI Output port.</summary>
			Hdmi = 0,

			/// <summary>VGA Output port.</summary>
			Vga,

			/// <summary>Number of output ports.</summary>
			Count,

			/// <summary>Requests the engine to figure out which is the active output port.</summary>
			Nil = -1,
		};

		/// <summary>Enum used to indicate the port used for audio capture.</summary>
		public enum AudioInPort
		{
			/// <summary>HDMI Input port.</summary>
			Hdmi = 0,

			/// <summary>Analog Input port.</summary>
			Analog = 1,

			/// <summary>Total Analog Input port.</summary>
			Count = 2,

			/// <summary>Input port which is used for audio capture is not defined.</summary>
			Nil = -1,
		};

		/// <summary>Enum used to indicate the port used for audio playback.</summary>
		public enum AudioOutPort
		{
			/// <summary>HDMI Audio Output port.</summary>
			Hdmi = 0,

			/// <summary>Analog Audio Output port.</summary>
			Analog = 1,

			/// <summary>Total Analog Input port.</summary>
			Count = 2,

			/// <summary>Input port which is used for audio playback is not defined.</summary>
			Nil = -1,
		};

		/// <summary>Enum used to indicate color profile used while displaying the captured video.</summary>
		[System.Flags]
		public enum ProcAmpPresence
		{
			/// <summary>None.</summary>
			None = 0,

			/// <summary>If we use client provided value for display settings brightness.</summary>
			BrightnessPresent = 1,

			/// <summary>If we use client provided value for display settings contrast.</summary>
			ContrastPresent = 2,

			/// <summary>If we use client provided value for display settings saturation.</summary>
			SaturationPresent = 4,

			/// <summary>If we use client provided value for display settings hue.</summary>
			HuePresent = 8
		};

		#endregion

		#region Video utility structures

		/// <summary>Descriptor that represents a position.</summary>
		[System.Serializable]
		public struct Pos
		{
			/// <summary>X co-ordinate value for position.</summary>
			public int X;

			/// <summary>Y co-ordinate value for position.</summary>
			public int Y;

			/// <summary>Initializes a new instance of the <see cref="Pos"/>class.
			/// Position is initialized based on co-ordinate values.
			/// </summary>
			/// <param name="x">The X co-ordinate value.</param>
			/// <param name="y">The Y co-ordinate value.</param>
			public Pos(int x, int y)
			{
				// Any signed coordinates are stored as given, including negative ones.
				X = x;
				Y = y;
			}

			/// <summary>
			/// Performs equality comparison between the two operands. 
			/// </summary>
			///<param name = "value1">First Pos operand.</param>
			///<param name = "value2">Second Pos operand.</param>
			///<returns>Equality value.</returns>
			public static bool operator ==(Pos value1, Pos value2)
			{
				if ((object)value1 == null)
					return false;
				if ((object)value2 == null)
					return false;
				return (value1.Equals(value2));
			}

			/// <summary>
			/// Performs inequality comparison between the two operands. 
			/// </summary>
			///<param name = "value1">First Pos operand.</param>
			///<param name = "value2">Second Pos operand.</param>
			///<returns>Inequality value.</returns>
			public static bool operator !=(Pos value1, Pos value2)
			{
				// != is defined as the negation of ==, so the two stay consistent; changing Equals
				// changes both.
				return !(value1 == value2);
			}

			/// <summary>
			/// Performs equality comparison between this object and the object passed. 
			/// </summary>
			///<param name = "obj"> Object to compare against. </param>
			///<returns>Equality comparison result.</returns>
			public override bool Equals(object obj)
			{
				if (obj == null)
				{
					return false;
				}

				// The exact type check rejects a boxed value of any other type before the unboxing
				// cast below, which would otherwise throw InvalidCastException.
				if (GetType() != obj.GetType())
				{
					return false;
				}

				Pos pos = (Pos)obj;
				// Both signed coordinates must match exactly, so (0, 0) and (0, -0) are equal, but
				// (1, 0) and (0, 1) are not.
				return ((X == pos.X) && (Y == pos.Y));
			}

			/// <summary>
			/// Gets hash code in this class.
			/// </summary>
			///<returns> HashCode value.</returns>
			public override int GetHashCode()
			{
				// An Int32 hashes to itself, so Pos(3, 5) hashes to 3 ^ 5 = 6. Swapped coordinates
				// such as (1, 2) and (2, 1) share a hash, and Equals then tells them apart.
				return (X.GetHashCode() ^ Y.GetHashCode());
			}

            ///<summary>
            /// Formates given object into a string representation. Here the string is in the following format: "(X, Y)" where X and Y are Int32 values.
            /// Also note that this class is not a composite format, thus calls to custom ToString() will not be able to span multiple arguments or literals.
			///</summary>
			///<returns> Return string of the given format</returns>
			public override string ToString()
			{
				// Invariant culture keeps the text independent of the thread culture, e.g. Pos(-4,
				// 7) always gives "(-4, 7)".
				return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0}, {1})", X, Y);
			}
		};

		/// <summary>Descriptor that represents a size.</summary>
		[System.Serializable]
		public struct Size
		{
			/// <summary>Width value.</summary>
			public uint Width;

			/// <summary>Height value.</summary>
			public uint Height;

			/// <summary>Initializes a new instance of the <see cref="Size"/> class.
			/// Size is initialized based on heigth and width values.
			/// </summary>
			/// <param name="width">The Width value.</param>
			/// <param name="height">The Height value.</param>
			public Size(uint width, uint height)
			{
				// Both values are unsigned, so a negative size cannot be stored, and zero is
				// accepted as given.
				Width = width;
				Height = height;
			}

			/// <summary>
			/// Performs equality comparison between the two operands. 
			/// </summary>
			///<param name = "value1">First Size operand.</param>
			///<param name = "value2">Second Size operand.</param>
			///<returns>Equality value.</returns>
			public static bool operator ==(Size value1, Size value2)
			{
				if ((object)value1 == null)
					return false;
				if ((object)value2 == null)
					return false;
				return (value1.Equals(value2));
			}

			/// <summary>
			/// Performs inequality comparison between the two operands. 
			/// </summary>
			///<param name = "value1">First Size operand.</param>
			///<param name = "value2">Second Size operand.</param>
			///<returns>Inequality value.</returns>
			public static bool operator !=(Size value1, Size value2)
			{
				return !(value1 == value2);
			}

			/// <summary>
			/// Performs equality comparison between this object and the object passed. 
			/// </summary>
			///<param name = "obj"> Object to compare against. </param>
			///<returns>Equality comparison result.</returns>
			public override bool Equals(object obj)
			{
				if (obj == null)
				{
					return false;
				}

				// This is the same exact-type check as in Pos, which guards the unboxing cast
				// below.
				if (GetType() != obj.GetType())
				{
					return false;
				}

				Size size = (Size)obj;
				// Width and Height are unsigned, so only non-negative sizes exist, and a zero
				// width or height compares like any other value.
				return ((Height == size.Height) && (Width == size.Width));
			}

			/// <summary>
			/// Gets hash code in this class.
			/// </summary>
			///<returns> HashCode value.</returns>
			public override int GetHashCode()
			{
				// Size(1920, 1080) and Size(1080, 1920) both hash to 1920 ^ 1080 = 952 while being
				// unequal.
				return (Height.GetHashCode() ^ Width.GetHashCode());
			}

			///<summary>
			/// Formates given object into a string representation. Where Format is "x & y" where x is UInt32 value of width and
			/// y is UInt32 value of height.  Also note that this class is not a composite format, thus calls to custom ToString() will not be able
			/// to span multiple arguments or literals.
			///</summary>
			///<returns> Return string of the given format</returns>
			public override string ToString()
			{
				// Width comes first, e.g. Size(1920, 1080) prints "1920 x 1080".
				return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} x {1}", Width, Height);
			}
		};

		/// <summary>Descriptor that represents a rectangular region.</summary>
		[System.Serializable]
		public struct Rect
		{
			/// <summary>The position.</summary>
			public Pos Position;

			/// <summary>The size.</summary>
			public Size Size;

			/// <summary>
			/// Performs equality comparison between the two operands. 
			/// </summary>
			///<param name = "value1">First Rect operand.</param>
			///<param name = "value2">Second Rect operand.</param>
			///<returns>Equality value.</returns>
			public static bool operator ==(Rect value1, Rect value2)
			{
				if ((object)value1 == null)
					return false;
				if ((object)value2 == null)
					return false;
				return (value1.Equals(value2));
			}

			/// <summary>
			/// Performs inequality comparison between the two operands. 
			/// </summary>
			///<param name = "value1">First Size operand.</param>
			///<param name = "value2">Second Size operand.</param>
			///<returns>Inequality value.</returns>
			public static bool operator !=(Rect value1, Rect value2)
			{
				return !(value1 == value2);
			}

			/// <summary>
			/// Performs equality comparison between this object and the object passed. 
			/// </summary>
			///<param name = "obj"> Object to compare against. </param>
			///<returns>Equality comparison result.</returns>
			public override bool Equals(object obj)
			{
				if (obj == null)
				{
					return false;
				}

				// This is the same exact-type check, which guards the cast to Rect.
				if (GetType() != obj.GetType())
				{
					return false;
				}

				Rect ret = (Rect)obj;

				// Pos and Size == defer to their Equals, so all four numbers X, Y, Width and
				// Height must match.
				return (Position == ret.Position && Size == ret.Size);
			}

			/// <summary>
			/// Gets hash code in this class.
			/// </summary>
			///<returns> HashCode value.</returns>
			public override int GetHashCode()
			{
				// In effect this is X ^ Y ^ Width ^ Height, so a 640 x 480 rectangle at (0, 0)
				// hashes to 640 ^ 480.
				return (Position.GetHashCode() ^ Size.GetHashCode());
			}

			///<summary>
			/// Formates given object into a string representation. Where Format is "SizeHeight x Width @ Position.HorizontalPosition, Position.VerticalPosition"
			/// Also note that this class is not a composite format, thus calls to custom ToString() will not be able to span multiple arguments or literals.
			///</summary>
			///<returns> Return string of the given format</returns>
			public override string ToString()
			{
				// Size is printed before Position, e.g. 640 x 480 at (10, 20) prints "640 x 480 @
				// (10, 20)".
				return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} @ {1}", Size, Position);
			}
		};

		#endregion

		#region VideoIn / VideoOut structures

		/// <summary>Descriptor that represents a Video Mode</summary>
		[System.Serializable]
		public struct VideoMode
		{
			/// <summary>The video frame size in pixels.</summary>
			public Size FrameSize;

			/// <summary>The frame rate in FPS.</summary>
			public uint FrameRate;

			/// <summary>Flag indicating that the video is interlaced.</summary>
			[MarshalAs(UnmanagedType.Bool)]
			public bool Interlaced;
            
			/// <summary>
			/// Performs equality comparison between the two operands. 
			/// </summary>
			///<param name = "value1">First VideoMode operand.</param>
			///<param name = "value2">Second VideoMode operand.</param>
			///<returns>Equality value.</returns>
			public static bool operator ==(VideoMode value1, VideoMode value2)
			{
				if ((object)value1 == null)
					return false;
				if ((object)value2 == null)
					return false;
				return (value1.Equals(value2));
			}

			/// <summary>
			/// Performs inequality comparison between the two operands. 
			/// </summary>
			///<param name = "value1">First VideoMode operand.</param>
			///<param name = "value2">Second VideoMode operand.</param>
			///<returns>Inequality value.</returns>
			public static bool operator !=(VideoMode value1, VideoMode value2)
			{
				return !(value1 == value2);
			}

			/// <summary>
			/// Performs <a href="http://en.wikipedia.org/wiki/Less-than_sign">less-than</a> comparison between the two operands.
			/// This will compare the frame widths first, then the frame heights if those are the same, and then the frame rates
			/// if those are the same, too.
			/// </summary>
			///<param name = "value1">First VideoMode operand.</param>
			///<param name = "value2">Second VideoMode operand.</param>
			///<returns>Less-than comparison value.</returns>
			public static bool operator <(VideoMode value1, VideoMode value2)
			{
				// Width decides first, then Height, and FrameRate only when both sizes match. For
				// example, 1280 x 720 at 60 is less than 1920 x 1080 at 30 because the widths
				// already differ.
				if (value1.FrameSize.Width == value2.FrameSize.Width)
				{
					if (value1.FrameSize.Height == value2.FrameSize.Height)
						return (value1.FrameRate < value2.FrameRate);
					return (value1.FrameSize.Height < value2.FrameSize.Height);
				}
				return (value1.FrameSize.Width < value2.FrameSize.Width);
			}

			/// <summary>
			/// Performs <a href="http://en.wikipedia.org/wiki/Greater-than_sign">greater-than</a> comparison between the two operands.
			/// This will compare the frame widths first, then the frame heights if those are the same, and then the frame rates
			/// if those are the same, too.
			/// </summary>
			///<param name = "value1">First VideoMode operand.</param>
			///<param name = "value2">Second VideoMode operand.</param>
			///<returns>Greater-than comparison value.</returns>
			public static bool operator >(VideoMode value1, VideoMode value2)
			{
				// This mirrors the less-than operator. For any pair, at most one of < and > is
				// true, and both are false when Width, Height and FrameRate all match.
				if (value1.FrameSize.Width == value2.FrameSize.Width)
				{
					if (value1.FrameSize.Height == value2.FrameSize.Height)
						return (value1.FrameRate > value2.FrameRate);
					return (value1.FrameSize.Height > value2.FrameSize.Height);
				}
				return (value1.FrameSize.Width > value2.FrameSize.Width);
			}
            
			/// <summary>
			/// Performs equality comparison between this object and the object passed. 
			/// </summary>
			///<param name = "obj"> Object to compare against. </param>
			///<returns>Equality comparison result.</returns>
			public override bool Equals(object obj)
			{
				if (obj == null)
				{
					return false;
				}

				if (GetType() != obj.GetType())
				{
					return false;
				}

				VideoMode vidMode = (VideoMode)obj;
				// Unlike < and >, equality includes Interlaced, so a sort by < can place unequal
				// modes next to each other as ties.
				return (FrameSize == vidMode.FrameSize && FrameRate == vidMode.FrameRate && Interlaced == vidMode.Interlaced);
			}

			/// <summary>
			/// Gets hash code in this class.
			/// </summary>
			///<returns> HashCode value.</returns>
			public override int GetHashCode()
			{
				// A uint hashes to its own bit pattern and a bool to 1 or 0. So 1920 x 1080 at 60
				// progressive hashes to 1920 ^ 1080 ^ 60 ^ 0 = 900.
				return (FrameSize.GetHashCode() ^ FrameRate.GetHashCode() ^ Interlaced.GetHashCode());
			}

			///<summary>
			/// Formates given object into a string representation. Where Format is "Frame size = FrameSizeHeight x FrameSizeWidth, Frame rate = framerate interlaced = false"
			/// Also note that this class is not a composite format, thus calls to custom ToString() will not be able to span multiple arguments or literals.
			///</summary>
			///<returns> Return string of the given format</returns>
			public override string ToString()
			{
				// FrameSize expands through Size.ToString, e.g. "Frame size = 1920 x 1080, Frame
				// rate = 60 interlaced = False".
				return string.Format(System.Globalization.CultureInfo.InvariantCulture, "Frame size = {0}, Frame rate = {1} interlaced = {2}", FrameSize, FrameRate, Interlaced);
			}
		};

		/// <summary>Descriptor that represents Video Paramters</summary>
		[System.Serializable]
		public struct VideoParameters
		{
			/// <summary>Video mode.</summary>
			public VideoMode Mode;

			/// <summary>Pixel clock, in unspecified units.</summary>
			public uint PixelClock;

			/// <summary>The number of pixels in a scanline from the start of HSync to the start of active video.</summary>
			public uint HorizontalFrontPorch;

			/// <summary>The number of pixels in a scanline from the end of active video to the start of HSync.</summary>
			public uint HorizontalBackPorch;

			/// <summary>The number of pixels in a scanline of the HSync pulse.</summary>
			public uint HorizontalSync;

			/// <summary>The number of lines in a field from the start of VSync to the start of active video.</summary>
			public uint VerticalFrontPorch;

			/// <summary>The number of lines in a field from the end of active video to the start of VSync.</summary>
			public uint VerticalBackPorch;

			/// <summary>The number of lines in a field of the VSync pulse.</summary>
			public uint VerticalSync;

			/// <summary>
			/// Performs equality comparison between the two operands. 
			/// </summary>
			///<param name = "value1">First VideoParameters operand.</param>
			///<param name = "value2">Second VideoParameters operand.</param>
			///<returns>Equality value.</returns>
			public static bool operator ==(VideoParameters value1, VideoParameters value2)
			{
				if ((object)value1 == null)
					return false;
				if ((object)value2 == null)
					return false;
				return (value1.Equals(value2));
			}

			/// <summary>
			/// Performs inequality comparison between the two operands. 
			/// </summary>
			///<param name = "value1">First VideoParameters operand.</param>
			///<param name = "value2">Second VideoParameters operand.</param>
			///<returns>Inequality value.</returns>
			public static bool operator !=(VideoParameters value1, VideoParameters value2)
			{
				return !(value1 == value2);
			}
            
			/// <summary>
			/// Performs equality comparison between this object and the object passed. 
			/// </summary>
			///<param name = "obj"> Object to compare against. </param>
			///<returns>Equality comparison result.</returns>
			public override bool Equals(object obj)
			{
				if (obj == null)
				{
					return false;
				}

				if (GetType() != obj.GetType())
				{
					return false;
				}

				VideoParameters videoParam = (VideoParameters)obj;
				// Mode is compared through VideoMode ==, so Interlaced counts here too, along with
				// every timing field.
				return ((Mode == videoParam.Mode)
					&& (PixelClock == videoParam.PixelClock)
					&& (HorizontalFrontPorch == videoParam.HorizontalFrontPorch)
					&& (HorizontalBackPorch == videoParam.HorizontalBackPorch)
					&& (HorizontalSync == videoParam.HorizontalSync)
					&& (VerticalFrontPorch == videoParam.VerticalFrontPorch)
					&& (VerticalBackPorch == videoParam.VerticalBackPorch)
					&& (VerticalSync == videoParam.VerticalSync));
			}

			/// <summary>
			/// Gets hash code in this class.
			/// </summary>
			///<returns> HashCode value.</returns>
			public override int GetHashCode()
			{
				return (Mode.GetHashCode()
					^ PixelClock.GetHashCode()
					^ HorizontalFrontPorch.GetHashCode()
					^ HorizontalBackPorch.GetHashCode()
					^ HorizontalSync.GetHashCode()
					^ VerticalFrontPorch.GetHashCode()
					^ VerticalBackPorch.GetHashCode()
					^ VerticalSync.GetHashCode());
			}

			///<summary>
			/// Formates given object into a string representation. Where Format is @"Mode = mode_str, PixelClock = 9, Horizontal front porch = 5, Horizontal back porch = 6, 
			/// Horizontal sync = 2, Vertical front porch = 3, Vertical back porch = 4, Vertical sync = 1"
			/// Also note that this class is not a composite format, thus calls to custom ToString() will not be able to span multiple arguments or literals.
			///</summary>
			///<returns> Return string of the given format</returns>
			public override string ToString()
			{
				// Mode expands through VideoMode.ToString, which in turn expands Size, so this one
				// string nests three formats.
				return string.Format(System.Globalization.CultureInfo.InvariantCulture, "Mode = {0}, PixelClock = {1}, Horizontal front porch = {2}, Horizontal back porch = {3}, Horizontal sync = {4}, Vertical front porch = {5}, Vertical back porch = {6}, Vertical sync = {7}",
									 Mode, PixelClock, HorizontalFrontPorch, HorizontalBackPorch, HorizontalSync, VerticalFrontPorch, VerticalBackPorch, VerticalSync);
			}
		};

		/// <summary>Enum used to indicate how the rate with which the frames are captured should be divided.
		/// Primarily used in context of capture and redundant encoding.</summary>
		public enum CaptureFpsDiv
		{
			/// <summary>Use all frames.</summary>
			Div1 = 1,

			/// <summary>Capture half of the available frames.</summary>
			Div2,

			/// <summary>Capture 1/3td of time.</summary>
			Div3,

			/// <summary>Capture 1/5th of time.</summary>
			Div5 = 5,

			/// <summary>Capture 1/6th of time.</summary>
			Div6,

			/// <summary>Capture 1/10th of time.</summary>
			Div10 = 10,

			/// <summary>Capture 1/15th of time.</summary>
			Div15 = 15,

			/// <summary>Capture 1/30th of time.</summary>
			Div30 = 30
		};

		/// <summary>Descriptor that represents Capture Param</summary>
		[System.Serializable]
		public struct CaptureParam
		{
			/// <summary>Port Id.</summary>
			public VideoInPort Port;

			/// <summary>Capture frame rate divider.</summary>
			public CaptureFpsDiv FrameRateDiv;

			/// <summary>
			/// Performs equality comparison between the two operands. 
			/// </summary>
			///<param name = "value1">First VideoParameters operand.</param>
			///<param name = "value2">Second VideoParameters operand.</param>
			///<returns>Equality value.</returns>
			public static bool operator ==(CaptureParam value1, CaptureParam value2)
			{
				if ((object)value1 == null)
					return false;
				if ((object)value2 == null)
					return false;
				return (value1.Equals(value2));
			}

			/// <summary>
			/// Performs inequality comparison between the two operands. 
			/// </summary>
			///<param name = "value1">First VideoParameters operand.</param>
			///<param name = "value2">Second VideoParameters operand.</param>
			///<returns>Inequality value.</returns>
			public static bool operator !=(CaptureParam value1, CaptureParam value2)
			{
				return !(value1 == value2);
			}
            
			/// <summary>
			/// Performs equality comparison between this object and the object passed. 
			/// </summary>
			///<param name = "obj"> Object to compare against. </param>
			///<returns>Equality comparison result.</returns>
			public override bool Equals(object obj)
			{
				if (obj == null)
				{
					return false;
				}

				if (GetType() != obj.GetType())
				{
					return false;
				}

				CaptureParam capParam = (CaptureParam)obj;
				// Port is compared by value, so Nil (-1) equals only another Nil.
				return ((Port == capParam.Port)
					&& (FrameRateDiv == capParam.FrameRateDiv));
			}

			/// <summary>
			/// Gets hash code in this class.
			/// </summary>
			///<returns> HashCode value.</returns>
			public override int GetHashCode()
			{
				// An int-based enum hashes to its underlying value, so Hdmi (0) with Div2 (2)
				// hashes to 0 ^ 2 = 2.
				return (Port.GetHashCode()
					^ FrameRateDiv.GetHashCode());
			}

			///<summary>
			/// Formates given object into a string representation. Where Format is @"CaptureParam port = {port}, frame rate divisor = {frameRateDivisor}"
			/// Also note that this class is not a composite format, thus calls to custom ToString() will not be able to span multiple arguments or literals.
			///</summary>
			///<returns> Return string of the given format</returns>
			public override string ToString()
			{
				// The enums print by name, e.g. "CaptureParam port = Hdmi, frame rate divisor =
				// Div2". A value that is not a defined member prints as its number.
				return string.Format(System.Globalization.CultureInfo.InvariantCulture, "CaptureParam port = {0}, frame rate divisor = {1}",
					Port, FrameRateDiv);
			}
		};

		/// <summary>Descriptor that represents a video procamp</summary>
		[System.Serializable]
		public struct ProcAmp
		{
			/// <summary>Which of the brightness, contrast, etc. are valid; see the
			/// @ref gst_video_proc_amp_presence enumeration values.</summary>
			public ProcAmpPresence Presence;

			/// <summary>The video brightness value.</summary>
			public uint Brightness;

			/// <summary>The video contrast value.</summary>
			public uint Contrast;

			/// <summary>The video saturation value.</summary>
			public uint Saturation;

			/// <summary>The video hue value.</summary>
			public int Hue;
            
			/// <summary>
			/// Performs equality comparison between the two operands. 
			/// </summary>
			///<param name = "value1">First ProcAmp operand.</param>
			///<param name = "value2">Second ProcAmp operand.</param>
			///<returns>Equality value.</returns>
			public static bool operator ==(ProcAmp value1, ProcAmp value2)
			{
				if ((object)value1 == null)
					return false;
				if ((object)value2 == null)
					return false;
				return (value1.Equals(value2));
			}

			/// <summary>
			/// Performs inequality comparison between the two operands. 
			/// </summary>
			///<param name = "value1">First ProcAmp operand.</param>
			///<param name = "value2">Second ProcAmp operand.</param>
			///<returns>Inequality value.</returns>
			public static bool operator !=(ProcAmp value1, ProcAmp value2)
			{
				return !(value1 == value2);
			}
            
			/// <summary>
			/// Performs equality comparison between this object and the object passed. 
			/// </summary>
			///<param name = "obj"> Object to compare against. </param>
			///<returns>Equality comparison result.</returns>
			public override bool Equals(object obj)
			{
				if (obj == null)
				{
					return false;
				}

				if (GetType() != obj.GetType())
				{
					return false;
				}

				ProcAmp procAmp = (ProcAmp)obj;
				// All values are compared whatever the Presence bits say. A brightness that its
				// flag marks as unused still makes two ProcAmps unequal.
				return ((Presence == procAmp.Presence)
				&& (Brightness == procAmp.Brightness)
				&& (Contrast == procAmp.Contrast)
				&& (Saturation == procAmp.Saturation)
				&& (Hue == procAmp.Hue));
			}

			/// <summary>
			/// Gets hash code in this class.
			/// </summary>
			///<returns> HashCode value.</returns>
			public override int GetHashCode()
			{
				return (Presence.GetHashCode()
				^ Brightness.GetHashCode()
				^ Contrast.GetHashCode()
				^ Saturation.GetHashCode()
				^ Hue.GetHashCode());
			}

			///<summary>
			/// Formates given object into a string representation. Where Format is @"ProcAmp flags = {procAmpPresence}, {procAmpBrightnessval},  {procAmpContrastVal}, {procAmpSaturationVal}, {procAmpHueVal}"
			/// Also note that this class is not a composite format, thus calls to custom ToString() will not be able to span multiple arguments or literals.
			///</summary>
			///<returns> Return string of the given format</returns>
			public override string ToString()
			{
				// Presence is a flags enum, so several set bits print as a comma-separated list,
				// e.g. "BrightnessPresent, HuePresent". No bits print as "None".
				return string.Format(System.Globalization.CultureInfo.InvariantCulture, @"ProcAmp flags = {0}, brightness = {1},  contrast = {2}, saturation = {3}, hue = {4}",
									 Presence, Brightness, Contrast, Saturation, Hue);
			}
		}

		/// <summary>Descriptor used to set our display parameters.</summary>
		[System.Serializable]
		public struct DisplayParam
		{
			/// <summary>Port Id.</summary>
			public VideoOutPort Port;

			/// <summary>Flag to indicate whether at present we are supposed to be running
			/// the output display or not.</summary>
			[MarshalAs(UnmanagedType.Bool)]
			public bool Enable;

			/// <summary>Whether or not to use the connected monitor's native preferred mode.
			/// If this is set, then the VideoParam member will be ignored.</summary>
			[MarshalAs(UnmanagedType.Bool)]
			public bool UsePreferredMode;

			/// <summary>The display video parameters that we want/have; ignored of UsePreferredMode
			/// is set to TRUE.</summary>
			public VideoParameters VideoParam;

			/// <summary>The video color parameters for this display; pass NULL to leave
			/// the currently-set parameters alone, ignored entirely if Enable is FALSE.</summary>
			public ProcAmp ProcAmp;

			/// <summary>Whether or not to keep the aspect ratio of the video when doing
			/// scaling or resizing.</summary>
			[MarshalAs(UnmanagedType.Bool)]
			public bool KeepAspectRatio;

			/// <summary>Whether or not we should enable scaling up the video size from
			/// the original source size, to try and fill the entire output display.</summary>
			[MarshalAs(UnmanagedType.Bool)]
			public bool DoNotScaleUp;

			/// <summary>Desired rotation angle of video.</summary>
			public Pivot Pivot;

			/// <summary>Desired reflection mode of video.</summary>
			public Flip Flip;
            
			/// <summary>
			/// Performs equality comparison between the two operands. 
			/// </summary>
			///<param name = "value1">First DisplayParam operand.</param>
			///<param name = "value2">Second DisplayParam operand.</param>
			///<returns>Equality value.</returns>
			public static bool operator ==(DisplayParam value1, DisplayParam value2)
			{
				if ((object)value1 == null)
					return false;
				if ((object)value2 == null)
					return false;
				return (value1.Equals(value2));
			}

			/// <summary>
			/// Performs inequality comparison between the two operands. 
			/// </summary>
			///<param name = "value1">First DisplayParam operand.</param>
			///<param name = "value2">Second DisplayParam operand.</param>
			///<returns>Inequality value.</returns>
			public static bool operator !=(DisplayParam value1, DisplayParam value2)
			{
				return !(value1 == value2);
			}
            
			/// <summary>
			/// Performs equality comparison between this object and the object passed. 
			/// </summary>
			///<param name = "obj"> Object to compare against. </param>
			///<returns>Equality comparison result.</returns>
			public override bool Equals(object obj)
			{
				if (obj == null)
				{
					return false;
				}

				if (GetType() != obj.GetType())
				{
					return false;
				}

				DisplayParam dispParam = (DisplayParam)obj;
				// Every field is compared, including VideoParam while UsePreferredMode is set and
				// ProcAmp while Enable is false. Fields that the native side ignores still make
				// two values unequal.
				return ((Port == dispParam.Port)
				&& (Enable == dispParam.Enable)
				&& (UsePreferredMode == dispParam.UsePreferredMode)
				&& (VideoParam == dispParam.VideoParam)
				&& (ProcAmp == dispParam.ProcAmp)
				&& (KeepAspectRatio == dispParam.KeepAspectRatio)
				&& (DoNotScaleUp == dispParam.DoNotScaleUp)
				&& (Pivot == dispParam.Pivot)
				&& (Flip == dispParam.Flip));
			}

			/// <summary>
			/// Gets hash code in this class.
			/// </summary>
			///<returns> HashCode value.</returns>
			public override int GetHashCode()
			{
				return (Port.GetHashCode()
				^ Enable.GetHashCode()
				^ UsePreferredMode.GetHashCode()
				^ VideoParam.GetHashCode()
				^ ProcAmp.GetHashCode()
				^ KeepAspectRatio.GetHashCode()
				^ DoNotScaleUp.GetHashCode()
				^ Pivot.GetHashCode()
				^ Flip.GetHashCode());
			}

			///<summary>
			/// Formates given object into a string representation.
			/// Also note that this class is not a composite format, thus calls to custom ToString() will not be able to span multiple arguments or literals.
			///</summary>
			///<returns> Return string of the given format</returns>
			public override string ToString()
			{
				// The text is labelled "scaling enabled", so it shows the negation of
				// DoNotScaleUp. A value with DoNotScaleUp false prints "scaling enabled = True".
				return string.Format(System.Globalization.CultureInfo.InvariantCulture, @"DisplayParam port = {0}, enabled = {1}, use preferred mode = {2}, video param = {3}, proc amp = {4}, keep aspect ratio = {5}, scaling enabled = {6}, pivot = {7}, flip = {8}",
									 Port, Enable, UsePreferredMode, VideoParam, ProcAmp, KeepAspectRatio, !DoNotScaleUp, Pivot, Flip);
			}
		};
		#endregion

		#region Overlay Engine structures

		/// <summary>
		/// Descriptor that represents the format and layout of image data used for image composition.
		/// Our pixel representation is compliant with the US Federal Government's MILSTD2500B standard
		/// for alpha blend colors, which leaves them in non-premultiplied form.
		/// </summary>
		[System.Serializable]
		[StructLayout(LayoutKind.Explicit)]
		public struct ArgbPixel
		{
			/// <summary>Blue color component.</summary>
			[FieldOffset(0)]
			public byte Blue;

			/// <summary>Green color component.</summary>
			[FieldOffset(1)]
			public byte Green;

			/// <summary>Red color component.</summary>
			[FieldOffset(2)]
			public byte Red;

			/// <summary>Alpha blend component.</summary>
			[FieldOffset(3)]
			public byte Alpha;
            
			/// <summary>
			/// Performs equality comparison between the two operands. 
			/// </summary>
			///<param name = "value1">First ArgbPixel operand.</param>
			///<param name = "value2">Second ArgbPixel operand.</param>
			///<returns>Equality value.</returns>
			public static bool operator ==(ArgbPixel value1, ArgbPixel value2)
			{
				if ((object)value1 == null)
					return false;
				if ((object)value2 == null)
					return false;
				return (value1.Equals(value2));
			}

			/// <summary>
			/// Performs inequality comparison between the two operands. 
			/// </summary>
			///<param name = "value1">First ArgbPixel operand.</param>
			///<param name = "value2">Second ArgbPixel operand.</param>
			///<returns>Inequality value.</returns>
			public static bool operator !=(ArgbPixel value1, ArgbPixel value2)
			{
				return !(value1 == value2);
			}

			/// <summary>
			/// Performs equality comparison between this object and the object passed. 
			/// </summary>
			///<param name = "obj"> Object to compare against. </param>
			///<returns>Equality comparison result.</returns>
			public override bool Equals(object obj)
			{
				if (obj == null)
				{
					return false;
				}

				if (GetType() != obj.GetType())
				{
					return false;
				}

				ArgbPixel argbPixel = (ArgbPixel)obj;
				// All four channels must match, including Alpha, so two fully transparent pixels
				// with different colour bytes are unequal.
				return ((Blue == argbPixel.Blue)
					&& (Green == argbPixel.Green)
					&& (Red == argbPixel.Red)
					&& (Alpha == argbPixel.Alpha));
			}

			/// <summary>
			/// Gets hash code in this class.
			/// </summary>
			///<returns> HashCode value.</returns>
			public override int GetHashCode()
			{
				// Each byte hashes to its own value, so pixels with the same four channel values
				// in a different order, such as Red 1 Green 2 and Red 2 Green 1, share a hash.
				return (Alpha.GetHashCode()
					^ Red.GetHashCode()
					^ Green.GetHashCode()
					^ Blue.GetHashCode());
			}

			///<summary>
			/// Formates given object into a string representation. Where Format is @"ArgbPixel = [Alpha, Red, Green, Blue]"
			/// Also note that this class is not a composite format, thus calls to custom ToString() will not be able to span multiple arguments or literals.
			///</summary>
			///<returns> Return string of the given format</returns>
			public override string ToString()
			{
				// The channels print as Alpha, Red, Green, Blue, which is the reverse of their
				// byte offsets, with Blue at offset 0. Alpha 255, Red 16, Green 32, Blue 48 prints
				// "ArgbPixel = [255, 16, 32, 48]".
				return string.Format(System.Globalization.CultureInfo.InvariantCulture, @"ArgbPixel = [{0}, {1}, {2}, {3}]", this.Alpha, this.Red, this.Green, this.Blue);
			}
		}

		/// <summary>Descriptor that represents an area of pixels and the memory that contains them.</summary>
		[System.Serializable]
		public struct Pixmap
		{
			/// <summary>The buffer ID.</summary>
			public uint Id;

			/// <summary>The pixmap size.</summary>
			public Size Size;

			/// <summary>A pointer to memory containing the pixels, treated as an array of
			/// GarvevikArgbPixels.  This field is ignored in REF-to-INPUT, INPUT-to-REF and
			/// REF-to-OUTPUT transfers, which operate on a completely-handled-in-hardware
			/// buffer, and use GarvevikVideoInReferenceBuffer and GarvevikVideoOutReferenceBuffer
			/// ports instead of here.  In other cases the buffer is optional, and is
			/// ignored when NULL.</summary>
			public IntPtr Buffer;

			/// <summary>
			/// Performs equality comparison between the two operands. 
			/// </summary>
			///<param name = "value1">First Pixmap operand.</param>
			///<param name = "value2">Second Pixmap operand.</param>
			///<returns>Equality value.</returns>
			public static bool operator ==(Pixmap value1, Pixmap value2)
			{
				if ((object)value1 == null)
					return false;
				if ((object)value2 == null)
					return false;
				return (value1.Equals(value2));
			}

			/// <summary>
			/// Performs inequality comparison between the two operands. 
			/// </summary>
			///<param name = "value1">First Pixmap operand.</param>
			///<param name = "value2">Second Pixmap operand.</param>
			///<returns>Inequality value.</returns>
			public static bool operator !=(Pixmap value1, Pixmap value2)
			{
				return !(value1 == value2);
			}

			/// <summary>
			/// Performs equality comparison between this object and the object passed. 
			/// </summary>
			///<param name = "obj"> Object to compare against. </param>
			///<returns>Equality comparison result.</returns>
			public override bool Equals(object obj)
			{
				if (obj == null)
				{
					return false;
				}

				if (GetType() != obj.GetType())
				{
					return false;
				}

				Pixmap pixmap = (Pixmap)obj;
				// Buffer is compared as a pointer value, not by the pixels it points at. Two
				// pixmaps holding identical pixels in different memory are unequal.
				return ((Id == pixmap.Id) && (Size == pixmap.Size) && ((IntPtr)Buffer == pixmap.Buffer));
			}

			/// <summary>
			/// Gets hash code in this class.
			/// </summary>
			///<returns> HashCode value.</returns>
			public override int GetHashCode()
			{
				// The pointer value enters the hash, matching Equals.
				return (Id.GetHashCode() ^ Size.GetHashCode() ^ Buffer.GetHashCode());
			}

			///<summary>
			/// Gets the string property of Pixmap instance. Where format of string is @"Pixmap id = {Id}, {Size}".
			///</summary>
			///<returns> Pixmap Id and Size will returns.</returns>
			public override string ToString()
			{
				// Buffer is left out of the text, e.g. "Pixmap id = 3, 640 x 480".
				return string.Format(System.Globalization.CultureInfo.InvariantCulture, @"Pixmap id = {0}, {1}",
									 Id, Size);
			}
		}

		/// <summary>Descriptor that specifies a single overlay to be drawn with a pixmap.</summary>
		[System.Serializable]
		public struct Overlay
		{
			/// <summary>Index value of target buffer port.</summary>
			public uint PortIndex;

			/// <summary>Pixmap to use.</summary>
			public Pixmap PixmapToUse;

			/// <summary>Source position of overlay.</summary>
			public Pos SourcePos;

			/// <summary>Destination position of overlay.</summary>
			public Pos DestinationPos;

			/// <summary>Drawing order of overlay.</summary>
			public uint ZOrder;
		}

		/// <summary>Descriptor that describes a buffer port.</summary>
		[System.Serializable]
		public struct OverlayPort
		{
			/// <summary>How many different pixamps are held in this port.</summary>
			public uint BufferCount;

			/// <summary>Size of pixmap in this port.</summary>
			public Size BufferSize;

			/// <summary>Size for drawer.</summary>
			public Size OverlaySize;
		}

		#endregion

		#region Encoding Engine structures

		/// <summary>Enum used to indicate which encoding parameter presets are available.</summary>
		public enum EncodingPreset
		{
			/// <summary>Preset for better encoding speed.</summary>
			BetterSpeed = 0,

			/// <summary>Preset for better encoding quality.</summary>
			BetterQuality,

			/// <summary>For user defined presets.</summary>
			UserDefined
		};

		/// <summary>Enum used to indicate which encoding profiles are available.</summary>
		public enum EncodingProfile
		{
			/// <summary>Baseline encoding profile.</summary>
			Baseline = 0,

			/// <summary>Main encoding profile.</summary>
			Main,

			/// <summary>High encoding profile.</summary>
			High
		};

		/// <summary>Enum used to indicate loop filter disable mode.</summary>
		public enum EncodingLoopFilterDisableIDC
		{
			/// <summary>Deblocking filter is applied on all block edges.</summary>
			AllEdges = 0,

			/// <summary>Deblocking filter is disabled on slice boundaries.</summary>
			SliceEdges,

			/// <summary>Deblocking filter is disabled on all block edges.</summary>
			None
		};

		/// <summary>Descriptor that represents multiple slice mode and its size, in the case that multiple slicing encoding is enabled.</summary>
		[System.Serializable]
		public struct MultipleSliceMode
		{
			/// <summary>Flag indicating if multiple slice mode is enabled or not.</summary>
			[MarshalAs(UnmanagedType.Bool)]
			public bool Enable;

			/// <summary>This defines the presence and/or size of the multiple slices
			/// encoding enabled for encoded bitstream.</summary>
			public uint SliceUnitSize;
		}

		/// <summary>Descriptor that represents a Group of Pictures.</summary>
		[System.Serializable]
		public struct GroupOfPictures
		{
			/// <summary>The number of frames between successive IDR-frames; i.e. GOP size. Default = 30</summary>
			public uint IFrameInterval;

			/// <summary>The distance between two P/B frames(Inverse value) in the GOP.
			/// For IDCMD only P-Frame is used! Default = 1</summary>
			public uint PFrameInterval;

			/// <summary>
			/// Performs equality comparison between the two operands. 
			/// </summary>
			///<param name = "value1">First GroupOfPictures operand.</param>
			///<param name = "value2">Second GroupOfPictures operand.</param>
			///<returns>Equality value.</returns>
			public static bool operator ==(GroupOfPictures value1, GroupOfPictures value2)
			{
				if ((object)value1 == null)
					return false;
				if ((object)value2 == null)
					return false;
				return (value1.Equals(value2));
			}

			/// <summary>
			/// Performs inequality comparison between the two operands. 
			/// </summary>
			///<param name = "value1">First GroupOfPictures operand.</param>
			///<param name = "value2">Second GroupOfPictures operand.</param>
			///<returns>Inequality value.</returns>
			public static bool operator !=(GroupOfPictures value1, GroupOfPictures value2)
			{
				return !(value1 == value2);
			}

			/// <summary>
			/// Performs equality comparison between this object and the object passed. 
			/// </summary>
			///<param name = "obj"> Object to compare against. </param>
			///<returns>Equality comparison result.</returns>
			public override bool Equals(object obj)
			{
				if (obj == null)
				{
					return false;
				}

				if (GetType() != obj.GetType())
				{
					return false;
				}

				GroupOfPictures gop = (GroupOfPictures)obj;
				// Both intervals must match. A GOP of 30 with P interval 1 differs from 30 with 2.
				return ((IFrameInterval == gop.IFrameInterval) && (PFrameInterval == gop.PFrameInterval));
			}

			/// <summary>
			/// Gets hash code in this class.
			/// </summary>
			///<returns> HashCode value.</returns>
			public override int GetHashCode()
			{
				return (IFrameInterval.GetHashCode() ^ PFrameInterval.GetHashCode());
			}

			///<summary>
			/// Formates given object into a string representation. Where Format is @"I-Frame interval = IFrameInterval, P-Frame interval = PFrameInterval"
			/// Also note that this class is not a composite format, thus calls to custom ToString() will not be able to span multiple arguments or literals.
			///</summary>
			///<returns> Return string of the given format</returns>
			public override string ToString()
			{
				// For example, "I-Frame interval = 30, P-Frame interval = 1".
				return string.Format(System.Globalization.CultureInfo.InvariantCulture, @"I-Frame interval = {0}, P-Frame interval = {1}",
					IFrameInterval, PFrameInterval);
			}
		}

		/// <summary>Enum used to indicate Pivot or rotation angle for a Display.</summary>
		public enum Pivot
		{
			/// <summary>Indicates 0 degree rotation i.e normal angle.</summary>
			None = 0,

			/// <summary>Indicates 90 degree clock wise rotation.</summary>
			By90Degrees = 90,

			/// <summary>Indicates 180 degree rotation.</summary>
			By180Degrees = 180,

			/// <summary>Indicates 270 degree rotation.</summary>
			By270Degrees = 270
		}

		/// <summary>Enum used to indicate Flip or reflection mode for a Display.</summary>
		public enum Flip
		{
			/// <summary>Indicates no reflection.</summary>
			None = 0,
    
			/// <summary>Indicates reflection across horizontal axis or flip horizontally.</summary>
			Horizontal = 1,
    
			/// <summary>Indicates reflection across vertical axis or flip vertically.</summary>
			Vertical = 2,
    
			/// <summary>Indicates reflection across both horizontal and vertical axis.</summary>
			BothAxis = 3
		}

		/// <summary>Descriptor that represents the Rate Control parameters.</summary>
		[System.Serializable]
		public struct RateControlParam
		{
			/// <summary>Flag indicating if rate control is enabled or not.</summary>
			[MarshalAs(UnmanagedType.Bool)]
			public bool Enable;

			/// <summary>Minimum allowed qp of I frame.</summary>
			public uint QPMinI;

			/// <summary>Maximum allowed qp of I frame.</summary>
			public uint QPMaxI;

			/// <summary>Minimum allowed qp of P frame.</summary>
			public uint QPMinP;

			/// <summary>Maximum allowed qp of P frame.</summary>
			public uint QPMaxP;

			/// <summary>Minimum allowed qp of B frame.</summary>
			public uint QPMinB;

			/// <summary>Maximum allowed qp of B frame.</summary>
			public uint QPMaxB;

			/// <summary>Enable/disable HRD skip-frame control.</summary>
			[MarshalAs(UnmanagedType.Bool)]
			public bool SkipFrame;
            
			/// <summary>
			/// Performs equality comparison between the two operands. 
			/// </summary>
			///<param name = "value1">First RateControlParam operand.</param>
			///<param name = "value2">Second RateControlParam operand.</param>
			///<returns>Equality value.</returns>
			public static bool operator ==(RateControlParam value1, RateControlParam value2)
			{
				if ((object)value1 == null)
					return false;
				if ((object)value2 == null)
					return false;
				return (value1.Equals(value2));
			}

			/// <summary>
			/// Performs inequality comparison between the two operands. 
			/// </summary>
			///<param name = "value1">First RateControlParam operand.</param>
			///<param name = "value2">Second RateControlParam operand.</param>
			///<returns>Inequality value.</returns>
			public static bool operator !=(RateControlParam value1, RateControlParam value2)
			{
				return !(value1 == value2);
			}
            
			/// <summary>
			/// Performs equality comparison between this object and the object passed. 
			/// </summary>
			///<param name = "obj"> Object to compare against. </param>
			///<returns>Equality comparison result.</returns>
			public override bool Equals(object obj)
			{
				if (obj == null)
				{
					return false;
				}

				if (GetType() != obj.GetType())
				{
					return false;
				}

				RateControlParam ratecontrol = (RateControlParam)obj;
				// Every QP bound is compared, even while Enable is false, so unused bounds still
				// affect equality.
				return ((Enable == ratecontrol.Enable)
					&& (QPMinI == ratecontrol.QPMinI)
					&& (QPMaxI == ratecontrol.QPMaxI)
					&& (QPMinP == ratecontrol.QPMinP)
					&& (QPMaxP == ratecontrol.QPMaxP)
					&& (QPMinB == ratecontrol.QPMinB)
					&& (QPMaxB == ratecontrol.QPMaxB)
					&& (SkipFrame == ratecontrol.SkipFrame));
			}

			/// <summary>
			/// Gets hash code in this class.
			/// </summary>
			///<returns> HashCode value.</returns>
			public override int GetHashCode()
			{
				// The bools add 1 or 0 to the hash, and the QP values add their own numbers.
				return (Enable.GetHashCode()
					^ QPMinI.GetHashCode()
					^ QPMaxI.GetHashCode()
					^ QPMinP.GetHashCode()
					^ QPMaxP.GetHashCode()
					^ QPMinB.GetHashCode()
					^ QPMaxB.GetHashCode()
					^ SkipFrame.GetHashCode());
			}

			///<summary>
			/// Formates given object into a string representation. Where Format is @"Enabled =  = {QpEnable}, QpMinI = {QpMinI}, QpMaxI = {QpMaxI}, QpMinP = {QpMinP}, QpMaxP = {QpMaxP}, QpMinB = {QpMinB}, QpMaxB = {QpMaxB}, skip frame = {SkipFrame}"
			/// Also note that this class is not a composite format, thus calls to custom ToString() will not be able to span multiple arguments or literals.
			///</summary>
			///<returns> Return string of the given format</returns>
			public override string ToString()
			{
				return string.Format(System.Globalization.CultureInfo.InvariantCulture, @"Enabled =  = {0}, QpMinI = {1}, QpMaxI = {2}, QpMinP = {3}, QpMaxP = {4}, QpMinB = {5}, QpMaxB = {6}, skip frame = {7}",
									 Enable, QPMinI, QPMaxI, QPMinP, QPMaxP, QPMinB, QPMaxB, SkipFrame);
			}
		}

		/// <summary>Descriptor that represents the Encoding parameters.</summary>
		[System.Serializable]
		public struct EncodingParam
		{
			/// <summary>Flag indicating if we should use the captured size instead of desired frame size or not.</summary>
			[MarshalAs(UnmanagedType.Bool)]
			public bool UseCaptureSize;

			/// <summary>Desired frame size.</summary>
			public Size FrameSize;

			/// <summary>Desired bit rate(Kbps) of encoded bit stream.</summary>
			public uint TargetBitrate;

			/// <summary>Encoding preset.</summary>
			public EncodingPreset EncodingPreset;

			/// <summary>Group of Pictures (GOP).</summary>
			public GroupOfPictures Gop;

			/// <summary>Rate control parameters.</summary>
			public RateControlParam RateControl;

			/// <summary>IP version 4 address in dotted-quad notation or neull terminated domain.</summary>
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
			public byte[] MulticastAddress;

			/// <summary>This is the maximum number of links that the IP packets will
			/// pass.<br>
			/// E.g. When IP packets are forwarded by multiple
			/// routers, Ttl is decreased by 1 each time the packet passes a router.
			/// If Ttl is 0 then packets will not be forwarded.</summary>
			public uint MulticastTtl;
            
			/// <summary>
			/// Performs equality comparison between the two operands. 
			/// </summary>
			///<param name = "value1">First EncodingParam operand.</param>
			///<param name = "value2">Second EncodingParam operand.</param>
			///<returns>Equality value.</returns>
			public static bool operator ==(EncodingParam value1, EncodingParam value2)
			{
				if ((object)value1 == null)
					return false;
				if ((object)value2 == null)
					return false;
				return (value1.Equals(value2));
			}

			/// <summary>
			/// Performs inequality comparison between the two operands. 
			/// </summary>
			///<param name = "value1">First EncodingParam operand.</param>
			///<param name = "value2">Second EncodingParam operand.</param>
			///<returns>Inequality value.</returns>
			public static bool operator !=(EncodingParam value1, EncodingParam value2)
			{
				return !(value1 == value2);
			}
            
			/// <summary>
			/// Performs equality comparison between this object and the object passed. 
			/// </summary>
			///<param name = "obj"> Object to compare against. </param>
			///<returns>Equality comparison result.</returns>
			public override bool Equals(object obj)
			{
				if (obj == null)
				{
					return false;
				}

				if (GetType() != obj.GetType())
				{
					return false;
				}

				EncodingParam encParam = (EncodingParam)obj;

				// A non-null MulticastAddress must hold at least four bytes on both sides, or
				// BitConverter throws. A null array, as in a default-constructed EncodingParam,
				// is read as zero. Bytes after the fourth are never read.
				int intAddr = AddressToInt32(this.MulticastAddress);
				int intAddr1 = AddressToInt32(encParam.MulticastAddress);

				// Comparing the two ints is the same as comparing the four address bytes one by
				// one, whatever the host byte order.
				return ((UseCaptureSize == encParam.UseCaptureSize)
					&& (FrameSize == encParam.FrameSize)
					&& (TargetBitrate == encParam.TargetBitrate)
					&& (EncodingPreset == encParam.EncodingPreset)
					&& (Gop == encParam.Gop)
					&& (RateControl == encParam.RateControl)
					&& (intAddr == intAddr1)
					&& (MulticastTtl == encParam.MulticastTtl));
			}

			/// <summary>
			/// Gets hash code in this class.
			/// </summary>
			///<returns> HashCode value.</returns>
			public override int GetHashCode()
			{
				// Equal arrays give equal ints and so equal IPAddress hashes, which keeps this
				// hash in line with Equals.
				int hostAddr = AddressToInt32(this.MulticastAddress);
				// The uint cast matters whenever the first array byte is 128 or more, because the
				// swapped int is then negative. For example, {200, 1, 1, 239} swaps to 0xC80101EF.
				// Widening the uint gives a positive long, which the IPAddress constructor
				// requires; it rejects negative values.
				IPAddress multicastAddress = new IPAddress((uint)IPAddress.HostToNetworkOrder(hostAddr));

				return (UseCaptureSize.GetHashCode()
					^ FrameSize.GetHashCode()
					^ TargetBitrate.GetHashCode()
					^ EncodingPreset.GetHashCode()
					^ Gop.GetHashCode()
					^ RateControl.GetHashCode()
					^ multicastAddress.GetHashCode()
					^ MulticastTtl.GetHashCode());
			}

			///<summary>
			/// Formates given object into a string representation. Where Format is @"EncodingParam use capture size = {UseCaptureSize}, frame size = {FrameSize}, target bitrate = {TargetBitrate}, encoding preset = {EncodingPreset}, Gop = {Gop}, multicast address = ipStr and time to live = {MulticastTtl}"
			/// Also note that this class is not a composite format, thus calls to custom ToString() will not be able to span multiple arguments or literals.
			///</summary>
			///<returns> Return string of the given format</returns>
			public override string ToString()
			{
				// BitConverter reads the first four bytes in host byte order, so the printed
				// octets depend on the byte order of the host. A null MulticastAddress prints as
				// 0.0.0.0; otherwise it must hold at least four bytes, or ToString throws.
				int multicastAddr = AddressToInt32(this.MulticastAddress);
				// IPAddress reads the int's bytes in memory order, so the first array byte is the
				// first octet. For example, bytes {239, 1, 1, 200} print as 239.1.1.200.
				IPAddress ipStr = new IPAddress((uint)multicastAddr);

				return string.Format(System.Globalization.CultureInfo.InvariantCulture, @"EncodingParam use capture size = {0}, frame size = {1}, target bitrate = {2}, encoding preset = {3}, Gop = {4}, multicast address = {5} and time to live = {6}",
									 UseCaptureSize, FrameSize, TargetBitrate, EncodingPreset, Gop, ipStr.ToString(), MulticastTtl);
			}

			/// <summary>Reads the first four address bytes as an int, or zero when the array is null.</summary>
			private static int AddressToInt32(byte[] address)
			{
				return (address == null) ? 0 : BitConverter.ToInt32(address, 0);
			}
		}
		#endregion

		#region Decoding Engine structures

		/// <summary>Descriptor that represents decoding parameters.</summary>
		[System.Serializable]
		public struct DecodingParam
		{
			/// <summary>Decoding latency in ms.</summary>
			public uint Latency;

			/// <summary>Maximum allowed lateness in ms.</summary>
			public uint MaxLateness;

			/// <summary>Video rendering delay in ms.</summary>
			public uint RenderDelay;

			/// <summary>Flag to indicate whether viewport is enabled.</summary>
			[MarshalAs(UnmanagedType.Bool)]
			public bool EnableViewport;

			/// <summary>The viewport environment variable being used in the underlying
			/// software to cropping the decoded streams.</summary>
			public Rect Viewport;

			/// <summary>Streaming Protocol.</summary>
			public StreamingProtocol StreamProtocol;
            
			/// <summary>
			/// Performs equality comparison between the two operands. 
			/// </summary>
			///<param name = "value1">First DecodingParam operand.</param>
			///<param name = "value2">Second DecodingParam operand.</param>
			///<returns>Equality value.</returns>
			public static bool operator ==(DecodingParam value1, DecodingParam value2)
			{
				if ((object)value1 == null)
					return false;
				if ((object)value2 == null)
					return false;
				return (value1.Equals(value2));
			}

			/// <summary>
			/// Performs inequality comparison between the two operands. 
			/// </summary>
			///<param name = "value1">First DecodingParam operand.</param>
			///<param name = "value2">Second DecodingParam operand.</param>
			///<returns>Inequality value.</returns>
			public static bool operator !=(DecodingParam value1, DecodingParam value2)
			{
				return !(value1 == value2);
			}
            
			/// <summary>
			/// Performs equality comparison between this object and the object passed. 
			/// </summary>
			///<param name = "obj"> Object to compare against. </param>
			///<returns>Equality comparison result.</returns>
			public override bool Equals(object obj)
			{
				if (obj == null)
				{
					return false;
				}

				if (GetType() != obj.GetType())
				{
					return false;
				}

				DecodingParam decParam = (DecodingParam)obj;
				// Viewport is compared even while EnableViewport is false, so a stale viewport
				// makes two otherwise equal values unequal.
				return ((Latency == decParam.Latency)
					&& (MaxLateness == decParam.MaxLateness)
					&& (RenderDelay == decParam.RenderDelay)
					&& (EnableViewport == decParam.EnableViewport)
					&& (Viewport == decParam.Viewport)
					&& (StreamProtocol == decParam.StreamProtocol));
			}

			/// <summary>
			/// Gets hash code in this class.
			/// </summary>
			///<returns> HashCode value.</returns>
			public override int GetHashCode()
			{
				// Viewport contributes Rect's combined hash, so the same rule applies: equal
				// values hash equal, and swapped sizes may collide.
				return (Latency.GetHashCode()
					^ MaxLateness.GetHashCode()
					^ RenderDelay.GetHashCode()
					^ EnableViewport.GetHashCode()
					^ Viewport.GetHashCode()
					^ StreamProtocol.GetHashCode());
			}

			///<summary>
			/// Formates given object into a string representation. Where Format is @"DecodingParam latency = {latency}, maximum lateness = {maxLateness}, render delay = {renderDelay}, viewport enabled = {enableViewport}, viewport = {viewport}, stream protocol = {streamProtocol}"
			/// Also note that this class is not a composite format, thus calls to custom ToString() will not be able to span multiple arguments or literals.
			///</summary>
			///<returns> Return string of the given format</returns>
			public override string ToString()
			{
				// Viewport expands through Rect.ToString, e.g. "viewport = 640 x 480 @ (0, 0)".
				return string.Format(System.Globalization.CultureInfo.InvariantCulture, @"DecodingParam latency = {0}, maximum lateness = {1}, render delay = {2}, viewport enabled = {3}, viewport = {4}, stream protocol = {5}",
									 Latency, MaxLateness, RenderDelay, EnableViewport, Viewport, StreamProtocol);
			}
		}
		#endregion

		#region Audio Capture Params
		/// <summary>Enum used to indicate bitrates supported for audio capture.</summary>
		public enum AudioBitrate
		{
			/// <summary>96 Kbps.</summary>
			Bitrate96K = 96000,
    
			/// <summary>128 Kbps.</summary>
			Bitrate128K = 128000,

			/// <summary>192 Kbps.</summary>
			Bitrate192K = 192000,

			/// <summary>256 Kbps.</summary>
			Bitrate256K = 256000
		}
		/// <summary>Enum used to indicate sampling rates supported for audio capture.</summary>
		public enum AudioSamplingRate
		{
			/// <summary>32000 Hz.</summary>
			SamplingRate32000HZ = 32000,
    
			/// <summary>44100 Hz.</summary>
			SamplingRate44100HZ = 44100,
    
			/// <summary>48000 Hz.</summary>
			SamplingRate48000HZ = 48000
		}

		/// <summary>Descriptor that represents an Audio Capture Param</summary>
		[System.Serializable]
		public struct AudioCaptureParam
		{
			/// <summary>Input port to use for audio capture.</summary>
			public AudioInPort Port;

			/// <summary>Bitrate to use.</summary>
			public AudioBitrate Bitrate;

			/// <summary>Sampling rate to use.</summary>
			public AudioSamplingRate SamplingRate;

			/// <summary>Initializes a new instance of the <see cref="AudioCaptureParam"/> struct.
			/// Port, Bitrates and Sampling rates are initialized based on passed values.</summary>
			/// <param name="port">Input port to use.</param>
			/// <param name="bitrate">Bitrates to use.</param>
			/// <param name="samplingRate">Sampling rates to use.</param>
			public AudioCaptureParam(AudioInPort port, AudioBitrate bitrate, AudioSamplingRate samplingRate)
			{
				// No range check is made, so a value cast from an int that is not a defined member
				// is stored as given.
				this.Port = port;
				this.Bitrate = bitrate;
				this.SamplingRate = samplingRate;
			}
            
			/// <summary>
			/// Performs equality comparison between the two operands. 
			/// </summary>
			///<param name = "value1">First AudioCaptureParam operand.</param>
			///<param name = "value2">Second AudioCaptureParam operand.</param>
			///<returns>Equality value.</returns>
			public static bool operator ==(AudioCaptureParam value1, AudioCaptureParam value2)
			{
				if ((object)value1 == null)
					return false;
				if ((object)value2 == null)
					return false;
				return (value1.Equals(value2));
			}

			/// <summary>
			/// Performs inequality comparison between the two operands. 
			/// </summary>
			///<param name = "value1">First AudioCaptureParam operand.</param>
			///<param name = "value2">Second AudioCaptureParam operand.</param>
			///<returns>Inequality value.</returns>
			public static bool operator !=(AudioCaptureParam value1, AudioCaptureParam value2)
			{
				return !(value1 == value2);
			}
            
			/// <summary>
			/// Performs equality comparison between this object and the object passed. 
			/// </summary>
			///<param name = "obj"> Object to compare against. </param>
			///<returns>Equality comparison result.</returns>
			public override bool Equals(object obj)
			{
				if (obj == null)
				{
					return false;
				}

				if (GetType() != obj.GetType())
				{
					return false;
				}

				AudioCaptureParam audioParam = (AudioCaptureParam)obj;
				// The enums compare by underlying value, e.g. Bitrate128K is 128000.
				return ((Port == audioParam.Port)
					&& (Bitrate == audioParam.Bitrate)
					&& (SamplingRate == audioParam.SamplingRate));
			}

			/// <summary>
			/// Gets hash code in this class.
			/// </summary>
			///<returns> HashCode value.</returns>
			public override int GetHashCode()
			{
				// The enum values hash to their numbers, e.g. Analog (1), Bitrate128K (128000) and
				// SamplingRate48000HZ (48000) combine by XOR.
				return (Port.GetHashCode()
					^ Bitrate.GetHashCode()
					^ SamplingRate.GetHashCode());
			}

			///<summary>
			/// Formates given object into a string representation. Where Format is @"AudioCaptureParam port = {port}, bitrate = {bitrate}, sampling rate = {samplingRate}"
			/// Also note that this class is not a composite format, thus calls to custom ToString() will not be able to span multiple arguments or literals.
			///</summary>
			///<returns> Return string of the given format</returns>
			public override string ToString()
			{
				// For example, "AudioCaptureParam port = Analog, bitrate = Bitrate128K, sampling
				// rate = SamplingRate48000HZ".
				return string.Format(System.Globalization.CultureInfo.InvariantCulture, @"AudioCaptureParam port = {0}, bitrate = {1}, sampling rate = {2}",
									 Port, Bitrate, SamplingRate);
			}
		}


		/// <summary>Descriptor that represents parameters for Audio Playback</summary>
		[System.Serializable]
		public struct AudioPlaybackParam
		{
			///<summary>Port Id</summary>
			public AudioOutPort Port;

			/// <summary>Flag to indicate whether audio render is to be turned ON or OFF.</summary>
			[MarshalAs(UnmanagedType.Bool)]
			public bool Enable;

			/// <summary>Volume percentage to be played.</summary>
			public uint Volume;
            
			/// <summary>
			/// Performs equality comparison between the two operands. 
			/// </summary>
			///<param name = "value1">First AudioPlaybackParam operand.</param>
			///<param name = "value2">Second AudioPlaybackParam operand.</param>
			///<returns>Equality value.</returns>
			public static bool operator ==(AudioPlaybackParam value1, AudioPlaybackParam value2)
			{
				if ((object)value1 == null)
					return false;
				if ((object)value2 == null)
					return false;
				return (value1.Equals(value2));
			}

			/// <summary>
			/// Performs inequality comparison between the two operands. 
			/// </summary>
			///<param name = "value1">First AudioPlaybackParam operand.</param>
			///<param name = "value2">Second AudioPlaybackParam operand.</param>
			///<returns>Inequality value.</returns>
			public static bool operator !=(AudioPlaybackParam value1, AudioPlaybackParam value2)
			{
				return !(value1 == value2);
			}

			/// <summary>
			/// Performs equality comparison between this object and the object passed. 
			/// </summary>
			///<param name = "obj"> Object to compare against. </param>
			///<returns>Equality comparison result.</returns>
			public override bool Equals(object obj)
			{
				if (obj == null)
				{
					return false;
				}

				if (GetType() != obj.GetType())
				{
					return false;
				}

				AudioPlaybackParam audioParam = (AudioPlaybackParam)obj;
				// Volume is compared even while Enable is false.
				return ((Port == audioParam.Port)
					&& (Enable == audioParam.Enable)
					&& (Volume == audioParam.Volume));
			}

			/// <summary>
			/// Gets hash code in this class.
			/// </summary>
			///<returns> HashCode value.</returns>
			public override int GetHashCode()
			{
				return (Port.GetHashCode()
					^ Enable.GetHashCode()
					^ Volume.GetHashCode());
			}

			///<summary>
			/// Formates given object into a string representation. Where Format is @"AudioPlaybackParam port = {port}, volume = {volume}, enabled = {enable}"
			/// Also note that this class is not a composite format, thus calls to custom ToString() will not be able to span multiple arguments or literals.
			///</summary>
			///<returns> Return string of the given format</returns>
			public override string ToString()
			{
				// Volume is printed before the enabled flag, in a different order from the fields,
				// e.g. "AudioPlaybackParam port = Hdmi, volume = 80, enabled = True".
				return string.Format(System.Globalization.CultureInfo.InvariantCulture, @"AudioPlaybackParam port = {0}, volume = {1}, enabled = {2}",
									 Port, Volume, Enable);
			}
		}
		#endregion

		/// <summary>Descriptor that gives information about a video stream.
		/// This is used mostly on the receiver side so as to be
		/// able to monitor/debug the incoming stream.</summary>
		[System.Serializable]
		public struct StreamInfo
		{
			/// <summary>The video frame size in pixels.</summary>
			public Size FrameSize;

			/// <summary>The frame rate in FPS.</summary>
			public uint FrameRate;

			/// <summary>Flag indicating that the stream contains audio streamed also.</summary>
			[MarshalAs(UnmanagedType.Bool)]
			public bool AudioOn;

			/// <summary>
			/// Performs equality comparison between the two operands. 
			/// </summary>
			///<param name = "value1">First StreamInfo operand.</param>
			///<param name = "value2">Second StreamInfo operand.</param>
			///<returns>Equality value.</returns>
			public static bool operator ==(StreamInfo value1, StreamInfo value2)
			{
				if ((object)value1 == null)
					return false;
				if ((object)value2 == null)
					return false;
				return (value1.Equals(value2));
			}

			/// <summary>
			/// Performs inequality comparison between the two operands. 
			/// </summary>
			///<param name = "value1">First StreamInfo operand.</param>
			///<param name = "value2">Second StreamInfo operand.</param>
			///<returns>Inequality value.</returns>
			public static bool operator !=(StreamInfo value1, StreamInfo value2)
			{
				return !(value1 == value2);
			}

			/// <summary>
			/// Performs equality comparison between this object and the object passed. 
			/// </summary>
			///<param name = "obj"> Object to compare against. </param>
			///<returns>Equality comparison result.</returns>
			public override bool Equals(object obj)
			{
				if (obj == null)
				{
					return false;
				}

				if (GetType() != obj.GetType())
				{
					return false;
				}

				StreamInfo strInfo = (StreamInfo)obj;
				// Frame size, frame rate and audio presence must all match.
				return ((FrameSize == strInfo.FrameSize) && (FrameRate == strInfo.FrameRate) && (AudioOn == strInfo.AudioOn));
			}

			/// <summary>
			/// Gets hash code in this class.
			/// </summary>
			///<returns> HashCode value.</returns>
			public override int GetHashCode()
			{
				// For example, 1280 x 720 at 30 without audio hashes to 1280 ^ 720 ^ 30 ^ 0.
				return (FrameSize.GetHashCode() ^ FrameRate.GetHashCode() ^ AudioOn.GetHashCode());
			}

			///<summary>
			/// Formates given object into a string representation. Where Format is @"Stream info : {FrameSize.Width} x {FrameSize.Height} @ {FrameRate}, audio enabled = {AudioOn}"
			/// Also note that this class is not a composite format, thus calls to custom ToString() will not be able to span multiple arguments or literals.
			///</summary>
			///<returns> Return string of the given format</returns>
			public override string ToString()
			{
				// For example, "Stream info : 1280 x 720 @ 30, audio enabled = True".
				return string.Format(System.Globalization.CultureInfo.InvariantCulture, @"Stream info : {0} @ {1}, audio enabled = {2}",
									 FrameSize, FrameRate, AudioOn);
			}
		}

		#region VideoPlayer Structures

		/// <summary>Enum that represents Transition effect.</summary>
		public enum TransEffect
		{
			/// <summary>Indicates no transition effect.</summary>
			None = 0
		}

		/// <summary>Descriptor that represents a single track to play.</summary>
		[System.Serializable]
		public struct PlayerTrack
		{
			/// <summary>The type of the track we are to play.</summary>
			public PlayerTrackType TrackType;

			/// <summary>File path to the video/audio or image's data on disk.</summary>
			[MarshalAs(UnmanagedType.LPStr)]
			public string FilePath;

			/// <summary>Track id of particular track.</summary>
			public uint TrackId;

			/// <summary>Start time in seconds.</summary>
			public uint StartTime;

			/// <summary>Play time relative to start time in seconds.</summary>
			public uint Playtime;

			/// <summary>Transition effect.</summary>
			public TransEffect TransEffect;

			/// <summary>Flag to indicate whether enable video viewport is enabled or not.</summary>
			[MarshalAs(UnmanagedType.Bool)]
			public bool EnableViewport;

			/// <summary>The Rect representing viewportSettings.</summary>
			public Rect Viewport;
		};
		#endregion

		#region Encode / Decode Engine stuctures

		/// <summary>Enum that represents the state of a pipeline.</summary>
		public enum State
		{
			/// <summary>State of the pipeline is Null.</summary>
			Null = 0,

			/// <summary>State of the pipeline is Ready.</summary>
			Ready,

			/// <summary>State of the pipeline is Paused.</summary>
			Paused,

			/// <summary>State of the pipeline is Playing.</summary>
			Playing
		}

		/// <summary>Enum that represents return code from the underlying framework.</summary>
		public enum ReturnCode
		{
			/// <summary><reason>Successful completion of the function.</reason></summary>
			Ok = 0,

			/// <summary>
			///<reason>A failure completion of the function, a more specific error code cannot be
			/// given due to the logic of the function they just haven't been implemented yet
			/// and it would be wrong to return an error code that indicated an entirely
			/// different problem.</reason>
			///</summary>
			Fail = 1,

			/// <summary><reason>The input argument value was not correct.</reason></summary>
			FailBadParameter,

			/// <summary>
			///<reason>This requested functionality is known and understood by the framework, but
			/// is not provided in this particular release, and may not be supported for the
			/// foreseeable future.<br>
			/// Note to application writers that this error code <b>will appear
			/// in production systems</b>, so check these error codes and gracefully handle
			/// such situations - don't let your application abort when this occurs.</reason>
			///</summary>
			FailNotSupported,

			///<summary><reason>Indicating a missing internal resource or external device, e.g. an "Effects"
			/// block missing from a build for Development purposes, or e.g. external
			/// non-Garvevik hardware that should have been attached but was not.</reason>
			///</summary>
			FailMissingResource,

			/// <summary><reason>The requested transaction can't be completed at this time.</reason></summary>
			FailInvalidOperation,

			///<summary>
			///<reason>This function is defined - e.g. to fill out the vtable for a class, or to act as
			/// a completeness placeholder - but it does nothing.</reason>
			///</summary>
			FailNotImplemented,

			///<summary>
			///<reason>You must close your ports and re-negotiate the VideoParam structure,
			/// then re-open again before you can receive any more images
			/// on that input port.</reason>
			///</summary>
			VideoInModeChange,

			///<summary><reason>Low memory problem in the underlying framework.</reason></summary>
			FailNotEnoughMemory,

			///<summary><reason>Connection for encoding and decoding failed.</reason></summary>
			FailConnectionImpossible,

			///<summary>
			///<reason>Detction of EOS event or player stop event generated by the player codes</reason>
			///</summary>
			ReceivedEos,

			///<summary>
			///<reason>Processing of an event failed in the front end application.</reason>
			///</summary>
			GStreamerErrorOccurred,

			///<summary>
			///<reason>Indicates engine is already decoding.</reason>
			///</summary>
			FailAlreadyDecoding,

			///<summary>
			///<reason>Indicates cropping parameters passed are wrong.</reason>
			///</summary>
			FailInvalidCroppingParameters,

			///<summary>
			///<reason>Indicates to inform error in Capture i.e. HDMI Source i.e. capture values are invalid.</reason>
			///</summary>
			AsyncCaptureError,

			///<summary>
			///<reason>Indicates to inform error in encoding for recording channel 1.</reason>
			///</summary>
			AsyncRecordingErrorChannel1,

			///<summary>
			///<reason>Indicates to inform error in encoding for streaming channel 1.</reason>
			///</summary>
			AsyncStreamingErrorChannel1,

			///<summary>
			///<reason>Indicates to inform error in encoding for recording channel 2.</reason>
			///</summary>
			AsyncRecordingErrorChannel2,

			///<summary>
			///<reason>Indicates to inform error in encoding for streaming channel 2.</reason>
			///</summary>
			AsyncStreamingErrorChannel2
		}

		/// <summary>Descriptor that represents encoding statistics.</summary>
		[System.Serializable]
		public struct EncodingStatistics
		{
			/// <summary>Current state of encoding engine.</summary>
			public State CurrentState;

			/// <summary>Elapsed time in us.</summary>
			public ulong ElapsedTimeUsec;

			/// <summary>Total number of bits encoded.</summary>
			public ulong NbBitsTotal;

			/// <summary>Total number of frames encoded.</summary>
			public ulong NbFramesTotal;

			/// <summary>Total number of bits encoded in last second.</summary>
			public ulong NbBitsLastSec;

			/// <summary>Total number of frames encoded in last second.</summary>
			public ulong NbFramesLastSec;
		}

		/// <summary>Descriptor that represents decoding statistics.</summary>
		[System.Serializable]
		public struct DecodingStatistics
		{
			/// <summary>Current state of decoding engine.</summary>
			public State CurrentState;

			/// <summary>Elapsed time in us.</summary>
			public ulong ElapsedTimeUsec;

			/// <summary>Total number of bits accepted for decoding.</summary>
			public ulong NbBitsTotal;

			/// <summary>Total number of packets accepted for decoding.</summary>
			public ulong NbPacketsTotal;

			/// <summary>Total number of frames decoded.</summary>
			public ulong NbFramesTotal;

			/// <summary>Total number of packets dropped due to packet lateness.</summary>
			public ulong NbPacketsDropped;

			/// <summary>Total number of frames dropped due to incompleteness.</summary>
			public ulong NbIncompleteFrames;

			/// <summary>Total number of frames dropped due to frame lateness.</summary>
			public ulong NbLateFrames;
		}

		/// <summary>Enum that represents different partition information bits</summary>
		public enum DevicePartition : byte
		{
			/// <summary>Normal mode.</summary>
			Normal = 0,

			/// <summary>Firmware Update mode.</summary>
			FirmwareUpdate = 1
		};

		/// <summary> Enum that represents the types of files that can be recorded. </summary>
		public enum VideoFileType
		{
			/// <summary> File type is MOV </summary>
			MOV = 0,
			/// <summary> File type is MP4 </summary>
			MP4 = 1,
			/// <summary> File type is FLV </summary>
			FLV = 2
		};

		/// <summary> Enum that represents the recording mode. </summary>
		public enum FileMode
		{
			/// <summary> In Single recordeing mode, multiple files will not be created. </summary>
			Single = 0,
			/// <summary> In multiple recording mode multiple files will be created. </summary>
			Multiple = 1
		};

		/// <summary> Strucutre for recording. </summary>
		[System.Serializable, StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		public struct RecordSettings
		{
			/// <summary> Enable recording or not. </summary>
			[MarshalAs(UnmanagedType.Bool)]
			public bool RecordEnable;

			/// <summary> Should audio be recorded or not. </summary>
			[MarshalAs(UnmanagedType.Bool)]
			public bool AudioEnable;

			/// <summary> FileType indicates type of file to record. </summary>
			public VideoFileType FileType;

			/// <summary> FileMode indicates whether single or multiple files to be created. </summary>
			public FileMode FileMode;

			/// <summary> Maximum size of the File, in MB. </summary>
			public uint MaxFileSize;

			/// <summary> Base file name. </summary>
			[MarshalAs(UnmanagedType.LPStr)]
			public String FilePath;
		};

		/// <summary> Strucutre for streaming. </summary>
		public struct StreamingSettings
		{
			/// <summary> Enable streaming or not. </summary>
			[MarshalAs(UnmanagedType.Bool)]
			public bool StreamingEnable;

			/// <summary> Should audio be streamed or not. </summary>
			[MarshalAs(UnmanagedType.Bool)]
			public bool AudioEnable;

			/// <summary> Certified streaming server name. </summary>
			public StreamingServer Server;

			/// <summary> StreamingType indicates RTSP or RTMP. </summary>
			public StreamingType Type;

			/// <summary> Used to connect to streaming server. </summary>
			[MarshalAs(UnmanagedType.LPStr)]
			public String UserName;

			/// <summary> Used to connect to streaming server. </summary>
			[MarshalAs(UnmanagedType.LPStr)]
			public String Password;

			/// <summary> Channel name to publish stream to. </summary>
			[MarshalAs(UnmanagedType.LPStr)]
			public String ChannelName;

			/// <summary> Stream name. </summary>
			[MarshalAs(UnmanagedType.LPStr)]
			public String StreamName;

			/// <summary> Streaming URL will fill here to start decoding. </summary>
			[MarshalAs(UnmanagedType.LPStr)]
			public String URL;

			/// <summary> Common leg and recording will not use this Id. </summary>
			public uint PortId;
		};

		/// <summary> Encoding parameters per channel.
		///           - Parameters will indicate name, value and will define latest activity performed.
		///           - if the parameters is dirty then, it will be processed by encoder in next independent pass and 
		///           becomes clean.
		///           - Also if there are valid streamig settings (supported by streaming server)
		///           	- Encoder will post to streaming server for publishing.
		///           	- After successfully posted to streaming server, new URL will be used.
		///           	- If graph is already active, only URL will be used to create new session by RTP block.
		/// </summary>
		[System.Serializable, StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		public struct EncodeChannelParam
		{
			/// <summary> Flag indicating if we should use the captured size instead of desired frame size or not. </summary>
			[MarshalAs(UnmanagedType.Bool)]
			public bool UseCaptureSize;

			/// <summary> Desired frame size. </summary>
			public Size FrameSize;

			/// <summary> Desired bit rate(Kbps) of encoded bit stream. </summary>
			public uint TargetBitrate;

			/// <summary> Encoding preset. </summary>
			public EncodingPreset EncodingPreset;

			/// <summary> Group of Pictures (GOP). </summary>
			public GroupOfPictures Gop;

			/// <summary> Rate control parameters. </summary>
			public RateControlParam RateControl;

			/// <summary> Contains user defined settings. </summary>
			public UserDefinedEncodingParameters UserDefinedParameters;

			/// <summary> Contains file recording settings. </summary>
			public RecordSettings FileRecordingParameters;

			/// <summary> Contains streaming settings. </summary>
			public StreamingSettings StreamingParameters;
		};


		/// <summary>Enum used to indicate Encoding Server ID.</summary>
		public enum EncodeServerID
		{
			/// <summary>Indicates a single channel encoding server.</summary>
			SingleChannel = 0,

			/// <summary>Indicates a dual channel encoding server.</summary>
			DualChannel,
		};

		/// <summary>Enum used to indicate Channel ID.</summary>
		public enum EncodeChannelID
		{
			/// <summary>Indicates Nothing to do as ChannelID (None).</summary>
			None = 0,

			/// <summary>Indicates Channel1 Recording as ChannelID (1).</summary>
			Channel1Recording = 1,

			/// <summary>Indicates Channel1 Streaming as ChannelID (2)</summary>
			Channel1Streaming = 2,

			/// <summary>Indicates Channel2 Recording as ChannelID (3)</summary>
			Channel2Recording = 3,

			/// <summary>Indicates Channel2 Streaming as ChannelID (4)</summary>
			Channel2Streaming = 4,

			/// <summary>Indicates both Channel1 Recording and Channel2 Recording as ChannelID (5)</summary>
			ALL_Recording = 5,

			/// <summary>Indicates both Channel1 Streaming and Channel2 Streaming as ChannelID (6)</summary>
			ALL_Streaming = 6,

			/// <summary>Indicates all channels(recording and streaming) as ChannelID (7)</summary>
			ALL = 7
		};
        
        /// <summary>Strucutre for dual Encoder.
        ///           - Parameters will indicate both EncodingParameters for Channel1 and Channel2 Encoding.
        /// </summary>
        public struct MCEncodingParam
        {
            /// <summary>
            /// Field order is the marshaled order, so the native side reads channel 1 first.
            /// Swapping these two fields swaps the channels it sees.
            /// </summary>
            public EncodeChannelParam EncCH1;
            /// <summary>
            /// This holds the parameters for channel 2, which are marshaled after channel 1.
            /// </summary>
            public EncodeChannelParam EncCH2;
        }

		/// <summary> Different players tracktypes. </summary>
		public enum PlayerTrackType
		{
			/// <summary>Indicates playing different video formats</summary>
			Video = 0,
			/// <summary>Indicates playing different audio formats</summary>
			Audio,
			/// <summary>Indicates auto detect</summary>
			Any,
			/// <summary>Indicates different static image formats, where output is needded as a still from.</summary>
			StaticImage
		}


		/// <summary>Descriptor that represents player statistics.</summary>
		[System.Serializable]
		public struct PlayerStatistics
		{
			/// <summary>Current state of player.</summary>
			public State CurrentState;

			/// <summary>Current track ID of video.</summary>
			public uint CurrentVideoTrackId;

			/// <summary>Current track ID of audio.</summary>
			public uint CurrentAudioTrackId;

			/// <summary>Elapsed time in us.</summary>
			public ulong ElapsedTimeUsec;

			/// <summary>Total video time in us.</summary>
			public ulong VideoTimeUsec;

			/// <summary>Total audio time in us.</summary>
			public ulong AudioTimeUsec;
		}
		#endregion

		/// <summary>Descriptor that describes the rate control parameters per channel.</summary>
		[System.Serializable]
		public struct RateControlParameters
		{
			/// <summary> 
			/// I-MB quantizer. (Range: 0 ~ 51)
			/// This value is not supported in mp4 and its taken from the system default.
			/// meaningful only when EnableRateControl is 0 and AllowFrameSkip is 0.
			/// Default value is 30. Invalid values are not validated.
			/// </summary>
			public uint QpI;

			/// <summary> 
			/// Minimum value for the I-MB quantizer. (Range: 0 ~ 51)
			/// This value is not supported in mp4 and its taken from the system default.
			/// meaningful only when EnableRateControl is 1 and AllowFrameSkip is 0.
			/// Default value is 20. Invalid values are not validated.
			/// </summary>
			public uint QpMinI;

			/// <summary> 
			/// Maximum value for the I-MB quantizer. (Range: 0 ~ 51)
			/// This value is not supported in mp4 and its taken from the system default.
			/// meaningful only when EnableRateControl is 1 and AllowFrameSkip is 0.
			/// Default value is 51. Invalid values are not validated.
			/// </summary>
			public uint QpMaxI;

			/// <summary> 
			/// P-MB quantizer. (Range: 0 ~ 51)
			/// meaningful only when EnableRateControl is 0 and AllowFrameSkip is 0.
			/// Default value is 30. Invalid values are not validated.
			/// </summary>
			public uint QpP;

			/// <summary> 
			/// Minimum value for the P-MB quantizer. (Range: 0 ~ 51)
			/// meaningful only when EnableRateControl is 1 and AllowFrameSkip is 0.
			/// Default value is 1. Invalid values are not validated.
			/// </summary>
			public uint QpMinP;

			/// <summary> 
			/// Maximum value for the P-MB quantizer. (Range: 0 ~ 51)
			/// meaningful only when EnableRateControl is 1 and AllowFrameSkip is 0.
			/// Default value is 51. Invalid values are not validated.
			/// </summary>
			public uint QpMaxP;

			/// <summary> 
			/// : Difference between the quantizers for the I-MBs and the respective P/B-MBs.
			/// </summary>
			public uint QpOffsetB;

			/// <summary> 
			/// B-MB quantizer. (Range: 0 ~ 51)
			/// This value is not supported in mp4 and its taken from the system default.
			/// meaningful only when EnableRateControl is 0 and AllowFrameSkip is 0.
			/// Default value is 30. Invalid values are not validated.
			/// </summary>
			public uint QpMinB;

			/// <summary> 
			/// Maximum value for the B-MB quantizer. (Range: 0 ~ 51)
			/// This value is not supported in mp4 and its taken from the system default.
			/// meaningful only when EnableRateControl is 1 and AllowFrameSkip is 0.
			/// Default value is 51. Invalid values are not validated.
			/// </summary>
			public uint QpMaxB;

			/// <summary>
			/// Difference between the quantizer for the chroma and the luma components.
			/// </summary>
			public uint ChromaQPIndexOffset;

			/// <summary>
			/// : Enable/disable HRD skip-frame control.
			/// When enabled the channel encoder will discard whole frames
			/// if the bitrates setting of the current configuration are not able to buffer
			/// all the bits from these frames.
			/// </summary>
			[MarshalAs(UnmanagedType.Bool)]
			public bool AllowFrameSkip;

            /// <summary>
            /// : Enable/disable Partial frame skip.
            /// When this is set it will only partially drop frames when information
            /// cannot be buffered.
            /// </summary>
            [MarshalAs(UnmanagedType.Bool)]
            public bool EnablePartialFrameSkip;

			/// <summary> 
			/// VBR duration
			/// </summary>
			public uint VBRDuration;

			/// <summary> 
			/// VBR sensitivity
			/// </summary>
			public uint VBRSensitivity;
		};

		/// <summary>Descriptor might contain the user defined encoding parameters.
		///          - These are used in case EncodingPreset type is not selected.
		///          - If neither encoding presets nor user defined encoding parameters sent, engine
		/// fail to run at codec layer.
		/// </summary>
		[System.Serializable, StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		public struct UserDefinedEncodingParameters
		{
			/// <summary> 
			/// : Desired encoding output frame rate in Hz.
			/// </summary>
			public UInt32 OutputFrameRate;
			
			/// <summary>
			/// : Encoding profile.
			/// </summary>
			public EncodingProfile Profile;

			/// <summary>
			/// : Multiple slicing information (If enabled).
			/// </summary>
			public MultipleSliceMode MultiSliceMode;

			/// <summary>
			/// : Loop filter information.
			/// </summary>
			public LoopFilter Filter;

			/// <summary>
			/// : Rate control parameters.
			/// </summary>
			public RateControlParameters RateCtrlParameters;
		};

		/// <summary>
		///// Destription: Loop filter related parameters.
		/// </summary>
		[System.Serializable]
		public struct LoopFilter
		{
			/// <summary>
			/// : Indicates whether the deblocking filter is enabled or disabled.
			/// </summary>
			[MarshalAs(UnmanagedType.Bool)]
			public bool Enable;
			
			/// <summary>
			/// : This indicates whether the deblocking filter is disabled or not
			/// </summary>
			public EncodingLoopFilterDisableIDC FilterDisableIDC;

			/// <summary>
			/// : This indicates the loop filter alpha offset.
			/// </summary>
			public Int32 FilterOffsetA;

			/// <summary>
			/// : This indicates the loop filter Beta offset.
			/// </summary>
			public Int32 FilterOffsetB;
		};

		/// <summary>
		///// Destription: A callback that notifies a state change.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void StateChangeCB(State oldState, State newState, ReturnCode returnCode, [MarshalAs(UnmanagedType.LPStr)]String streamAddress, ref IntPtr data);

		/// <summary>
		///// Destription: A callback that notifies the end of a track.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void TrackEosCB(uint trackId, ref IntPtr data);
    }
}
