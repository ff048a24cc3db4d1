/// <summary>
/// Fixed-capacity buffer that keeps the newest items: once it is full, adding an item pushes out the
/// oldest one. Index 0 is the oldest item held, Count - 1 the newest.
/// </summary>
public class CircularBuffer<T>
{
    private readonly T[] items;
    private int start;
    private int count;

    public CircularBuffer(int capacity)
    {
        // A buffer needs room for at least one item.
        items = new T[capacity > 0 ? capacity : 1];
    }

    public int Count
    {
        get { return count; }
    }

    public T this[int index]
    {
        get
        {
            if (index < 0 || index >= count)
            {
                throw new System.ArgumentOutOfRangeException("index");
            }

            return items[(start + index) % items.Length];
        }
    }

    /// <summary>
    /// Adds item as the newest and returns the item it pushed out, or the default (null) while the
    /// buffer still had room.
    /// </summary>
    public T Add(T item)
    {
        if (count < items.Length)
        {
            items[(start + count) % items.Length] = item;
            count++;
            return default(T);
        }

        // Full: the new item takes the oldest item's slot, and the next slot becomes the oldest.
        T evicted = items[start];
        items[start] = item;
        start = (start + 1) % items.Length;
        return evicted;
    }

    /// <summary>Empties the buffer.</summary>
    public void Clear()
    {
        System.Array.Clear(items, 0, items.Length);
        start = 0;
        count = 0;
    }
}
