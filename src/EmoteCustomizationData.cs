/*
 * Emote cosmetic asset that adds an animation clip and its sound to the shared customization
 * fields.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "SuitCustomization", menuName = "Mimosa/Emote Customization", order = 1000)]
public class EmoteCustomizationData : CustomizationData
{
    [Header("Emote")]
    [Tooltip("The emote clip and variations")]
    public AnimationClip emote;
    public AudioClip emoteAudioClip;
}
