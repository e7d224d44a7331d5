namespace ValtaNix.Core
{
    /// <summary>
    /// Identify the RS-232 baud rate
    /// </summary>
    public enum RS232BaudRate
    {
        BD1200,
        BD2400,
        BD4800,
        BD9600,
        BD19200,
        BD38400,
        BD57600,
        BD115200
    }

    /// <summary>
    /// Identify the number of RS-232 data bits
    /// </summary>
    public enum RS232DataBitCount
    {
        Five,
        Six,
        Seven,
        Eight
    }

    /// <summary>
    /// Identify the number of RS-232 stop bits
    /// </summary>
    public enum RS232StopBitCount
    {
        One,
        Two
    }

    /// <summary>
    /// Identify the RS-232 parity check
    /// </summary>
    public enum RS232ParityCheck
    {
        None,
        Even,
        Odd
    }

    /// <summary>
    /// Identify the RS-232 flow control
    /// </summary>
    public enum RS232FlowControl
    {
        None,
        Hardware,
        Software
    }

    /// <summary>
    /// Identify how the RS-232 port is carried; Undefined means the older RS232 settings apply
    /// </summary>
    public enum RS232Mode
    {
        Undefined,
        Conduit,
        Tcp
    }

    /// <summary>
    /// Identify the TCP side the RS-232 port takes
    /// </summary>
    public enum RS232TcpMode
    {
        Server,
        Client
    }
}
