/*
 * Defines the shared base for cosmetic item assets: a display icon, a variant icon, a string id
 * and a list of extra objects to attach to a character, plus a rarity value. Each CustomObject
 * pairs a prefab with optional materials and audio, a CharacterRig bone to parent to, and a local
 * position, rotation and scale. The emote, head, projectile, suit and trail asset types in this
 * program derive from it and add their own fields.
 */
using UnityEngine;
using Backend.Model.Inventory;

[System.Serializable]
public class CustomizationData : ScriptableObject
{
	[System.Serializable]
    public class CustomObject
    {
        /// <summary>
        /// Kind of attached object; a new CustomObject holds Normal, the first member, until set in
        /// the Inspector.
        /// </summary>
        public enum Type
        {
            Normal,
            EmoteEffect,
            EmoteObject
        }
        
        [Header ("Custom object")]
        [Tooltip("The GameObject to add")]
        public GameObject customObject;
        public Material[] materials;
        [Header ("Audio")]
        [Tooltip("The audio of the custom object")]
        public AudioClip customAudio;
        
        [Header ("Parent")]
        [Tooltip("The bone or parent this object to")]
        public CharacterRig.Bones bone;
        public Type type;

        [Tooltip("Local position of object")]
        public Vector3 position = Vector3.zero;
        [Tooltip("Local rotation of object")]
        public Vector3 rotation = Vector3.zero;
        [Tooltip("Scale adjustments of object")]
        public Vector3 scale = Vector3.one;
    }

	public Texture modelIcon;
    public Texture variantIcon;
    /// <summary>
    /// Used in the rarity log message, so each asset should get its own value rather than keeping
    /// "Default".
    /// </summary>
    public string id = "Default";
    
    [Header ("Custom objects")]
    public CustomObject[] customObjects;

    /// <summary>
    /// Rarity is private and is not exposed in the Inspector; callers reach it only through the
    /// Rarity property.
    /// </summary>
    [HideInInspector]
    private InventoryItem.ItemRarities rarity = new InventoryItem.ItemRarities();
    public InventoryItem.ItemRarities Rarity
    {
        get
        {
            return rarity;
        }

        // Every assignment is logged with the asset id, even when the new value equals the current
        // one.
        set
        {
            Debug.Log("Set rarity of " + id + " to " + value);
            rarity = value;
        }
    }
}
