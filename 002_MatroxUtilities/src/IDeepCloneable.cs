namespace Matrox.Utilities
{
    /// <summary>
    /// Interface that 'accepts' deep clone.
    /// </summary>
    public interface IDeepCloneable<T>
    {
        /// <summary>
        /// The returned copy should share no mutable state with the original object.
        /// </summary>
        T DeepClone();
    }

    /// <summary>
    /// Interface that 'accepts' deep clone, for classes whose clone is used through object.
    /// </summary>
    public interface IDeepCloneable
    {
        /// <summary>
        /// The returned copy should share no mutable state with the original object.
        /// </summary>
        object DeepClone();
    }
}
