/*
 * Forwards every physics step to the InterpolatedTransform on the same object: Awake caches it,
 * and FixedUpdate calls its LateFixedUpdate.
 */
using UnityEngine;

public class InterpolatedTransformUpdater : MonoBehaviour
{
    private InterpolatedTransform interpolatedTransform;

    void Awake()
    {
        this.interpolatedTransform = GetComponent<InterpolatedTransform>();
    }

    void FixedUpdate()
    {
        interpolatedTransform.LateFixedUpdate();
    }
}
