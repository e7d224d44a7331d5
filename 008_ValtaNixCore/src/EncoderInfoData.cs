/*
 * Holds what an encoder reports about itself and makes an independent copy of it. DeepClone first
 * passes a fresh instance to the base class, then copies each encoder field onto it. Value fields
 * are copied directly and the string is shared, while the video mode and the last result each get
 * their own clone.
 */
using System;

namespace ValtaNix.Core
{
    /// <summary>
    /// Information an encoder reports: its state, stream address and inputs.
    /// </summary>
    [Serializable]
    public class EncoderInfoData : DeviceInfoData
    {
        public EncoderState State { get; set; }
        public string StreamAddress { get; set; }
        public bool HdmiInVideoPresent { get; set; }
        public VideoMode HdmiInVideoMode { get; set; }
        public bool AnalogInAudioPresent { get; set; }
        public bool HdmiInAudioPresent { get; set; }
        public bool DelayedRecordingInProgress { get; set; }

        // The last notification the encoder raised, if any
        public Result Result { get; set; }

        public override object DeepClone()
        {
            var obj = new EncoderInfoData();
            base.DeepClone(obj);
            obj.State = this.State;
            obj.StreamAddress = this.StreamAddress;
            obj.HdmiInVideoPresent = this.HdmiInVideoPresent;
            // A null video mode stays null in the copy; if the clone were not a VideoMode, the as
            // cast would also give null.
            obj.HdmiInVideoMode = this.HdmiInVideoMode != null ? this.HdmiInVideoMode.DeepClone() as VideoMode : null;
            obj.AnalogInAudioPresent = this.AnalogInAudioPresent;
            obj.HdmiInAudioPresent = this.HdmiInAudioPresent;
            obj.DelayedRecordingInProgress = this.DelayedRecordingInProgress;
            obj.Result = this.Result != null ? this.Result.DeepClone() as Result : null;
            return obj;
        }
    }
}
