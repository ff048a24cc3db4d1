/*
 * Holds inspector references to a platform's character transform, looping audio, rotator and
 * player preview.
 */
using UnityEngine;

public class CharacterPlatform : MonoBehaviour
{
  public Transform characterTransform = null;
  public AudioIntroLoopPlayer platformAudio = null;
  public CharacterRotator platformRotator = null;
  public MIMPlayerPreview playerPreview = null;
}
