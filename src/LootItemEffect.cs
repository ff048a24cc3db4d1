/*
 * Trigger turns on the effect object and tints each listed particle system with color; Disable
 * turns it off again.
 */
using UnityEngine;
using UnityEngine.Events;
public class LootItemEffect : MonoBehaviour
{
    public GameObject effectHolder;
    public ParticleSystem[] particleSystems;
    public Color color = Color.white;

    public void Trigger()
    {
        effectHolder.SetActive(true);

        foreach (ParticleSystem particleSystem in particleSystems)
        {
            particleSystem.startColor = color;
        }
    }

    public void Disable()
    {
        effectHolder.SetActive(false);
    }
}
