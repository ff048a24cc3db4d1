// Stand-in for InterpolatedTransform of the public Unity "timestep interpolation" snippet, written from its
// callers in src (InterpolatedTransformUpdater, MIMCharacterBase, MIMProjectileBase, Lorviro/IBCamera).
using UnityEngine;

/// <summary>
/// Smooths an object moved in fixed steps: it keeps the transform of the last two fixed steps and, each
/// frame, places the transform between them by the time passed since the latest fixed step.
/// Physics must see the real (latest fixed) state: FixedUpdate puts it back before scripts move the object,
/// and InterpolatedTransformUpdater calls LateFixedUpdate after they did, to record the new state.
/// </summary>
public class InterpolatedTransform : MonoBehaviour
{
    private struct TransformState
    {
        public Vector3 position;
        public Quaternion rotation;
        public Vector3 scale;
    }

    private TransformState previous;
    private TransformState latest;

    /// <summary>What Update last wrote; FixedUpdate only restores when nothing else moved the object since.</summary>
    private TransformState shown;

    void OnEnable()
    {
        ResetTransforms();
    }

    void FixedUpdate()
    {
        TransformState current = Capture();
        if (Same(current, shown))
        {
            Apply(latest);
            shown = latest;
        }
    }

    /// <summary>Records the state a fixed step left behind; called after the step's movement.</summary>
    public void LateFixedUpdate()
    {
        previous = latest;
        latest = Capture();
        shown = latest;
    }

    void Update()
    {
        float step = Time.fixedDeltaTime;
        float t = step > 0f ? Mathf.Clamp01((Time.time - Time.fixedTime) / step) : 1f;
        TransformState blended;
        blended.position = Vector3.Lerp(previous.position, latest.position, t);
        blended.rotation = Quaternion.Slerp(previous.rotation, latest.rotation, t);
        blended.scale = Vector3.Lerp(previous.scale, latest.scale, t);
        Apply(blended);
        shown = blended;
    }

    /// <summary>Forgets the history: both fixed states become the current transform (after a teleport).</summary>
    public void ResetTransforms()
    {
        latest = Capture();
        previous = latest;
        shown = latest;
    }

    private TransformState Capture()
    {
        Transform t = transform;
        return new TransformState { position = t.localPosition, rotation = t.localRotation, scale = t.localScale };
    }

    private void Apply(TransformState state)
    {
        Transform t = transform;
        t.localPosition = state.position;
        t.localRotation = state.rotation;
        t.localScale = state.scale;
    }

    private static bool Same(TransformState a, TransformState b)
    {
        return a.position == b.position && a.scale == b.scale
            && a.rotation.x == b.rotation.x && a.rotation.y == b.rotation.y && a.rotation.z == b.rotation.z && a.rotation.w == b.rotation.w;
    }
}
