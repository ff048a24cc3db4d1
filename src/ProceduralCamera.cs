/*
 * Keeps a perspective camera framing a set of tracked GameObjects. Each frame Update calls
 * UpdateCamera, which asks GetRawPosition for a target and eases the transform toward it.
 * GetRawPosition builds a combined box with GetBounds, wraps it in a sphere and backs the camera
 * off along z until that sphere fits the narrower field of view, then applies zoom and optional
 * clamping. Punch and shake offsets are layered on that target. A DOTween intro started by level
 * activation suspends tracking and input until it ends, and the last bounds and radius are cached
 * for LookAt and the gizmos.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using System.Linq;
using System;

[ExecuteInEditMode]
public class ProceduralCamera : MonoBehaviour
{
    /// <summary>
    /// Single live instance; Awake destroys the GameObject of any earlier instance before taking
    /// its place.
    /// </summary>
    public static ProceduralCamera current;

    private Camera mainCamera;
    /// <summary>
    /// Last box computed by GetRawPosition, padding included; read by the LookAt in UpdateCamera
    /// and by OnDrawGizmos.
    /// </summary>
    private Bounds cameraBounds = new Bounds();
    /// <summary>
    /// Half the diagonal of cameraBounds, the radius of a sphere around the box that the camera
    /// distance is sized to fit.
    /// </summary>
    private float contentRadius;

    [Header("Viewport settings")]
    public float minimumDistance = 1f;
    public bool enablePadding = true;
    /// <summary>
    /// Both corners grow the box outward: min is subtracted from the box minimum and max is added
    /// to its maximum.
    /// </summary>
    public Limits padding = new Limits(Vector3.zero, Vector3.zero);
    
    [Serializable]
    public struct Limits 
    {
        public Vector3 min;
        public Vector3 max;

        public Limits(Vector3 min, Vector3 max)
        {
            this.min = min;
            this.max = max;
        }
    }
    
    [Serializable]
    public struct Axis 
    {
        public bool x;
        public bool y;
        public bool z;

        public Axis(bool x = true, bool y = true, bool z = true)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    // Position limits
    [Header("Position limits")]
    public Axis movementAxis = new Axis(true, true, true);
    public bool limitMovement;
    /// <summary>
    /// Clamp range for the final target position on each axis, used only when limitMovement is set.
    /// </summary>
    public Limits cameraLimits = new Limits(Vector3.zero, Vector3.zero);
    
    // Focus settings
    public bool lookAtCenter;
    public bool predictiveMovement;

    public GameObject[] trackingObjects;
    
    [SerializeField] private bool showCameraBounds;

    // Aspect ratio helper
    private bool matchingVertical;

    [Header("Tracking Settings")]
    public bool trackingEnabled = true;

    /// <summary>
    /// The per-frame lerp fraction is deltaTime times this value, e.g. at 60 fps and 5 the camera
    /// closes about 8% of the remaining gap each frame.
    /// </summary>
    public float cameraSpeed = 5f;
    public float leadingMultiplier = 1f;

    private Vector3 predictedPosition = Vector3.zero;

    // Shake/punch variables
    private Vector3 punchForce = Vector3.zero;

    /// <summary>
    /// Seconds of shake left; UpdateCamera counts it down and stops shaking once it is not above
    /// zero.
    /// </summary>
    private float shakeDuration = 0f;
    private float shakeForce = 0f;

    // Zoom
    public float zoomValue = 0f;

    public bool debugPunch;
    public bool debugShake;

    Sequence introSequence;

    void OnEnable()
    {
        GameEvents.levelEvent += OnLevelEvent;
    }

    void OnDisable()
    {
        GameEvents.levelEvent -= OnLevelEvent;
    }

    void Awake () {

        if (current != null)
        {
            Destroy(current.gameObject);
        }
        current = this;

        mainCamera = GetComponent<Camera>();
    }

    void OnLevelEvent(GameEvents.LevelEventType type)
    {
        if (type == GameEvents.LevelEventType.Activated)
        {
            RunIntro();
        }
    }

    /// <summary>
    /// The start point sits 2 units above and 10 behind the checkpoint, because subtracting
    /// (0,-2,10) adds 2 to y and removes 10 from z. The second tween's end value, GetRawPosition(),
    /// is evaluated once while the sequence is built, not when that tween starts.
    /// </summary>
    void RunIntro()
    {
        if(introSequence != null)
        {
            // Killing the old sequence stops it from writing CameraPos or firing IntroComplete
            // after a repeated activation.
            introSequence.Kill();
        }

        trackingEnabled = false;
        CameraPos = LevelManager.CurrentLevelData.GetCheckpoint() - new Vector3(0, -2f, 10f);

        InputEvents.InputEnabledEvent(false);

        introSequence = DOTween.Sequence();

        introSequence.Append(
            DOTween.To(() => CameraPos, x => CameraPos = x, CameraPos - new Vector3(0, 0, 3f), 2f).SetEase(Ease.Linear)
            );
        introSequence.Append(
            DOTween.To(() => CameraPos, x => CameraPos = x, GetRawPosition(), 2f).SetEase(Ease.OutQuint)
            );
        introSequence.AppendCallback(delegate () { IntroComplete(); });
    }

    /// <summary>
    /// Undoes exactly what RunIntro switched off, so tracking and input come back together.
    /// </summary>
    void IntroComplete()
    {
        trackingEnabled = true;
        InputEvents.InputEnabledEvent(true);
    }

    void Update()
    {
        // Tracking needs a camera, tracking switched on and at least one target; this also keeps
        // GetBounds from ever averaging an empty array here.
        if (mainCamera && trackingEnabled)
        {
            if (trackingObjects != null && trackingObjects.Length > 0)
            { 
                UpdateCamera();
            }
        }

        // Debug actions
        if (debugShake) {
            // The flag clears itself, so ticking it in the inspector fires a single test shake or
            // punch.
            debugShake = false;
            Shake(0.5f, 0.1f);
        }
        if (debugPunch) {
            debugPunch = false;
            punchForce = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f)) * UnityEngine.Random.Range(0f, 2f);
        }
    }

    public void UpdateCamera()
    {
        Vector3 newPos = GetRawPosition();

        //Use punch and shake as a temporary adjustment to the position that will be transient
        if (punchForce != Vector3.zero)
        {
            newPos += punchForce;
            // The offset shrinks by 4 units per second, so a punch of length 2 is gone after half
            // a second.
            punchForce = Vector3.MoveTowards(punchForce, Vector3.zero, Time.deltaTime * 4f);
        }

        // The shake offset is added after the lerp, so it becomes part of transform.position,
        // which the next frame lerps from.
        Vector3 shakeDamping = Vector3.zero;

        if (shakeDuration > 0)
        {
            // Full strength while more than a third of a second remains, then a linear fade: 0.2 s
            // left gives 1 - (2.4 - 2) = 0.6, and near 0 s it reaches 0.
            float shakeDampByTime = 1 - Mathf.Clamp(3 * (1 - shakeDuration) - 2, 0, 1);

            //shake along the z-axis
            shakeDamping.z += UnityEngine.Random.Range(-1f, 1f) * shakeForce * shakeDampByTime;

            shakeDuration -= Time.deltaTime;
        }

        //Calculate final position
        CameraPos = Vector3.Lerp(transform.position, newPos, Time.deltaTime * cameraSpeed) + shakeDamping;


        // Camera look
        if (lookAtCenter)
        {
            // Aims at the box centre that GetRawPosition just stored this frame.
            transform.LookAt(cameraBounds.center);
        }
    }

    public void SetTarget(GameObject target, float delay = 0f)
    {
        if(target != null)
        {
            SetTargets(new[] { target }, delay);
        }
    }

    /// <summary>
    /// Null or empty arrays are ignored and the current targets stay. With a delay the swap happens
    /// later in a coroutine, and several pending swaps apply in the order their delays end.
    /// </summary>
    public void SetTargets(GameObject[] targets, float delay = 0f)
    {
        if(targets != null && targets.Length > 0)
        {
            if (delay > 0f)
            {
                StartCoroutine(TargetCoroutine(targets, delay));
            }
            else
            {
                trackingObjects = targets;
            }
        }
    }

    /// <summary>
    /// Replaces the whole target array after waiting the delay in scaled game time.
    /// </summary>
    IEnumerator TargetCoroutine(GameObject[] targets, float delay)
    {
        yield return new WaitForSeconds(delay);
        trackingObjects = targets;
    }

    public Vector3 GetRawPosition()
    {
        //Determine bounding box of all objects
        cameraBounds = GetBounds(trackingObjects);

        if (enablePadding)
        {
            cameraBounds.min -= padding.min;
            cameraBounds.max += padding.max;
        }

        // A sphere of this radius fits inside the narrower FOV cone at distance radius /
        // sin(fov/2). Example: radius 5 and a 60° vertical FOV on a wide screen give 5 / sin 30° =
        // 10.
        contentRadius = cameraBounds.extents.magnitude;

        //Calculate horizontal field of view
        float horizontalFOV = 2.0f * Mathf.Atan(Mathf.Tan(mainCamera.fieldOfView * Mathf.Deg2Rad / 2.0f) * mainCamera.aspect) * Mathf.Rad2Deg;
        // Use the smaller of the two FOV angles.
        float fov = Mathf.Min(mainCamera.fieldOfView, horizontalFOV);

        //Calculate radius of camera distance
        float cameraDistance = contentRadius / Mathf.Sin(fov * Mathf.Deg2Rad / 2.0f);

        //store if match vertical or not
        matchingVertical = mainCamera.fieldOfView < horizontalFOV;

        //Now calculate camera position based on height and width
        Vector3 newPos = cameraBounds.center;

        if (!movementAxis.x)
        {
            newPos.x = transform.position.x;
        }

        if (!movementAxis.y)
        {
            newPos.y = transform.position.y;
        }
        if (!movementAxis.z)
        {
            newPos.z = transform.position.z;
        }

        // z is always set from the fit distance measured back from world z = 0, not from the box
        // centre, and never comes closer than minimumDistance.
        newPos.z = -Mathf.Max(minimumDistance, cameraDistance);

        //Add zoom
        newPos.z += zoomValue;

        // Clamping runs after zoom, so zoom cannot push the camera past the z limits.
        if (limitMovement)
        {
            newPos = new Vector3(
                Mathf.Clamp(newPos.x, cameraLimits.min.x, cameraLimits.max.x),
                Mathf.Clamp(newPos.y, cameraLimits.min.y, cameraLimits.max.y),
                Mathf.Clamp(newPos.z, cameraLimits.min.z, cameraLimits.max.z)
            );
        }

        return newPos;
    }

    /// <summary>
    /// The box starts as a zero-size box at the average position of every object, active or not, so
    /// that point is always inside. It then grows to cover the first Renderer found on each active
    /// object or its children.
    /// </summary>
    public Bounds GetBounds(GameObject[] objects)
    {
        var points = objects.Select(obj => obj.transform.position).ToArray();
        var centerpoint = GetCenterPoint(points);

        var bounds = new Bounds(centerpoint, Vector3.zero);

        foreach (var obj in objects)
        {
            if (obj.activeInHierarchy)
            {
                var renderComponent = obj.GetComponentInChildren<Renderer>();
                if (renderComponent)
                {
                    bounds.Encapsulate(renderComponent.bounds);
                }
            }
        }

        return bounds;
    }

    public Bounds GetBounds(Transform[] objects)
    {
        return GetBounds(objects.Select(obj => obj.gameObject).ToArray());
    }

    /// <summary>
    /// Plain average of the positions; an empty array divides by zero and yields NaN components.
    /// </summary>
    Vector3 GetCenterPoint(Vector3[] objects)
    {
        Vector3 allObjects = Vector3.zero;

        var len = objects.Length;

        foreach (Vector3 pos in objects)
        {
            allObjects += pos;
        }

        return (allObjects / len);
    }


    /// <summary>
    /// Get the bound of the camera's viewport at a specific position
    /// </summary>
    /// <param name="position">Any position.. </param>
    /// <param name="depthOnly">Account for depth only</param>
    public Bounds GetScreenBoundsAtDistance(Vector3 position, bool depthOnly = true)
    {
        if (!mainCamera)
        {
            Debug.LogWarning("Trying to get screen bounds but no camera was found");
            return new Bounds();
        }

        float distance = 0;

        // With depthOnly the x and y of the position are replaced by the camera's, so the distance
        // is only the gap along z.
        if (depthOnly)
        {
            position.x = transform.position.x;
            position.y = transform.position.y;
            distance = Vector3.Distance(transform.position, position);
        }
        else
        {
            distance = Vector3.Distance(transform.position, position);
        }

        // Height is 2·d·tan(fov/2): at d = 10 and 60° that is about 11.55, and at a 16:9 aspect
        // the width is about 20.5.
        float frustumHeight = 2.0f * distance * Mathf.Tan(mainCamera.fieldOfView * 0.5f * Mathf.Deg2Rad);
        float frustumWidth = frustumHeight * mainCamera.aspect;

        // Centred on the camera's central ray at that distance and flattened to the given z,
        // giving a flat box of zero depth.
        var targetPoint = mainCamera.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0)).GetPoint(distance);
        targetPoint.z = position.z;

        return new Bounds(targetPoint, new Vector3(frustumWidth, frustumHeight, 0));
    }

    /// <summary>
    /// Replaces any running shake rather than adding to it.
    /// </summary>
    public void Shake(float force, float duration = 1f)
    {
        shakeForce = force;
        shakeDuration = duration;
    }

    public void StopShake()
    {
        shakeDuration = 0f;
    }

    /// <summary>
    /// Replaces the current offset; UpdateCamera then decays it back to zero.
    /// </summary>
    public void Punch(Vector3 velocity)
    {
        punchForce = velocity;
    }

    public void Zoom(float amount)
    {
    }

    /// <summary>
    /// Getter and setter that DOTween uses to animate the transform directly.
    /// </summary>
    public Vector3 CameraPos { get => transform.position; set => transform.position = value; }

    //Debug drawer
    void OnDrawGizmos()
    {
        // Draws from values cached by the last GetRawPosition call, so the drawing lags until
        // tracking runs again.
        if (showCameraBounds)
        {
            Gizmos.color = Color.blue;
            Gizmos.DrawSphere(cameraBounds.center, 0.1f);

            Gizmos.color = Color.yellow;
            Gizmos.DrawSphere(predictedPosition, 0.1f);

            DrawCubeGizmo(cameraBounds.min, cameraBounds.max, Color.blue);

            //Matching vertical axis
            if (matchingVertical)
            {
                Gizmos.DrawLine(new Vector3(cameraBounds.center.x, cameraBounds.min.y, cameraBounds.min.z), new Vector3(cameraBounds.center.x, cameraBounds.max.y, cameraBounds.min.z));
            }
            else
            {
                Gizmos.DrawLine(new Vector3(cameraBounds.min.x, cameraBounds.center.y, cameraBounds.min.z), new Vector3(cameraBounds.max.x, cameraBounds.center.y, cameraBounds.min.z));
            }

            //Camera Limits
            if (limitMovement)
            {
                DrawCubeGizmo(cameraLimits.min, cameraLimits.max, Color.cyan);
            }

            // Red rectangle: what the camera sees at the depth of the box's near face.
            var bounds = GetScreenBoundsAtDistance(cameraBounds.min, true);
            DrawCubeGizmo(bounds.min, bounds.max, Color.red);

            //border
            Gizmos.color = Color.white;
            Gizmos.DrawWireSphere(cameraBounds.center, contentRadius);
        }
    }

    /// <summary>
    /// Draws the twelve edges of an axis-aligned box from two corners and restores the previous
    /// gizmo colour afterward.
    /// </summary>
    void DrawCubeGizmo(Vector3 min, Vector3 max, Color color)
    {
        Vector3 topLeft = new Vector3(min.x, max.y, min.z);
        Vector3 topRight = new Vector3(max.x, max.y, min.z);
        Vector3 bottomLeft = new Vector3(min.x, min.y, min.z);
        Vector3 bottomRight = new Vector3(max.x, min.y, min.z);

        Vector3 topLeftInner = new Vector3(min.x, max.y, max.z);
        Vector3 topRightInner = new Vector3(max.x, max.y, max.z);
        Vector3 bottomLeftInner = new Vector3(min.x, min.y, max.z);
        Vector3 bottomRightInner = new Vector3(max.x, min.y, max.z);

        Color oldColor = Gizmos.color;
        Gizmos.color = color;

        Gizmos.DrawLine(topLeft, topRight);
        Gizmos.DrawLine(topRight, bottomRight);
        Gizmos.DrawLine(bottomRight, bottomLeft);
        Gizmos.DrawLine(bottomLeft, topLeft);

        Gizmos.DrawLine(topLeftInner, topRightInner);
        Gizmos.DrawLine(topRightInner, bottomRightInner);
        Gizmos.DrawLine(bottomRightInner, bottomLeftInner);
        Gizmos.DrawLine(bottomLeftInner, topLeftInner);

        Gizmos.DrawLine(topLeft, topLeftInner);
        Gizmos.DrawLine(topRight, topRightInner);
        Gizmos.DrawLine(bottomRight, bottomRightInner);
        Gizmos.DrawLine(bottomLeft, bottomLeftInner);

        Gizmos.color = oldColor;
    }
}
