/*
 * Gives static sprite lookup by collection and image id across several icon assets. Each IconData
 * must call Init to register itself under its collectionIdentifier name before GetSprite can reach
 * it. A lookup routes through the static instances table to that asset, whose id-to-index map is
 * built from icons on the first request. Empty or unknown image ids fall back to the entry named
 * "Default".
 */
using System.Collections.Generic;
using UnityEngine;

public class IconData : ScriptableObject
{
    [System.Serializable]
    public class iconInfo
    {
        public string imageID;
        public Sprite image;
    }

    public enum UiIconCollections
    {
        None,
        Icons,
        Flags,
        LevelImages,
        Currencies,
        popupImages
    }
    public UiIconCollections collectionIdentifier;
    public iconInfo[] icons;

    /// <summary>
    /// Maps imageID to an index in icons; it stays empty until the first GetSpriteByID call fills
    /// it.
    /// </summary>
    Dictionary<string, int> imagesMap = new Dictionary<string, int>();
    
    /// <summary>
    /// Shared by all IconData assets and keyed by the enum name, for example "Flags".
    /// </summary>
    private static Dictionary<string, IconData> instances = new Dictionary<string, IconData>();

	public void Init() {
        // Only the first asset registered under a name is kept; later ones with the same
        // identifier are ignored.
        if (!instances.ContainsKey(collectionIdentifier.ToString()))
        {
            instances.Add(collectionIdentifier.ToString(), this);
        }
	}
    public static Sprite GetSprite(UiIconCollections iconCollection , string imageID) {

        // The None collection ignores imageID and always returns the "Default" sprite from the
        // Icons collection.
        if (iconCollection == UiIconCollections.None)
        {
            return GetSprite(UiIconCollections.Icons.ToString(), "Default");
        }
        return GetSprite(iconCollection.ToString(), imageID);

    }

    protected static Sprite GetSprite(string iconDataIdentifier, string imageID)
    {
        // Reading a collection that never ran Init throws KeyNotFoundException.
        return instances[iconDataIdentifier].GetSpriteByID(imageID);
    }
  
    protected Sprite GetSpriteByID(string imageID)
    {
        if (string.IsNullOrEmpty(imageID))
        {
            imageID = "Default";
        }
        // An empty map is taken to mean "not built yet", so the index is built once from icons on
        // demand.
        if (imagesMap.Count==0)
        {
            for (int i = 0, iC = icons.Length; i < iC; i++)
            {
                if (imagesMap.ContainsKey(icons[i].imageID))
                {
                    Debug.LogError("Duplicate sprite: " + icons[i].imageID);
                }
                imagesMap.Add(icons[i].imageID, i);
            }
        }
        if (imagesMap != null && !imagesMap.ContainsKey(imageID))
        {
            Debug.LogWarning(imageID + " doesn't exist in icon data Collection :: " + collectionIdentifier);
            // The fallback assumes icons holds a "Default" entry; without it the lookup below
            // throws.
            imageID = "Default";
        }
     
        return icons[imagesMap[imageID]].image;
    }
}
