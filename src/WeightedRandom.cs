using UnityEngine;

/// <summary>
/// A Weighted Random generator in c#.
/// <description>
/// <para> 
/// You can generate your own probabilities in an array or make a simple AnimationCurve.
/// using Get to generate a random number.
/// </para> 
/// </description>
/// <code>
/// WeightedRandom wr = new WeightedRandom();
/// int result = wr.Get(probabilities);
/// -or-
/// int result = wr.Get( animationCurve );
/// </code>
/// </summary>
public class WeightedRandom
{
    /// <summary>
    /// history[0] holds the newest result; the array is memory long, 10 by default.
    /// </summary>
    private int[] history;
    private int tries = 0;
    /// <summary>
    /// Caps the number of retries, so a repeat check that keeps failing still returns.
    /// </summary>
    private int maxTries = 20;

    public WeightedRandom(int memory=10)
    {
        history = new int[memory];
    }

    #region Getters

    public int Get(AnimationCurve curve, int maxValue=1, int repeats=-1)
    {
        if(maxValue == 0)
        {
            Debug.LogWarning("WeightedRandom.Get() got maxValue of 0");
            return 0;
        }

        // The curve value is clamped to 0..1, so for maxValue 5 the result is 0 to 5.
        int value = Mathf.RoundToInt((maxValue) * GetFloat(curve));
        if(repeats >= 0)
        {
            if (IsRepeated(value, repeats))
            {
                // A repeated value causes a new draw; the tries limit in IsRepeated stops the
                // recursion after maxTries checks.
                return Get(curve, maxValue, repeats);
            }
            AddToHistory(value);
        }
        
        return value;
    }

    public int Get(float[] probabilities, int maxValue=1, int repeats=-1)
    {
        if (maxValue == 0)
        {
            Debug.LogWarning("WeightedRandom.Get() got maxValue of 0");
            return 0;
        }

        float result = GetFloat(probabilities);
        int i = 0;

        for (; i < probabilities.Length; i++)
        {
            // The loop stops at the picked index, which then goes through the repeat filter below.
            if (result < probabilities[i])
            {
                break;
            }
            result -= probabilities[i];
        }
        
        // If the loop finishes without a match, the final index absorbs any rounding at the top of
        // the range.
        int value = Mathf.Min(i, probabilities.Length - 1);
        if(repeats >= 0)
        {
            if(IsRepeated(value, repeats))
            {
                return Get(probabilities, maxValue, repeats);
            }
            AddToHistory(value);
        }
        return value;
    }
    #endregion Getters

    #region Filters
    public bool IsRepeated(int value, int repeats)
    {
        // Failsave
        tries++;
        // After 20 checks in a row the value is accepted and the counter reset.
        if(tries >= maxTries)
        {
            tries = 0;
            return false;
        }

        if (repeats >= 0 && history != null && history.Length > 0)
        {
            if (repeats == 0)
            {
                // Check if last element is equal to value
                if(history[0] == value)
                {
                    return true;
                }
            }
            else if(repeats == 1 && history.Length > 1)
            {
                // Check if last 2 elements is equal to value
                if ( history[0] == value && history[1] == value )
                {
                    return true;
                }
            }
            else if(repeats > 1 )
            {
                // Check if last # elements is equal to value
                int repeatsMatch = 0;
                // Counts a run from the newest entry; for repeats 2, three matching entries in a
                // row are needed to report a repeat.
                for(int i = 0; i < repeats + 1; i++)
                {
                    if(i < history.Length && history[i] == value)
                    {
                    repeatsMatch++;
                    }
                    else
                    {
                        // sequence is broken
                        repeatsMatch = 0;
                    }
                }
                if(repeatsMatch > repeats)
                {
                    return true;
                }
            }
        }
        tries = 0;
        return false;
    }
    #endregion Filters

    #region Private
    private void AddToHistory(int value)
    {
        if (history.Length == 0)
        {
            return;
        }

        // Clone history, (to make sure that our history doesn't grow unbounded)
        int[] tempHistory = new int[history.Length];
        
        // Set first value to our new value.
        tempHistory[0] = value;
        // Shift all elements 1 step
        for (int i = 1; i < history.Length; i++)
        {
            tempHistory[i] = history[i - 1];
        }
        history = tempHistory;
    }

    #endregion Private

    #region Statics
    public static int GetInt(float[] probabilities)
    {
        // The draw is scaled to the sum, so the weights need not add up to 1; for {1, 3} index 1
        // comes up about 75% of the time.
        float result = GetFloat(probabilities);
        int length = probabilities.Length - 1;
        for (int i = 0; i < length; i++)
        {
            if (result < probabilities[i])
                return i;
            result -= probabilities[i];
        }
        return length;
    }

    /// <summary>
    /// Get a value from animation curve. When using an animationcurve, which goes left to right. The most stretched part will return the lowest value.
    /// 
    /// <image url=".\images\curve.PNG"/>
    /// </summary>
    /// <param name="curve">Animation Curve to measure in.</param>
    /// <param name="maxValue">Default 1, scales up the result</param>
    /// <returns></returns>
    public static int GetInt(AnimationCurve curve, int maxValue = 1)
    {
        int value = Mathf.RoundToInt(maxValue * GetFloat(curve));
        return value;
    }

    public static float GetFloat(AnimationCurve curve)
    {
        // A random 0..1 input is mapped through the curve, so flatter stretches of the curve come
        // up more often.
        return Mathf.Clamp01(curve.Evaluate(Random.value));
    }

    private static float GetFloat(float[] probabilities)
    {
        float totalProbability = 0f;
        foreach (float prob in probabilities)
        {
            totalProbability += prob;
        }
        return Random.value * totalProbability;
    }
    #endregion Statics
}
