/*
 * Holds a color, a bounce limit and a bouncable-only flag as settings.
 */
using UnityEngine;

public class ProjectileBounceTester : MonoBehaviour
{
    public Color color = Color.yellow;
    public bool onlyBouncable = false;
    public int maxBounces = 5;
}
