using System.Collections.Generic;

/// <summary>
/// Queue of at most a given number of recent items, index 0 the oldest. src reads and clears it only;
/// no caller adds to it yet (ScoreManager's score history).
/// </summary>
public class LimitedQueue<T>
{
    private readonly List<T> items;

    public LimitedQueue(int limit)
    {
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
