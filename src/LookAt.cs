using UnityEngine;

/// <summary>
/// Turns its transform to face the target every frame, after the target has moved.
/// </summary>
public class LookAt : MonoBehaviour
{
    public Transform target;

    void LateUpdate()
    {
        if (target != null)
        {
            transform.LookAt(target);
        }
    }
}
