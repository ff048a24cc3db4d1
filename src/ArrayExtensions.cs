/// <summary>
/// Extension methods on arrays.
/// </summary>
public static class ArrayExtensions
{
    /// <summary>
    /// Puts the items in a random order in place (Fisher-Yates), drawing from random, so the same
    /// seed gives the same order.
    /// </summary>
    public static void Shuffle<T>(this T[] array, System.Random random)
    {
        for (int i = array.Length - 1; i > 0; i--)
        {
            int j = random.Next(i + 1);
            T item = array[i];
            array[i] = array[j];
            array[j] = item;
        }
    }
}
