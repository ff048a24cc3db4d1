/*
 * Turns the target objects on only while at least one configured sphere is visible to the camera,
 * using a Unity CullingGroup. Start builds the bounding spheres, starts every target inactive and
 * hooks up the state callback. The callback tracks each sphere's visibility and toggles the
 * targets only when the combined result changes, while Update keeps the group pointed at the main
 * camera.
 */
using System;
using UnityEngine;

public class VisibilityChecker : MonoBehaviour
{
    [Serializable]
    public class CullingSphere
    {
        public Vector3 position;
        public float radius;
    }

    public GameObject[] targetObjects;

    // Culling Group Data
    [Header("Culling Group")]
    public CullingSphere[] spheres;

    CullingGroup cullingGroup;
    bool[] visibleSpheres;
    BoundingSphere[] cullingSpheres;
    bool anySphereVisible;

    void Start()
    {
        cullingGroup = new CullingGroup();

        int sphereCount = spheres.Length;

        cullingSpheres = new BoundingSphere[sphereCount];
        for (int i = 0; i < sphereCount; i++)
        {
            // Positions are offsets from this object at Start; the spheres do not move if the
            // object moves later.
            cullingSpheres[i] = new BoundingSphere(transform.position + spheres[i].position, spheres[i].radius);
        }
        cullingGroup.SetBoundingSpheres(cullingSpheres);
        cullingGroup.SetBoundingSphereCount(cullingSpheres.Length);

        visibleSpheres = new bool[cullingSpheres.Length];
        for (int i = 0, count = visibleSpheres.Length; i < count; i++)
        {
            visibleSpheres[i] = false;
        }

        for (int i = 0, count = targetObjects.Length; i < count; ++i)
        {
            GameObject targetObj = targetObjects[i];
            // anySphereVisible is still false here, so every target starts inactive until a sphere
            // is reported visible.
            targetObj.SetActive(anySphereVisible);
        }

        cullingGroup.onStateChanged = OnCullingMessage;
    }

    void OnDestroy()
    {
        if (cullingGroup != null)
        {
            cullingGroup.Dispose();
            cullingGroup = null;
        }
    }

    void OnCullingMessage(CullingGroupEvent evt)
    {
        if (evt.hasBecomeVisible)
        {
            visibleSpheres[evt.index] = true;
        }
        if (evt.hasBecomeInvisible)
        {
            visibleSpheres[evt.index] = false;
        }

        bool prevSphereVisible = anySphereVisible;
        anySphereVisible = false;
        for (int i = 0, count = visibleSpheres.Length; i < count; i++)
        {
            if (visibleSpheres[i])
            {
                anySphereVisible = true;
                break;
            }
        }
        // Toggling only on a change avoids calling SetActive on every event while some sphere
        // stays visible.
        if (prevSphereVisible != anySphereVisible)
        {
            for (int i = 0, count = targetObjects.Length; i < count; ++i)
            {
                GameObject targetObj = targetObjects[i];
                targetObj.SetActive(anySphereVisible);
            }
        }
    }

    public void UpdateCamera(Camera cam = null)
    {
        if (cam == null)
        {
            if (Camera.main != null)
            {
                cullingGroup.targetCamera = Camera.main;
            }
        }
        else
        {
            cullingGroup.targetCamera = cam;
        }
    }

    void Update()
    {
        // Retargets when the main camera changes or no camera is set; with no main camera the
        // group keeps its current target.
        if (cullingGroup.targetCamera == null || cullingGroup.targetCamera != Camera.main)
        {
            UpdateCamera();
        }
    }
}
