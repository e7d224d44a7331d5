/*
 * Holds the newer RS-232 settings, which add a carrying mode and TCP options to the serial line
 * fields found in RS232Data. The serial defaults match RS232Data's, with the TCP side set to
 * server and the port set to 0. DeepClone copies every field into a new instance. All fields are
 * enums, bools, an int or a string, so nothing mutable is shared.
 */
using System;
using Matrox.Utilities;

namespace ValtaNix.Core
{
    /// <summary>
    /// Class to hold the RS-232 data model, carried by a conduit or by TCP
    /// </summary>
    [Serializable]
    public sealed class RS232SettingsData : IDeepCloneable
    {
        public RS232SettingsData()
        {
            Enable = false;
            // A fresh object starts as Undefined, the mode under which the older RS232Data
            // settings apply.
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
        /// Deep clones this class
        /// </summary>
        public object DeepClone()
        {
            // The class defines no Equals or ==, so two instances compare by reference even when
            // every value matches.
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
