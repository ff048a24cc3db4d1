/*
 * Groups references to one planet's transform, its glow and rim renderers, and the glow's LookAt.
 */
using UnityEngine;

public class PlanetHolder : MonoBehaviour {
    public Renderer glow, rim;
    public LookAt glowLookAt;
    public Transform planet;
}
