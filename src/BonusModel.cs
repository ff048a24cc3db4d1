/*
 * Builds a bonus entry from a GameSparks data object, copying each field and using defaults where
 * a key is missing: -1 for bonus and secondsLeft, false for active and supportsAds, and null for
 * the remaining reference fields.
 */
using GameSparks.Core;
using UnityEngine;

[System.Serializable]
public class BonusModel {
	public string shortCode;
	public bool active;
	public int bonus;
	public Sprite icon;
	public Color markerColor;
	public string descriptionKey;
	public string[] descriptionParameters;
	public int secondsLeft;
	public string timerId;
	public bool supportsAds;

	public BonusModel(GSData data) {
		shortCode = data.GetString("shortCode");

		// GetBoolean yields a nullable bool, so comparing it to true turns a missing value into
		// false.
		active = data.GetBoolean("active") == true;

		if (data.GetInt("bonus") != null) {
			bonus = (int)data.GetInt("bonus");
		}
		else {
			bonus = -1;
		}
		
		icon = IconData.GetSprite(IconData.UiIconCollections.Icons, data.GetString("icon"));
		
		markerColor = ColorUtil.HexToColor(data.GetString("markerColor"));

		descriptionKey = data.GetString("descriptionKey");

		// A value such as "a,b" becomes two parameters; without the key the array stays null.
		if (data.GetString("descriptionParameters") != null) {
			descriptionParameters = data.GetString("descriptionParameters").Split(',');
		}

		if (data.GetInt("secondsLeft") != null) {
			secondsLeft = (int)data.GetInt("secondsLeft");
		}
		else {
			secondsLeft = -1;
		}

		if (data.ContainsKey("timerID") == true) {
			timerId = data.GetString("timerID");
		}

		if (data.ContainsKey("supportsAds") == true) {
			supportsAds = (bool)data.GetBoolean("supportsAds");
		}
	}
}
