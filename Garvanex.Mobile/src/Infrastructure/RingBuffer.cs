namespace Garvanex.Mobile.Infrastructure
{
    /// <summary>
    /// Keeps the last Capacity values pushed; pushing past it drops the oldest.
    /// </summary>
    public class RingBuffer<T>
    {
        private readonly T[] items;
        private int front;
        private int count;

        public RingBuffer(int capacity)
        {
            items = new T[capacity];
        }

        public bool IsEmpty => count == 0;

        public void PushFront(T item)
        {
            front = (front + 1) % items.Length;
            items[front] = item;
            if (count < items.Length)
                count++;
        }

        /// <summary>The value pushed last; default(T) when empty.</summary>
        public T Front() => items[front];
    }
}
