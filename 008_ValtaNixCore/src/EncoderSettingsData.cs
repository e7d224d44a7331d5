/*
 * Gathers every encoder setting in one object whose nested sections start as fresh default
 * instances, so a newly built settings object has no null section except the EDID bytes. DeepClone
 * builds such a default object and passes it to the base class. It then replaces every section
 * with a clone of the source's, so the copy shares no mutable part with the original.
 */
using System;

namespace ValtaNix.Core
{
    /// <summary>
    /// Settings of an encoder: what to do with the stream, capture, encoding, outputs, recording,
    /// RTSP and RS-232.
    /// </summary>
    [Serializable]
    public class EncoderSettingsData : DeviceSettingsData
    {
        public EncoderSettingsData()
        {
            // Each section below gets its own new instance, so two settings objects never share
            // one.
            Action = StreamAction.Stop;
            CaptureData = new CaptureData();
            EncodingData = new EncodingData();
            EncoderVideoOut = new EncoderVideoOutData();
            Multicast = new MulticastData();
            Recording = new RecordingData();
            RTSP = new RtspData();
            RS232 = new RS232Data();
            RS232Settings = new RS232SettingsData();
            DefaultBitmapPath = string.Empty;
        }

        public StreamAction Action { get; set; }
        public CaptureData CaptureData { get; set; }
        public EncodingData EncodingData { get; set; }
        public EncoderVideoOutData EncoderVideoOut { get; set; }
        public MulticastData Multicast { get; set; }
        public RecordingData Recording { get; set; }
        public RtspData RTSP { get; set; }
        public RS232Data RS232 { get; set; }
        public RS232SettingsData RS232Settings { get; set; }
        public string DefaultBitmapPath { get; set; }
        /// <summary>
        /// Left null by the constructor, unlike the other sections.
        /// </summary>
        public byte[] HdmiInEdid { get; set; }

        public override object DeepClone()
        {
            var obj = new EncoderSettingsData();
            base.DeepClone(obj);
            obj.Action = this.Action;
            // A null section in the source stays null in the copy rather than keeping the
            // constructor's default, so the copy mirrors the source.
            obj.CaptureData = this.CaptureData != null ? this.CaptureData.DeepClone() as CaptureData : null;
            obj.EncodingData = this.EncodingData != null ? this.EncodingData.DeepClone() as EncodingData : null;
            obj.EncoderVideoOut = this.EncoderVideoOut != null ? this.EncoderVideoOut.DeepClone() as EncoderVideoOutData : null;
            obj.Multicast = this.Multicast != null ? this.Multicast.DeepClone() as MulticastData : null;
            obj.Recording = this.Recording != null ? this.Recording.DeepClone() as RecordingData : null;
            obj.RTSP = this.RTSP != null ? this.RTSP.DeepClone() as RtspData : null;
            obj.RS232 = this.RS232 != null ? this.RS232.DeepClone() as RS232Data : null;
            obj.RS232Settings = this.RS232Settings != null ? this.RS232Settings.DeepClone() as RS232SettingsData : null;
            obj.DefaultBitmapPath = this.DefaultBitmapPath;
            // Array Clone gives a new array holding the same bytes, so changing the copy's EDID
            // leaves the source's untouched.
            obj.HdmiInEdid = this.HdmiInEdid != null ? (byte[])this.HdmiInEdid.Clone() : null;
            return obj;
        }
    }
}
