using System;

namespace Garvevik.Encoder.Common {
   
  /// <summary>
  /// Flags that indicate whether a parameter is present in the parent structure.
  /// </summary>
  [Flags] public enum PresentEncodingParameters : int {
    None = 0,
    UseCaptureSizePresent = 1 << 0,
    FrameSizePresent = 1 << 1,
    TargetBitratePresent = 1 << 2,
    EncodingPresetPresent = 1 << 3,
    GopPresent = 1 << 4,
    RateControlPresent = 1 << 5,
    MulticastAddressPresent = 1 << 6,
    MulticastTtlPresent = 1 << 7,
    /// <summary>
    /// Equals every flag above OR'd together (bits 0 to 7); adding a flag needs this mask widened,
    /// or AllPresent will not mark it.
    /// </summary>
    AllPresent = 0xFF
  }

  /// <summary>
  /// Flags that indicate whether a parameter is present in the parent structure.
  /// </summary>
  [Flags] public enum PresentVideoCaptureParameters : int {
    None = 0,
    PortPresent = 1 << 0,
    FpsDivisorPresent = 1 << 1,
    /// <summary>
    /// Covers only bits 0 and 1, PortPresent | FpsDivisorPresent.
    /// </summary>
    AllPresent = 0x03
  }

  /// <summary>
  /// Flags that indicate whether a parameter is present in the parent structure.
  /// </summary>
  [Flags] public enum PresentAudioCaptureParameters : int {
    None = 0
  }

}
