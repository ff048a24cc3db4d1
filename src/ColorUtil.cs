using UnityEngine;

/// <summary>
/// Colour helpers: white at a given alpha, alpha changes, and hex string conversion.
/// </summary>
public static class ColorUtil
{
    /// <summary>
    /// White with zero alpha, the start or end point of a fade that keeps the colour white.
    /// </summary>
    public static Color ClearWhite
    {
        get { return new Color(1f, 1f, 1f, 0f); }
    }

    public static Color GetWhite(float alpha)
    {
        return new Color(1f, 1f, 1f, alpha);
    }

    /// <summary>
    /// Returns a copy of the colour with only the alpha replaced.
    /// </summary>
    public static Color UpdateAlphaOnColor(this Color color, float alpha)
    {
        color.a = alpha;
        return color;
    }

    /// <summary>
    /// Random colour: red, green and blue are each drawn from 0-1; the alpha is the one given.
    /// </summary>
    public static Color GetRandomColor(float alpha)
    {
        return new Color(Random.value, Random.value, Random.value, alpha);
    }

    /// <summary>
    /// Reads "RRGGBB" or "RRGGBBAA", with or without a leading '#'; without alpha the colour is
    /// opaque. A null, empty or malformed string logs a warning and gives white.
    /// </summary>
    public static Color HexToColor(string hex)
    {
        if (string.IsNullOrEmpty(hex))
        {
            Debug.LogWarning("ColorUtil :: HexToColor :: empty colour string");
            return Color.white;
        }

        string digits = hex.Trim();
        if (digits.StartsWith("#"))
        {
            digits = digits.Substring(1);
        }

        // The engine reads the hex forms; only the six and eight digit ones are colours here.
        Color color;
        if ((digits.Length != 6 && digits.Length != 8) || !ColorUtility.TryParseHtmlString("#" + digits, out color))
        {
            Debug.LogWarning("ColorUtil :: HexToColor :: can't read colour : " + hex);
            return Color.white;
        }

        return color;
    }

    /// <summary>
    /// Gives "#RRGGBB" (alpha left out), the form rich text colour tags take.
    /// </summary>
    public static string ToRGBHex(Color color)
    {
        return "#" + ToByte(color.r).ToString("X2") + ToByte(color.g).ToString("X2") + ToByte(color.b).ToString("X2");
    }

    static int ToByte(float channel)
    {
        return Mathf.RoundToInt(Mathf.Clamp01(channel) * 255f);
    }
}
