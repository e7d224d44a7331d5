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
}
