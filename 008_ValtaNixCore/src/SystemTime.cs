using System;

namespace ValtaNix.Core
{
    /// <summary>
    /// A device's date and time.
    /// </summary>
    [Serializable]
    public class SystemTime
    {
        public SystemTime()
        {
        }

        public SystemTime(DateTime dateTime)
        {
            DateTime = dateTime;
        }

        public DateTime DateTime { get; set; }
    }
}
