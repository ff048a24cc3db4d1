/*
 * A static registry of named colors parsed from hex strings. It supports lookup by key, with white
 * as the fallback, and builds medal color keys from a finishing position.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ColorSettings
{
	static Dictionary<string, Color> colors = new Dictionary<string, Color>();

	/// <summary>
	/// Keys are added or overwritten, so keys missing from newColors keep their earlier colors.
	/// </summary>
	public static void SetData(Dictionary<string, string> newColors)
    {

		foreach (string key in newColors.Keys)
        {
			var newColor = ColorUtil.HexToColor(newColors[key]);

			if (!colors.ContainsKey(key))
            {
				colors.Add(key, newColor);
			} else {
				colors[key] = newColor;
			}
		}
	}

	public static Color GetColorForKey(string key)
    {
		if (!colors.ContainsKey(key))
        {
			Debug.LogWarning("Color Settings :: GetColorForKey :: Can't find key : " + key);
			// A missing key logs a warning and gives white, never an exception.
			return Color.white;
		}

		return colors[key];
	}

	/// <summary>
	/// Position 1 maps to gold, 2 to silver, 3 to bronze and 0 to failed, and any other value to
	/// none. Example: position 2 with identifier "x" looks up "medal_silver_x_color", and with no
	/// identifier it looks up "medal_silver_color".
	/// </summary>
	public static Color GetMedalColorForPosition(int position, string identifier = "")
    {

		if (!String.IsNullOrEmpty(identifier))
        {
			identifier = identifier + "_";
		}
		switch(position)
        {
			case 0:
				return GetColorForKey("medal_failed_" + identifier + "color");
			case 1:
				return GetColorForKey("medal_gold_" + identifier + "color");

			case 2:
				return GetColorForKey("medal_silver_" + identifier + "color");

			case 3:
				return GetColorForKey("medal_bronze_" + identifier + "color");

			default:
				return GetColorForKey("medal_none_" + identifier + "color");

		}	

	}

}
