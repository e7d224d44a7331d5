/*
 * Holds the older RS-232 conduit settings and copies them. The constructor sets 9600 baud, eight
 * data bits, no parity, one stop bit and no flow control, with the port off and no target address.
 * DeepClone copies each field into a new instance. Every field is an enum, a bool or an immutable
 * string, so the copy shares nothing that can change under it.
 */
using System;
using Matrox.Utilities;

namespace ValtaNix.Core
{
    /// <summary>
    /// Class to hold the older RS-232 conduit data model
    /// </summary>
    [Serializable]
    public sealed class RS232Data : IDeepCloneable
    {
        public RS232Data()
        {
            Enable = false;
            BaudRate = RS232BaudRate.BD9600;
            Parity = RS232ParityCheck.None;
            DataBits = RS232DataBitCount.Eight;
            StopBits = RS232StopBitCount.One;
            FlowControl = RS232FlowControl.None;
            TargetDeviceAddress = string.Empty;
        }

        //Model Properties
        public bool Enable { get; set; }
        public RS232BaudRate BaudRate { get; set; }
        public RS232ParityCheck Parity { get; set; }
        public RS232DataBitCount DataBits { get; set; }
        public RS232StopBitCount StopBits { get; set; }
        public RS232FlowControl FlowControl { get; set; }
        public string TargetDeviceAddress { get; set; }

        /// <summary>
        /// Deep clones this class
        /// </summary>
        public object DeepClone()
        {
            // The class defines no Equals or ==, so comparing two instances with == compares
            // references, not these values.
            return new RS232Data
                       {
                           Enable = Enable,
                           BaudRate = BaudRate,
                           Parity = Parity,
                           DataBits = DataBits,
                           StopBits = StopBits,
                           FlowControl = FlowControl,
                           TargetDeviceAddress = TargetDeviceAddress
                       };
        }
    }
}
