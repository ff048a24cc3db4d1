using System.Collections.Generic;
using UnityEngine;

namespace Lorviro.Core
{
    /// <summary>
    /// Kinematic collision helper of a character, a sphere of <c>radius</c> around the transform's
    /// position. Each UpdateController pushes the character out of the solid colliders it overlaps
    /// (their combined direction is PushBackNormal), finds the ground below along <see cref="up"/>
    /// and, while clamping is on, holds the character on it. While slope limiting is on, only
    /// surfaces no steeper than the slope limit count as ground, and only steeper ones push back as
    /// walls; without it any walkable surface is ground and every solid one pushes back. Colliders on
    /// the ignore list are skipped by every query. The owner moves the transform; the controller only
    /// corrects it.
    /// </summary>
    public class CharacterController : MonoBehaviour
    {
        /// <summary>Layers whose colliders block the character.</summary>
        public LayerMask solidLayers = AllLayers;

        /// <summary>Layers whose colliders the character can stand on.</summary>
        public LayerMask walkable = AllLayers;

        [SerializeField]
        private float radius = 0.5f;

        /// <summary>How far below the sphere the ground is still found and clamped to.</summary>
        [SerializeField]
        private float groundDistance = 0.5f;

        /// <summary>Steepest ground, in degrees, while slope limiting is on (a surface's own limit wins).</summary>
        [SerializeField]
        private float slopeLimit = 45f;

        private const int AllLayers = ~0;

        private Vector3 upAxis = Vector3.up;
        private bool clamping;
        private bool slopeLimiting;

        private readonly List<Collider> ignoredColliders = new List<Collider>();
        private readonly RaycastHit[] probeHits = new RaycastHit[20];

        /// <summary>The character's up axis; ground lies along its opposite. Always of length 1.</summary>
        public Vector3 up
        {
            get { return upAxis; }
            set
            {
                // A zero vector has no direction, so the previous axis is kept.
                if (value.sqrMagnitude > 0f)
                {
                    upAxis = value.normalized;
                }
            }
        }

        /// <summary>
        /// The direction out of the walls met in this step (zero when none): the owner removes the
        /// part of its velocity that goes into them. The owner may clear it.
        /// </summary>
        public Vector3 PushBackNormal { get; set; }

        /// <summary>The surface settings of the ground found by the last UpdateController, or null.</summary>
        public SurfaceProperties surfaceProperties { get; private set; }

        public void EnableClamping(bool enable)
        {
            clamping = enable;
        }

        public void EnableSlopeLimiting(bool enable)
        {
            slopeLimiting = enable;
        }

        /// <summary>
        /// Resolves the character's position for this step: pushed out of solid colliders, then held
        /// on the ground while clamping is on. Recomputes PushBackNormal and surfaceProperties.
        /// </summary>
        public void UpdateController()
        {
            Vector3 pushBack;
            Vector3 position = Depenetrate(transform.position, out pushBack);
            PushBackNormal = pushBack;

            RaycastHit ground;
            if (FindGround(position, groundDistance, out ground))
            {
                surfaceProperties = ground.collider.GetComponent<SurfaceProperties>();
                if (clamping)
                {
                    position = ground.point + upAxis * radius;
                }
            }
            else
            {
                surfaceProperties = null;
            }

            transform.position = position;
        }

        /// <summary>
        /// True when ground lies within distance below the sphere; normal is its surface normal (zero
        /// when there is none).
        /// </summary>
        public bool IsGrounded(float distance, out Vector3 normal)
        {
            RaycastHit ground;
            if (FindGround(transform.position, distance, out ground))
            {
                normal = ground.normal;
                return true;
            }

            normal = Vector3.zero;
            return false;
        }

        /// <summary>
        /// Sweeps the sphere from origin along direction for distance and returns how many colliders
        /// it meets (triggers included, ignored ones left out); hits holds them from index 0. Solid
        /// colliders met add to PushBackNormal. A zero direction sweeps nothing.
        /// </summary>
        public int ProbeAhead(Vector3 origin, Vector3 direction, float distance, out RaycastHit[] hits)
        {
            hits = probeHits;
            if (direction.sqrMagnitude == 0f)
            {
                return 0;
            }

            int found = Physics.SphereCastNonAlloc(origin, radius, direction.normalized, probeHits, distance, AllLayers);
            int count = 0;
            Vector3 pushBack = PushBackNormal;
            for (int i = 0; i < found; i++)
            {
                RaycastHit hit = probeHits[i];
                if (hit.collider == null || IsIgnoredCollider(hit.collider) || hit.collider.gameObject == gameObject)
                {
                    continue;
                }

                if (IsSolid(hit.collider) && !(slopeLimiting && WithinSlopeLimit(hit.collider, hit.normal)))
                {
                    pushBack += hit.normal;
                }

                probeHits[count++] = hit;
            }

            PushBackNormal = pushBack.normalized;
            return count;
        }

        /// <summary>
        /// Moves the character out of any solid collider it overlaps, for a freshly placed character
        /// (after a teleport), and returns the corrected position.
        /// </summary>
        public Vector3 SetSafePosition()
        {
            Vector3 pushBack;
            Vector3 position = Depenetrate(transform.position, out pushBack);
            transform.position = position;
            return position;
        }

        public void IgnoreCollider(Collider collider)
        {
            if (collider != null && !ignoredColliders.Contains(collider))
            {
                ignoredColliders.Add(collider);
            }
        }

        public void RemoveIgnoredCollider(Collider[] colliders)
        {
            if (colliders == null)
            {
                return;
            }

            for (int i = 0; i < colliders.Length; i++)
            {
                ignoredColliders.Remove(colliders[i]);
            }
        }

        public bool IsIgnoredCollider(Collider collider)
        {
            return collider != null && ignoredColliders.Contains(collider);
        }

        public void ClearIgnoredColliders()
        {
            ignoredColliders.Clear();
        }

        /// <summary>
        /// The position moved out of every solid collider the sphere overlaps. Walls add their
        /// direction to pushBack, which comes back normalized; while slope limiting is on, a surface
        /// within the slope limit is ground to stand on, not a wall.
        /// </summary>
        private Vector3 Depenetrate(Vector3 position, out Vector3 pushBack)
        {
            pushBack = Vector3.zero;
            Collider[] overlaps = Physics.OverlapSphere(position, radius, solidLayers);
            for (int i = 0; i < overlaps.Length; i++)
            {
                Collider collider = overlaps[i];
                if (collider == null || !collider.enabled || collider.isTrigger || IsIgnoredCollider(collider) || collider.gameObject == gameObject)
                {
                    continue;
                }

                Vector3 away = position - ClosestPoint(collider.bounds, position);
                float distance = away.magnitude;
                if (distance >= radius)
                {
                    continue;
                }

                // A centre inside the box has no direction out of it, so the character goes up.
                Vector3 normal = distance > 0f ? away / distance : upAxis;
                position += normal * (radius - distance);

                if (!(slopeLimiting && WithinSlopeLimit(collider, normal)))
                {
                    pushBack += normal;
                }
            }

            pushBack = pushBack.normalized;
            return position;
        }

        /// <summary>
        /// Casts from the sphere's centre along -up for radius + distance against the walkable layers;
        /// a trigger, an ignored collider or (while slope limiting) too steep a surface is no ground.
        /// </summary>
        private bool FindGround(Vector3 position, float distance, out RaycastHit ground)
        {
            if (!Physics.Raycast(position, -upAxis, out ground, radius + distance, walkable))
            {
                return false;
            }

            Collider collider = ground.collider;
            if (collider == null || collider.isTrigger || IsIgnoredCollider(collider) || collider.gameObject == gameObject)
            {
                return false;
            }

            return !slopeLimiting || WithinSlopeLimit(collider, ground.normal);
        }

        private bool IsSolid(Collider collider)
        {
            return !collider.isTrigger && (solidLayers.value & (1 << collider.gameObject.layer)) != 0;
        }

        /// <summary>
        /// Whether a surface with that normal is no steeper than its own slope limit, or the
        /// controller's when it has no SurfaceProperties.
        /// </summary>
        private bool WithinSlopeLimit(Collider collider, Vector3 normal)
        {
            SurfaceProperties surface = collider.GetComponent<SurfaceProperties>();
            float limit = surface != null ? surface.slopeLimit : slopeLimit;
            return Vector3.Angle(normal, upAxis) <= limit;
        }

        private static Vector3 ClosestPoint(Bounds bounds, Vector3 point)
        {
            Vector3 min = bounds.min;
            Vector3 max = bounds.max;
            return new Vector3(Mathf.Clamp(point.x, min.x, max.x), Mathf.Clamp(point.y, min.y, max.y), Mathf.Clamp(point.z, min.z, max.z));
        }
    }
}
