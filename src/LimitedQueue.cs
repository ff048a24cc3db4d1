/// <summary>
/// Queue of at most a given number of recent items, index 0 the oldest; adding past the limit drops the oldest
/// (ScoreManager's score history). It is a CircularBuffer under the names ScoreManager uses.
/// </summary>
public class LimitedQueue<T> : CircularBuffer<T>
{
    public LimitedQueue(int limit) : base(limit)
    {
    }

    public void Enqueue(T item)
    {
        Add(item);
    }

    /// <summary>The items from the oldest to the newest.</summary>
    public T[] ToArray()
    {
        T[] array = new T[Count];
        for (int i = 0; i < array.Length; i++)
        {
            array[i] = this[i];
        }
        return array;
    }
}
