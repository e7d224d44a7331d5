using System;
using Matrox.Utilities;

namespace ValtaNix.Core
{
    /// <summary>
    /// Class to hold an encoder RTSP data model
    /// </summary>
    [Serializable]
    public sealed class RtspData : IEquatable<RtspData>,
        IDeepCloneable
    {
        public RtspData()
        {
            Path = string.Empty;
            Port = 0;
        }

        //Model Properties
        public string Path { get; set; }
        public int Port { get; set; }

        /// <summary>
        /// "==" operator overloading - check equality
        /// </summary>
        public static bool operator ==(RtspData left, RtspData right)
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
        public static bool operator !=(RtspData left, RtspData right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Implement Equals
        /// </summary>
        public override bool Equals(object obj)
        {
            return Equals(obj as RtspData);
        }

        /// <summary>
        /// IEquatable implementation
        /// </summary>
        public bool Equals(RtspData other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return (Path == other.Path) &&
                   (Port == other.Port);
        }

        /// <summary>
        /// Implement GetHashCode
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 17;
            if (Path != null)
            {
                hash = hash * 23 + Path.GetHashCode();
            }
            hash = hash * 23 + Port.GetHashCode();

            return hash;
        }

        /// <summary>
        /// Deep clones this class
        /// </summary>
        public object DeepClone()
        {
            return new RtspData
                       {
                           Path = Path,
                           Port = Port
                       };
        }
    }
}
