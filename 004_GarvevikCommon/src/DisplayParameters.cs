/*
 * Holds the display settings of one video output port, covering mode, picture adjustment, scaling,
 * rotation and mirroring, and gives them value equality. The == operator answers identity and null
 * itself and otherwise calls Equals, which checks the nine fields in turn and stops at the first
 * difference; != negates ==. Nested values such as VideoParam and ProcAmp are compared with their
 * own types' == and hashed with their own GetHashCode, so this class's equality is only as deep as
 * theirs. The sequential, one-byte-packed layout makes the field order part of the unmanaged form,
 * so fields must not be reordered, added or removed lightly.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;


namespace Garvevik.Common
{
    /// <summary>
    /// Display settings of one video output port. It sits inside DisplayParametersAuditEntry, so its
    /// fields, in this order, are part of that record's binary form.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class DisplayParameters
    {
        private GarvevikTypes.VideoOutPort port;

        /// <summary>
        /// Marshalled as a four-byte integer, not one byte.
        /// </summary>
        [MarshalAs(UnmanagedType.Bool)]
        private bool enable;

        /// <summary>
        /// Also a four-byte integer in the packed layout.
        /// </summary>
        [MarshalAs(UnmanagedType.Bool)]
        private bool usePreferredMode;

        private GarvevikTypes.VideoParameters videoParam;

        private GarvevikTypes.ProcAmp procAmp;

        private Scaling scalingType;

        private GarvevikTypes.Pivot pivot;

        private GarvevikTypes.Flip flip;

        /// <summary>
        /// Compared in Equals like any setting, so two objects differing only in which settings are
        /// flagged as present are unequal.
        /// </summary>
        private PresentDisplayParameters parametersPresents;


        public GarvevikTypes.VideoOutPort Port
        {
            get { return port; }
            set { port = value; }
        }


        public bool Enable
        {
            get { return enable; }
            set { enable = value; }
        }


        public bool UsePreferredMode
        {
            get { return usePreferredMode; }
            set { usePreferredMode = value; }
        }


        public GarvevikTypes.VideoParameters VideoParam
        {
            get { return videoParam; }
            set { videoParam = value; }
        }


        public GarvevikTypes.ProcAmp ProcAmp
        {
            get { return procAmp; }
            set { procAmp = value; }
        }


        public Scaling ScalingType
        {
            get { return scalingType; }
            set { scalingType = value; }
        }


        public GarvevikTypes.Pivot Pivot
        {
            get { return pivot; }
            set { pivot = value; }
        }


        public GarvevikTypes.Flip Flip
        {
            get { return flip; }
            set { flip = value; }
        }


        /// <summary>
        /// Which of the settings above are to be applied.
        /// </summary>
        public PresentDisplayParameters ParametersPresents
        {
            get { return parametersPresents; }
            set { parametersPresents = value; }
        }


        public static bool operator ==(DisplayParameters value1, DisplayParameters value2)
        {
            // Two references to one object, or two nulls, are equal without comparing fields.
            if (ReferenceEquals(value1, value2))
            {
                return true;
            }
            // Casting to object makes these null tests plain reference checks instead of calls
            // back into this operator.
            if (((object)value1 == null) || ((object)value2 == null))
            {
                return false;
            }
            return value1.Equals(value2);
        }


        public static bool operator !=(DisplayParameters value1, DisplayParameters value2)
        {
            return !(value1 == value2);
        }


        public override bool Equals(object obj)
        {
            DisplayParameters item = obj as DisplayParameters;
            // item != null runs through the overloaded operators, which resolve null with
            // ReferenceEquals and object casts, so this does not loop back into Equals.
            return (item != null) &&
                   (item.Port == Port) &&
                   (item.Enable == Enable) &&
                   (item.UsePreferredMode == UsePreferredMode) &&
                   (item.VideoParam == VideoParam) &&
                   (item.ProcAmp == ProcAmp) &&
                   (item.ScalingType == ScalingType) &&
                   (item.Pivot == Pivot) &&
                   (item.Flip == Flip) &&
                   (item.ParametersPresents == ParametersPresents);
        }


        public override int GetHashCode()
        {
            // Every field that Equals compares enters the XOR, so objects that Equals calls equal
            // also get equal hashes.
            return Port.GetHashCode() ^ Enable.GetHashCode() ^ UsePreferredMode.GetHashCode() ^ VideoParam.GetHashCode() ^
                   ProcAmp.GetHashCode() ^ ScalingType.GetHashCode() ^ Pivot.GetHashCode() ^ Flip.GetHashCode() ^
                   ParametersPresents.GetHashCode();
        }


        public override string ToString()
        {
            // Nested values print through their own ToString, formatted with the invariant
            // culture.
            return string.Format(CultureInfo.InvariantCulture, "DisplayParameters port = {0}, enabled = {1}, use preferred mode = {2}, video param = {3}, proc amp = {4}, scaling = {5}, pivot = {6}, flip = {7}, present = {8}",
                                 Port, Enable, UsePreferredMode, VideoParam, ProcAmp, ScalingType, Pivot, Flip, ParametersPresents);
        }
    }
}
