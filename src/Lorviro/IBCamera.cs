/*
 * Camera rig that, in each FixedUpdate while the game is not paused, computes a position that
 * frames the tracked transforms, adds punch, shake and dolly offsets, sets the field of view to
 * cameraFOV plus zoomValue, and moves the camera toward the result. The first instance to run
 * Awake becomes the static current. The static Punch, Shake, Dolly, Zoom and target helpers act
 * through current and do nothing while it is null. Level offset events move the rig through
 * SetPosition, which resyncs the stored position and the InterpolatedTransform. The GetBounds
 * helpers build the box that GetPosition fits inside the view.
 */
using Lorviro;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace Lorviro {
    public class IBCamera : MonoBehaviour {
        //## -- VARIABLES ---

        //-- PUBLIC
        public static IBCamera current;
        /// <summary>
        /// Awake reads this without a null check, so it must be assigned before the component
        /// wakes.
        /// </summary>
        public Camera camera;
        public AudioListener audioListener;

        [Header("Camera settings")]
        public AspectMode aspectMode; // Horizontal | Vertical | Automatic (default)
        /// <summary>
        /// Degrees added to cameraFOV on every update, e.g. cameraFOV 45 with zoomValue -10 gives a
        /// field of view of 35. It is not decayed, so it stays until Zoom(0) or Reset.
        /// </summary>
        public float zoomValue;
        /// <summary>
        /// Distance added along the dolly direction on every update; it never decays and stays in
        /// effect until set back to 0.
        /// </summary>
        public float dollyValue;
        /// <summary>
        /// Vector3.zero stands for no target, so a target exactly at the world origin falls back to
        /// sliding along the rig's forward axis.
        /// </summary>
        protected Vector3 dollyTarget;
        /// <summary>
        /// Not applied directly: UpdateCamera eases currentOffset toward it, and that smoothed
        /// value shifts the centre of the framed bounds.
        /// </summary>
        public Vector3 positionOffset;
        /// <summary>
        /// When set, GetPosition clamps each axis to limits, whether or not targets are tracked.
        /// </summary>
        public bool limitMovement;
        /// <summary>
        /// When set, alwaysFitArea is re-centred on the targets and added to their bounds, so it
        /// sets a minimum framed size rather than a fixed world region.
        /// </summary>
        public bool alwaysFit;
        /// <summary>
        /// When false, GetPosition ignores trackingTargets and keeps the last computed position.
        /// </summary>
        public bool trackObjects;

        [Header("Effects")]
        public bool handheldMode;
        /// <summary>
        /// Offset radius for shake; in decay mode it drops by shakeDampening per second, e.g. 1
        /// with dampening 2 fades out in about half a second.
        /// </summary>
        float shakeForce;
        /// <summary>
        /// Length of the punch offset, reduced by punchDampening per second while it is 0 or more.
        /// </summary>
        float punchForce;
        /// <summary>
        /// -1 selects decay mode (force fades out), a positive value is the seconds left of a
        /// constant-force shake, and any other value produces no shake.
        /// </summary>
        float shakeDuration;

        [Header("Debug")]
        public bool drawCameraRect;
        public bool debugPunch;
        public bool debugShake;

        /// <summary>
        /// A zero-size box at the origin by default, so turning on limitMovement without setting it
        /// pins the camera to the origin.
        /// </summary>
        public Bounds limits = new Bounds(Vector3.zero, Vector3.zero);
        public Bounds alwaysFitArea = new Bounds(Vector3.zero, Vector3.zero);

        [Header("Object tracking")]
        public float minimumDistance = 1; // How far back camera can go
        public float trackingSpeed = 5;   // How quickly camera changes position & follows focus
        /// <summary>
        /// Can hold null entries left by destroyed objects and duplicates; GetPosition and the
        /// bounds helpers skip nulls.
        /// </summary>
        public List<Transform> trackingTargets = new List<Transform>();
        /// <summary>
        /// Units of shakeForce removed per second in decay mode.
        /// </summary>
        public float shakeDampening = 2;
        /// <summary>
        /// Units of punchForce removed per second.
        /// </summary>
        public float punchDampening = 2;
        Vector3 punchDirection = Vector3.zero;


        //-- PRIVATE
        InterpolatedTransform interpolatedTransform;
        /// <summary>
        /// Last ideal rig position from GetPosition, before effects are added; it is the fallback
        /// whenever nothing can be tracked.
        /// </summary>
        Vector3 cameraPosition = Vector3.zero;
        /// <summary>
        /// Smoothed copy of positionOffset, updated in UpdateCamera before GetPosition reads it.
        /// </summary>
        Vector3 currentOffset = Vector3.zero;
        Bounds cameraBounds = new Bounds(Vector3.zero, Vector3.zero);

        /// <summary>
        /// Base field of view in degrees; UpdateCamera adds zoomValue to it every step.
        /// </summary>
        public float cameraFOV = 45;
        //## -- MONO METHODS


        private void Awake() {
            // Later instances leave an existing current in place, so the static API always drives
            // the first camera to wake.
            if (!current) {
                current = this;
            }

            // Seeds the fallback position with the camera's starting point, so with nothing to
            // track the camera holds where it is placed.
            cameraPosition = camera.transform.position;

            // Reset and SetPosition call this component without a check, so it must be on the same
            // GameObject.
            interpolatedTransform = GetComponent<InterpolatedTransform>();

            DebugTools.AddHeaderToDebugPanel("IBCamera", "IBCamera");
            DebugTools.AddPropertyToDebugPanel(this, nameof(shakeDampening), "IBCamera");
            DebugTools.AddPropertyToDebugPanel(this, nameof(punchDampening), "IBCamera");
            DebugTools.AddPropertyToDebugPanel(this, nameof(trackingSpeed), "IBCamera");
        }


        private void OnEnable() {
            // Paired with the removal in OnDisable so a disabled rig does not react to level
            // offsets.
            LevelEvents.offsetEvent += OnOffsetEvent;
        }
        private void OnDisable() {
            LevelEvents.offsetEvent -= OnOffsetEvent;
        }


        void OnOffsetEvent(Vector3 offset) {
            OffsetPosition(offset);
        }


        //## -- API METHODS ---
        // Targeting
        public void SetTarget(Transform target) {
            // Replaces the whole list; passing null leaves the camera with no targets.
            ClearTargets();
            if (target != null)
                AddTarget(target);
        }
        public void SetTarget(Transform[] targets) {
            ClearTargets();
            if (targets != null && targets.Length > 0) {
                for (int i = 0; i < targets.Length; i++) {
                    AddTarget(targets[i]);
                }
            }
        }
        public void AddTarget(Transform target) {
            // Null is ignored, but the same transform can be added more than once.
            if (target == null) return;
            trackingTargets.Add(target);
        }
        public void AddTarget(Transform[] target) {
            if (target == null) return;
            // The array is appended as is, so null elements and duplicates inside it are kept.
            trackingTargets.AddRange(target);
        }
        public void RemoveTarget(Transform target) {
            if (target == null) return;
            try {
                // List.Remove drops only the first matching entry, so a target added twice stays
                // tracked once.
                trackingTargets.Remove(target);
            } catch (System.Exception e) {
                Debug.Log("IBCamera: Tried to remove target that isn't tracked (" + target + ")");
                Debug.LogException(e);
            }
        }
        public void ClearTargets() {
            trackingTargets.Clear();
        }

        // Set Camera Enabled
        public void EnableCamera(bool enable = true) {
            // Each part is checked on its own, so the listener is switched even when no camera is
            // assigned.
            if (camera) camera.enabled = enable;
            if (audioListener) audioListener.enabled = enable;
        }

        // Reset
        public void Reset() {
            // Clearing targets first makes the GetPosition call below return the last stored
            // position rather than framing targets.
            ClearTargets();

            // Stop all effects
            shakeForce = 0;
            punchForce = 0;
            // Dolly and zoom are reset along with the forces because neither decays on its own.
            dollyValue = 0;
            dollyTarget = Vector3.zero;
            zoomValue = 0;

            // Reset position
            cameraPosition = GetPosition();
            // Moves the rig's own transform, not camera.transform, which UpdateCamera keeps easing
            // toward its goal.
            transform.position = cameraPosition;
            interpolatedTransform.ResetTransforms();
        }


        private void FixedUpdate() {
            // Returning early freezes effect decay and camera movement for the whole pause.
            if (GameManager.IsPaused) {
                return;
            }

            // One-shot inspector toggle: it clears itself and sets shakeForce to 1 without
            // touching shakeDuration, so it follows the mode set by the last Shake call.
            if (debugShake) {
                debugShake = false;
                shakeForce = 1;
            }

            if (debugPunch) {
                debugPunch = false;
                // insideUnitSphere gives a random direction with length up to 1, so the debug
                // punch varies in strength too.
                punchDirection = Random.insideUnitSphere;
                punchForce = 1;
            }
            UpdateCamera();
        }


        /// <summary>
        /// Time.deltaTime here equals the fixed step when called from FixedUpdate. With
        /// trackingSpeed 5 and a 0.02 s step the lerp factor is 0.1, so offset and camera close 10%
        /// of their gap each step. Calling this outside FixedUpdate also decays punch and shake
        /// faster.
        /// </summary>
        public Vector3 UpdateCamera() {
            // Smooth offset value used in tracking (used for focus & lead)
            currentOffset = Vector3.Lerp(currentOffset, positionOffset, trackingSpeed * Time.deltaTime);

            // Update tracking
            cameraPosition = GetPosition();

            // Apply effects
            Vector3 position = cameraPosition + ApplyPunch() + ApplyShake() + ApplyDolly();
            // Set after GetPosition, so framing in a step uses the previous step's field of view.
            camera.fieldOfView = cameraFOV + zoomValue;

            // Update camera
            camera.transform.position = UnityEngine.Vector3.Lerp(camera.transform.position, position, trackingSpeed * Time.deltaTime);

            return position;
        }

        // Get ideal position for target
        public Vector3 GetPosition() {
            // With no targets, or only destroyed ones, the previous tracked position is returned,
            // clamped to limits if limitMovement is set.
            var camPosition = cameraPosition;

            // Null entries alone do not count as trackable; inactive but non-null ones still do.
            if (!trackObjects || trackingTargets == null || !trackingTargets.Exists(t => t != null)) {
                cameraBounds = new Bounds(cameraPosition, Vector3.zero);
            } else {
                // get bounds
                cameraBounds = GetBounds(trackingTargets);
                // The offset shifts the box after it is built, so it moves the framing without
                // changing its size.
                cameraBounds.center = cameraBounds.center + currentOffset;

                // if always fit area is used
                if (alwaysFit) {
                    alwaysFitArea.center = cameraBounds.center;
                    cameraBounds.Encapsulate(alwaysFitArea);
                    DebugDraw.Bounds(alwaysFitArea, Color.red);
                }

                // Calculate screenspace based on aspectmode
                float bCenter = 0;
                // Radius of the sphere around the box, e.g. extents (3, 4, 0) give 5.
                bCenter = cameraBounds.extents.magnitude;
                // Horizontal field of view from the vertical one: 45 degrees at a 16:9 aspect
                // gives 2 * atan(0.414 * 1.778), about 72.7 degrees.
                float cameraHorFOV = 2 * Mathf.Atan(Mathf.Tan(camera.fieldOfView * Mathf.Deg2Rad / 2) * camera.aspect) * Mathf.Rad2Deg;
                // Automatic mode uses the narrower angle so the sphere fits in both directions.
                float fov = Mathf.Min(camera.fieldOfView, cameraHorFOV);

                if (aspectMode == AspectMode.Horizontal) {
                    fov = cameraHorFOV;
                }
                else if (aspectMode == AspectMode.Vertical) {
                    fov = camera.fieldOfView;
                }

                DebugDraw.Sphere(cameraBounds.center, bCenter);
                // Distance at which the sphere touches the edges of the chosen angle, e.g. radius
                // 5 with 45 degrees gives 5 / sin(22.5), about 13.1.
                var distance = bCenter / Mathf.Sin(fov * Mathf.Deg2Rad / 2f);

                // Set position to bounds
                camPosition = cameraBounds.center;
                // Backs away along the camera's view axis, never closer than minimumDistance.
                camPosition += -camera.transform.forward * Mathf.Max(minimumDistance, distance);
            }

            if (limitMovement) {
                DebugDraw.Bounds(limits, Color.red);
                // Each axis is clamped on its own, so the result stays inside the box even when
                // the framing distance would take it out.
                camPosition = new Vector3(Mathf.Clamp(camPosition.x, limits.min.x, limits.max.x),
                                        Mathf.Clamp(camPosition.y, limits.min.y, limits.max.y),
                                        Mathf.Clamp(camPosition.z, limits.min.z, limits.max.z));
            }

            return camPosition;
        }


        // Change position
        // local will use local space when moving, if a parent is set.
        public void SetPosition(Vector3 position, bool local = false) {
            if (local) {
                transform.localPosition = position;
            } else {
                transform.position = position;
            }

            // Reads back the world position so a local move still leaves cameraPosition in world
            // space.
            cameraPosition = transform.position;
            interpolatedTransform.ResetTransforms();
        }

        // Change position offset
        public void OffsetPosition(Vector3 offset) {
            // Relative to the rig's current transform, not to cameraPosition; with active tracking
            // the next GetPosition recomputes from the targets and ignores the stored position.
            SetPosition(transform.position + offset);
        }

        // Apply punch effect
        Vector3 ApplyPunch() {
            // With force 1, dampening 2 and a 0.02 s step, force drops 0.04 per call, so the punch
            // fades over about 25 steps.
            if (punchForce >= 0) {
                punchForce -= punchDampening * Time.deltaTime;
                return punchDirection * punchForce;
            }
            return Vector3.zero;
        }

        // Apply shake effect
        Vector3 ApplyShake() {
            // Decay mode: the random offset shrinks each call until the force goes below 0.
            if (shakeDuration == -1 && shakeForce >= 0) {
                shakeForce -= shakeDampening * Time.deltaTime;
                return Random.insideUnitSphere * shakeForce;
            } else if (shakeDuration > 0) {
                shakeDuration -= Time.deltaTime;
                return Random.insideUnitSphere * shakeForce;
            }
            return Vector3.zero;
        }


        // Apply dolly effect
        Vector3 ApplyDolly() {
            if (dollyValue != 0) {
                if (dollyTarget == Vector3.zero) {
                    return transform.forward * dollyValue;
                }
                // Direction from the rig's transform toward the target, normalized so dollyValue
                // alone sets the distance.
                return (dollyTarget - transform.position).normalized * dollyValue;
            }
            return Vector3.zero;
        }


        /// <summary>
        /// Automatic is the first member and so the default for a new component.
        /// </summary>
        public enum AspectMode { Automatic, Horizontal, Vertical }


        //## -- STATIC METHODS

        // Punch: jerk camera in a direction, force fades out over time
        public static void Punch(Vector3 direction, float force) {
            if (current) {
                current.punchDirection = direction;
                current.punchForce = force;
            }
        }

        // Shake: shakes camera perpetually until value reaches 0
        public static void Shake(float force) {
            // -1 selects decay mode in ApplyShake.
            Shake(force, -1);
        }
        // Shake: shakes camera for set duration of time
        public static void Shake(float force, float time) {
            if (current) {
                current.shakeForce = force;
                current.shakeDuration = time;
            }
        }

        // Dolly: slides camera towards target (or forward without target), stops with a value of 0
        public static void Dolly(float value) {
            Dolly(value, Vector3.zero, -1);
        }
        public static void Dolly(float value, float time) {
            Dolly(value, Vector3.zero, time);
        }
        public static void Dolly(float value, Vector3 target) {
            Dolly(value, target, -1);
        }
        public static void Dolly(float value, Vector3 target, float time) {
            if (current) {
                // Vector3.zero selects sliding along the rig's forward axis.
                current.dollyTarget = target;
                current.dollyValue = value;
            }
        }

        // Zoom: changes camera field of view, no change with value of 0
        public static void Zoom(float value) {
            Zoom(value, -1);
        }
        public static void Zoom(float value, float time) {
            if (current) {
                current.zoomValue = value;
            }
        }

        // Track another camera target object
        public static void SetCurrentTarget(Transform target) {
            if (current) current.SetTarget(target);
        }
        public static void SetCurrentTarget(Transform[] targets) {
            if (current) current.SetTarget(targets);
        }
        public static void AddCurrentTarget(Transform target) {
            if (current) current.AddTarget(target);
        }
        public static void AddCurrentTarget(Transform[] targets) {
            if (current) current.AddTarget(targets);
        }
        public static void RemoveCurrentTarget(Transform target) {
            if (current) current.RemoveTarget(target);
        }
        public static void ClearCurrentTargets() {
            if (current) current.ClearTargets();
        }

        // Reset camera effects for current camera
        public static void ResetCurrent() {
            if (current) {
                current.Reset();
            }
        }

        // Get the currently tracked targets on current camera
        public static List<Transform> GetCurrentTargets() {
            // Returns the live list, so changes made by the caller change what is tracked; returns
            // null rather than an empty list when nothing is tracked.
            if (current && current.trackingTargets != null && current.trackingTargets.Count > 0) {
                return current.trackingTargets;
            }
            return null;
        }


        // Get a feasible bounds location based on the given transforms
        public static Bounds GetBounds(List<Transform> objects) {
            // The box starts at the mean of the active entries (of all entries while none is active),
            // so only active targets stretch it.
            Vector3 centerPoint = GetCenterPoint(objects);
            Bounds bounds = new Bounds(centerPoint, Vector3.zero);
            for (int i = 0; i < objects.Count; i++) {
                Transform thisObject = objects[i];
                // Inactive and destroyed entries add no extent, though inactive ones can still set
                // the starting centre.
                if (thisObject != null && thisObject.gameObject.activeInHierarchy) {
                    bounds.Encapsulate(thisObject.position);
                }
            }
            return bounds;
        }
        public static Bounds GetBounds(List<IBCameraTarget> objects) {
            // The centre averages every entry, active or not, while only active ones stretch the
            // box.
            Vector3 centerPoint = GetCenterPoint(objects);
            Bounds bounds = new Bounds(centerPoint, Vector3.zero);
            for (int i = 0; i < objects.Count; i++) {
                IBCameraTarget thisObject = objects[i];
                if (thisObject != null && thisObject.isActive) {
                    bounds.Encapsulate(thisObject.bounds);
                    // Also stretches the box to a point one positionOffset beyond each target's
                    // bounds centre.
                    bounds.Encapsulate(thisObject.bounds.center + thisObject.positionOffset);
                }
            }
            return bounds;
        }
        // Get bounding box based on game objects
        public static Bounds GetBounds(GameObject[] objects) {
            // The centre uses every object's position, including inactive ones, and only active
            // objects with a Renderer in their hierarchy add extent.
            Vector3 centerPoint = GetCenterPoint(objects.Select(obj => obj.transform.position).ToArray());
            Bounds bounds = new Bounds(centerPoint, Vector3.zero);
            for (int i = 0; i < objects.Length; i++) {
                GameObject thisObject = objects[i];
                if (thisObject.activeInHierarchy) {
                    Renderer r = thisObject.GetComponentInChildren<Renderer>();
                    if (r) bounds.Encapsulate(r.bounds);
                }
            }
            return bounds;
        }

        // Gets the center point of the transform array
        static Vector3 GetCenterPoint(List<Transform> objects) {
            Vector3 averagePos = Vector3.zero;

            if (objects == null || objects.Count == 0) {
                return averagePos;
            }

            // Inactive entries count only while no entry is active, so a lone inactive target
            // (the ball during a teleport) is still framed where it is.
            bool anyActive = objects.Exists(o => o != null && o.gameObject.activeInHierarchy);
            int count = 0;
            for (int i = 0; i < objects.Count; i++) {
                // Null entries are skipped here, as in GetBounds.
                if (objects[i] != null && (!anyActive || objects[i].gameObject.activeInHierarchy)) {
                    averagePos += objects[i].position;
                    count++;
                }
            }

            // Guards the case where every entry is null, which would otherwise divide by zero.
            return count > 0 ? averagePos / count : averagePos;
        }


        // Gets the center point of the target array
        static Vector3 GetCenterPoint(List<IBCameraTarget> objects) {
            if (objects == null || objects.Count == 0) {
                return Vector3.zero;
            }

            Vector3 averagePos = Vector3.zero;

            for (int i = 0; i < objects.Count; i++) {
                averagePos += objects[i].bounds.center;
            }

            // The average includes inactive targets, unlike the transform version.
            return averagePos / objects.Count;
        }

        static Vector3 GetCenterPoint(Vector3[] objects) {
            if (objects == null || objects.Length == 0) {
                return Vector3.zero;
            }

            Vector3 averagePos = Vector3.zero;

            for (int i = 0; i < objects.Length; i++) {
                averagePos += objects[i];
            }

            return averagePos / objects.Length;
        }

        // Gets screen bounds at the given position's distance from the camera
        public Bounds GetScreenBoundsAtDistance(Vector3 position, bool depthOnly = true) {
            if (!camera) {
                Debug.LogWarning("Trying to get screen bounds but no camera was found");
                // An empty Bounds at the origin is returned rather than null.
                return new Bounds();
            }

            float distance = 0;
            if (depthOnly) {
                position.x = camera.transform.position.x;
                position.y = camera.transform.position.y;
                distance = Vector3.Distance(camera.transform.position, position);
            } else {
                distance = Vector3.Distance(camera.transform.position, position);
            }

            float frustumHeight = 2.0f * distance * Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
            float frustumWidth = frustumHeight * camera.aspect;
            Vector3 center = camera.ViewportPointToRay(new Vector3(.5f, .5f, 0)).GetPoint(distance);
            // The centre lies on the camera's central ray, moved onto the given point's z plane;
            // the box has no depth.
            center.z = position.z;

            var bounds = new Bounds(center, new Vector3(frustumWidth, frustumHeight, 0));
            return bounds;
        }


        // Get the current main camera in scene
        public static Camera GetCamera() {
            // current is dereferenced without a check, so this throws if no IBCamera has woken.
            return current.camera;
        }


        //## -- EDITOR METHODS
        // Editor Visuals
        void OnDrawGizmos() {
        }
    }
}
