// Engine stand-in: UnityEngine.Camera, written from its callers in src.
using System.Collections.Generic;
using UnityEngine.Host;

namespace UnityEngine
{
    /// <summary>
    /// A camera that renders nothing but does the projection math of a perspective or orthographic
    /// camera looking along its transform's forward axis, over a target of Screen.width x
    /// Screen.height pixels (or its target texture's size).
    /// </summary>
    public class Camera : Behaviour
    {
        private static readonly List<Camera> all = new List<Camera>();
        private float? aspectOverride;

        static Camera()
        {
            Engine.Resetting += () => all.Clear();
        }

        public Camera()
        {
            all.Add(this);
        }

        /// <summary>The first enabled camera on an active object tagged "MainCamera", or null.</summary>
        public static Camera main
        {
            get
            {
                all.RemoveAll(c => c.isDestroyed);
                foreach (Camera c in all)
                {
                    if (c.enabled && c.gameObject != null && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera")
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        /// <summary>Vertical field of view in degrees (perspective).</summary>
        public float fieldOfView { get; set; } = 60f;

        public bool orthographic { get; set; }

        /// <summary>Half the vertical size of the view in world units (orthographic).</summary>
        public float orthographicSize { get; set; } = 5f;

        public float nearClipPlane { get; set; } = 0.3f;

        public float farClipPlane { get; set; } = 1000f;

        public RenderTexture targetTexture { get; set; }

        public int pixelWidth
        {
            get { return targetTexture != null ? targetTexture.width : Screen.width; }
        }

        public int pixelHeight
        {
            get { return targetTexture != null ? targetTexture.height : Screen.height; }
        }

        /// <summary>Width divided by height of the view; follows the target size unless set.</summary>
        public float aspect
        {
            get { return aspectOverride ?? (pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f); }
            set { aspectOverride = value; }
        }

        private Vector3 Position
        {
            get { return transform != null ? transform.position : Vector3.zero; }
        }

        private Quaternion Rotation
        {
            get { return transform != null ? transform.rotation : Quaternion.identity; }
        }

        /// <summary>Half the view's height and width at one unit of depth (perspective) or in world units (orthographic).</summary>
        private void HalfExtents(float depth, out float halfWidth, out float halfHeight)
        {
            halfHeight = orthographic ? orthographicSize : depth * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            halfWidth = halfHeight * aspect;
        }

        /// <summary>World point to viewport (0..1 across the view; z = depth along the camera's forward axis).</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(Rotation) * (position - Position);
            HalfExtents(local.z, out float halfWidth, out float halfHeight);
            if (halfWidth == 0f || halfHeight == 0f)
            {
                return new Vector3(0.5f, 0.5f, local.z);
            }
            return new Vector3(0.5f + 0.5f * local.x / halfWidth, 0.5f + 0.5f * local.y / halfHeight, local.z);
        }

        /// <summary>Viewport point (z = depth in world units) to world.</summary>
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            HalfExtents(position.z, out float halfWidth, out float halfHeight);
            var local = new Vector3((position.x - 0.5f) * 2f * halfWidth, (position.y - 0.5f) * 2f * halfHeight, position.z);
            return Position + Rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return ViewportToScreenPoint(WorldToViewportPoint(position));
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(ScreenToViewportPoint(position));
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            return new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z);
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            return new Vector3(position.x * pixelWidth, position.y * pixelHeight, position.z);
        }

        /// <summary>The ray from the near plane through a viewport point.</summary>
        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 direction = orthographic ? Rotation * Vector3.forward : (origin - Position).normalized;
            return new Ray(origin, direction);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return ViewportPointToRay(ScreenToViewportPoint(position));
        }

        /// <summary>Whether a sphere touches the view volume between the near and far planes.</summary>
        internal bool SeesSphere(Vector3 center, float radius)
        {
            Vector3 local = Quaternion.Inverse(Rotation) * (center - Position);
            if (local.z + radius < nearClipPlane || local.z - radius > farClipPlane)
            {
                return false;
            }
            if (orthographic)
            {
                HalfExtents(0f, out float halfWidth, out float halfHeight);
                return Mathf.Abs(local.x) <= halfWidth + radius && Mathf.Abs(local.y) <= halfHeight + radius;
            }
            // Distance from the centre to each side plane of the frustum (planes through the camera).
            float tanY = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float tanX = tanY * aspect;
            return SidePlaneDistance(local.x, local.z, tanX) <= radius && SidePlaneDistance(local.y, local.z, tanY) <= radius;
        }

        /// <summary>Signed distance outside the pair of side planes |a| = z * tan (negative inside).</summary>
        private static float SidePlaneDistance(float a, float z, float tan)
        {
            return (Mathf.Abs(a) - z * tan) / (float)System.Math.Sqrt(1f + tan * tan);
        }
    }
}
