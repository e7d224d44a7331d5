using System.Collections.Generic;

namespace Matrox.Utilities
{
    /// <summary>
    /// A queue that keeps at most a fixed number of items: enqueuing past the capacity drops the oldest.
    /// </summary>
    public class FixedQueue<T>
    {
        private readonly Queue<T> queue;
        private readonly int capacity;

        /// <summary>
        /// Initializes a new instance holding at most <paramref name="capacity"/> items.
        /// </summary>
        public FixedQueue(int capacity)
        {
            this.capacity = capacity;
            this.queue = new Queue<T>(capacity);
            this.SyncLock = new object();
        }

        /// <summary>
        /// Gets the object callers lock on while they use the queue.
        /// </summary>
        public object SyncLock { get; private set; }

        /// <summary>
        /// Adds an item, dropping the oldest ones past the capacity.
        /// </summary>
        public void Enqueue(T item)
        {
            this.queue.Enqueue(item);
            while (this.queue.Count > this.capacity)
            {
                this.queue.Dequeue();
            }
        }
    }
}
