using System;
using Matrox.Utilities;
 
namespace ValtaNix.Core
{
    /// <summary>
    /// Defines a minimal group of pictures (GOP).
    /// </summary>
    [Serializable]
    public sealed class GroupOfPictures: IEquatable<GroupOfPictures>, IDeepCloneable
    {
        #region Public Constructors

        /// <summary>
        /// Constructors a GOP with all of its values initially set to zero. 
        /// </summary>
        public GroupOfPictures(): this(0, 0)
        {
        }

        /// <summary>
        /// Constructors a GOP with the specified intra and predicted frame intervals.
        /// </summary>
        /// <param name="intraFrameInterval">The distance between key frames.</param>
        /// <param name="predictedFrameInterval">The distance between predicted frames.</param>
        public GroupOfPictures(int intraFrameInterval, int predictedFrameInterval)
        {
            IFrameInterval = intraFrameInterval;
            PFrameInterval = predictedFrameInterval;
        }

        #endregion Public Constructors

        #region Public Properties

        /// <summary>
        /// Gets or sets the distance between key frames.
        /// </summary>
        public int IFrameInterval { get; set; }

        /// <summary>
        /// Gets or sets the distance between predicted frames.
        /// </summary>
        public int PFrameInterval { get; set; }

        #endregion Public Properties

         #region Public Methods

        /// <summary>
        /// Compares the state each GOP to determine if they are equal.
        /// </summary>
        /// <param name="left">The left-hand GOP to compare.</param>
        /// <param name="right">The right-hand GOP to compare.</param>
        public static bool operator ==(GroupOfPictures left, GroupOfPictures right)
        {
            // ReferenceEquals is used because "left == null" here would call this operator again
            // and recurse without end.
            if (Object.ReferenceEquals(left, null))
            {
                // Two null references count as equal; a null and a non-null do not.
                return Object.ReferenceEquals(right, null);
            }
  
            // Left is non-null here, so the instance Equals handles a null right by returning
            // false.
            return left.Equals(right);
        }

        /// <summary>
        /// Compares the state each GOP to determine if they are unequal.
        /// </summary>
        /// <param name="left">The left-hand GOP to compare.</param>
        /// <param name="right">The right-hand GOP to compare.</param>
        public static bool operator !=(GroupOfPictures left, GroupOfPictures right)
        {
            return (!(left == right));
        }

        /// <summary>
        /// Determines whether the specified object is equal to this object.
        /// </summary>
        /// <param name="obj">The object to compare to this object.</param>
        /// <returns>true if both objects are equal, otherwise, false.</returns>
        public override bool Equals(object obj)
        {
            // A non-GroupOfPictures object becomes null through "as" and so compares unequal.
            return Equals(obj as GroupOfPictures);
        }

        /// <summary>
        /// Determines whether the specified group of pictures is equal to this group of pictures.
        /// </summary>
        /// <param name="other">The group of pictures to compare to this object.</param>
        /// <returns>true if both group of pictures are equal, otherwise, false.</returns>
        public bool Equals(GroupOfPictures other)
        {
            if (Object.ReferenceEquals(other, null))
            {
                return false;
            }
  
            // Identical references skip the field comparison.
            if (Object.ReferenceEquals(this, other))
            {
                return true;
            }
   
            if (GetType() != other.GetType())
            {
                return false;
            }
  
            return (IFrameInterval == other.IFrameInterval) &&
                   (PFrameInterval == other.PFrameInterval);
        }

        /// <summary>
        /// Gets a hash code representing the state of this object.
        /// </summary>
        /// <returns>
        /// The hash code for this object.
        /// </returns>
        public override int GetHashCode()
        {
            int hash = 17;

            // Both settable properties feed the hash, so an instance changed after being added to
            // a hash-based collection will not be found again under its new hash. Arithmetic wraps
            // on overflow unless the project is compiled checked. For intervals 30 and 3: 17*23+30
            // = 421, then 421*23+3 = 9686.
            hash = (hash * 23) + IFrameInterval.GetHashCode();
            hash = (hash * 23) + PFrameInterval.GetHashCode();
            
            return hash;
        }
 

        #endregion Public Methods

        #region IDeepCloneable Members

        /// <summary>
        /// Returns a deep clone of this instance.
        /// </summary>
        /// <returns>An instance of an IDeepCloneable object that is a deep clone of this instance.</returns>
	    public object DeepClone()
	    {
            // Both fields are ints, so passing them to the constructor yields a copy that shares
            // no state with this instance.
            return new GroupOfPictures(IFrameInterval, PFrameInterval);
	    }

	    #endregion // IDeepCloneable Members
    }
}
