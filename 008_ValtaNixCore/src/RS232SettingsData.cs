using System;
using Matrox.Utilities;

namespace ValtaNix.Core
{
    /// <summary>
    /// Class to hold the RS-232 data model, carried by a conduit or by TCP
    /// </summary>
    [Serializable]
    public sealed class RS232SettingsData : IEquatable<RS232SettingsData>,
        IDeepCloneable
    {
        public RS232SettingsData()
        {
            Enable = false;
            Mode = RS232Mode.Undefined;
            BaudRate = RS232BaudRate.BD9600;
            Parity = RS232ParityCheck.None;
            DataBits = RS232DataBitCount.Eight;
            StopBits = RS232StopBitCount.One;
            FlowControl = RS232FlowControl.None;
            TargetDeviceAddress = string.Empty;
            TcpMode = RS232TcpMode.Server;
            TcpPort = 0;
        }

        //Model Properties
        public bool Enable { get; set; }
        public RS232Mode Mode { get; set; }
        public RS232BaudRate BaudRate { get; set; }
        public RS232ParityCheck Parity { get; set; }
        public RS232DataBitCount DataBits { get; set; }
        public RS232StopBitCount StopBits { get; set; }
        public RS232FlowControl FlowControl { get; set; }
        public string TargetDeviceAddress { get; set; }
        public RS232TcpMode TcpMode { get; set; }
        public int TcpPort { get; set; }

        /// <summary>
        /// "==" operator overloading - check equality
        /// </summary>
        public static bool operator ==(RS232SettingsData left, RS232SettingsData right)
        {
            if (ReferenceEquals(left, null))
            {
                return ReferenceEquals(right, null);
            }

            return left.Equals(right);
        }

        /// <summary>
        /// "!=" operator overloading - check not equals
        /// </summary>
        public static bool operator !=(RS232SettingsData left, RS232SettingsData right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Implement Equals
        /// </summary>
        public override bool Equals(object obj)
        {
            return Equals(obj as RS232SettingsData);
        }

        /// <summary>
        /// IEquatable implementation
        /// </summary>
        public bool Equals(RS232SettingsData other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return (Enable == other.Enable) &&
                   (Mode == other.Mode) &&
                   (BaudRate == other.BaudRate) &&
                   (Parity == other.Parity) &&
                   (DataBits == other.DataBits) &&
                   (StopBits == other.StopBits) &&
                   (FlowControl == other.FlowControl) &&
                   (TargetDeviceAddress == other.TargetDeviceAddress) &&
                   (TcpMode == other.TcpMode) &&
                   (TcpPort == other.TcpPort);
        }

        /// <summary>
        /// Implement GetHashCode
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 17;
            hash = hash * 23 + Enable.GetHashCode();
            hash = hash * 23 + Mode.GetHashCode();
            hash = hash * 23 + BaudRate.GetHashCode();
            hash = hash * 23 + Parity.GetHashCode();
            hash = hash * 23 + DataBits.GetHashCode();
            hash = hash * 23 + StopBits.GetHashCode();
            hash = hash * 23 + FlowControl.GetHashCode();
            if (TargetDeviceAddress != null)
            {
                hash = hash * 23 + TargetDeviceAddress.GetHashCode();
            }
            hash = hash * 23 + TcpMode.GetHashCode();
            hash = hash * 23 + TcpPort.GetHashCode();

            return hash;
        }

        /// <summary>
        /// Deep clones this class
        /// </summary>
        public object DeepClone()
        {
            return new RS232SettingsData
                       {
                           Enable = Enable,
                           Mode = Mode,
                           BaudRate = BaudRate,
                           Parity = Parity,
                           DataBits = DataBits,
                           StopBits = StopBits,
                           FlowControl = FlowControl,
                           TargetDeviceAddress = TargetDeviceAddress,
                           TcpMode = TcpMode,
                           TcpPort = TcpPort
                       };
        }
    }
}
