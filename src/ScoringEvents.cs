/*
 * Declares a MonoBehaviour that has no events or members yet.
 */
using UnityEngine;

public class ScoringEvents : MonoBehaviour
{
}
