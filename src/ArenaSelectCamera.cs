using UnityEngine;

public class ArenaSelectCamera : MonoBehaviour {
    public Bounds bounds = default;
    public Bounds limits = default;

    Camera camera = default;

    Vector3 camPos = default;

    private void Awake() {
        camera = GetComponent<Camera>();
        camPos = transform.position;
        UpdateCameraPos();
    }

    public void UpdateCameraPos() {
        camPos = GetPosition();
        transform.position = camPos;
    }

    public Vector3 GetPosition() {
        Vector3 pos = camPos;

        Bounds b = this.bounds;
        DebugDraw.Bounds(b, Color.red);

        var diag = b.extents.magnitude;

        float fov;
        // Uses the narrower of the vertical field of view and the horizontal one converted from
        // it. For example, 60° at aspect 16:9 converts to about 91.5°, so 60° is used.
        fov = Mathf.Min(camera.fieldOfView, 2.0f * Mathf.Atan(Mathf.Tan(camera.fieldOfView * Mathf.Deg2Rad / 2) * camera.aspect) * Mathf.Rad2Deg);
        DebugDraw.Sphere(b.center, diag);

        // Bounding sphere radius for the perspective camera is:
        var distanceFromTarget = diag / Mathf.Sin(fov * Mathf.Deg2Rad / 2);

        pos = b.center;
        pos -= camera.transform.forward * distanceFromTarget;
        

        bool limitPos = true;
        if(limitPos) {
            DebugDraw.Bounds(this.limits, Color.red);
            // Clamping can pull the camera nearer than that distance, so the bounds may no longer
            // fit.
            pos = new Vector3(Mathf.Clamp(pos.x, limits.min.x, limits.max.x), Mathf.Clamp(pos.y, limits.min.y, limits.max.y), Mathf.Clamp(pos.z, limits.min.z, limits.max.z));
        }
        
        return pos;
    }
}
