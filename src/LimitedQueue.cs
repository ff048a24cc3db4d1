using System.Collections.Generic;

/// <summary>
/// Queue of at most a given number of recent items, index 0 the oldest; adding past the limit drops the oldest
/// (ScoreManager's score history).
/// </summary>
public class LimitedQueue<T>
{
    private readonly List<T> items;
    private readonly int limit;

    public LimitedQueue(int limit)
    {
        this.limit = limit;
        items = new List<T>(limit > 0 ? limit : 0);
    }

    public int Count
    {
        get { return items.Count; }
    }

    public T this[int index]
    {
        get { return items[index]; }
    }

    public void Enqueue(T item)
    {
        items.Add(item);
        if (items.Count > limit)
        {
            items.RemoveAt(0);
        }
    }

    public void Clear()
    {
        items.Clear();
    }

    /// <summary>The items from the oldest to the newest.</summary>
    public T[] ToArray()
    {
        return items.ToArray();
    }
}
