// Engine stand-in: UnityEngine.UI.ScrollRect, written from its callers in src.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Scrolls a content rectangle inside a viewport. The normalized positions move the content by its overflow
    /// (0 = left/bottom edges aligned, 1 = right/top edges aligned). A velocity keeps moving the content each frame
    /// and slows down as in Unity (rate 0.135 per second, stopping under 1 unit/s); inertia stops at the content's
    /// edges (clamped, no elastic bounce). onValueChanged is raised in LateUpdate when the content moved or resized.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        /// <summary>
        /// Fixed in this stub, whereas Unity's ScrollRect exposes the rate as the settable
        /// decelerationRate property, with 0.135 as its default, and lets inertia be turned off.
        /// </summary>
        private const float DecelerationRate = 0.135f;

        [SerializeField]
        private RectTransform m_Content;

        [SerializeField]
        private RectTransform m_Viewport;

        [SerializeField]
        private bool m_Horizontal = true;

        [SerializeField]
        private bool m_Vertical = true;

        [SerializeField]
        private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        /// <summary>
        /// Only code sets this: unlike Unity's ScrollRect, the stub takes no drag or scroll-wheel
        /// input, so nothing else moves the content or gives it speed.
        /// </summary>
        [NonSerialized]
        private Vector2 m_Velocity;

        [NonSerialized]
        private Vector2 m_PrevMin;

        [NonSerialized]
        private Vector2 m_PrevMax;

        [NonSerialized]
        private Vector2 m_PrevViewSize;

        public RectTransform content
        {
            get { return m_Content; }
            set { m_Content = value; }
        }

        /// <summary>The visible area; the scroll rect's own rectangle when none is set.</summary>
        public RectTransform viewport
        {
            get { return m_Viewport; }
            set { m_Viewport = value; }
        }

        public bool horizontal
        {
            get { return m_Horizontal; }
            set { m_Horizontal = value; }
        }

        public bool vertical
        {
            get { return m_Vertical; }
            set { m_Vertical = value; }
        }

        /// <summary>Scroll speed of the content in units per second.</summary>
        public Vector2 velocity
        {
            get { return m_Velocity; }
            set { m_Velocity = value; }
        }

        public ScrollRectEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set
            {
                SetNormalizedPosition(value.x, 0);
                SetNormalizedPosition(value.y, 1);
            }
        }

        public float horizontalNormalizedPosition
        {
            get { return GetNormalizedPosition(0); }
            set { SetNormalizedPosition(value, 0); }
        }

        public float verticalNormalizedPosition
        {
            get { return GetNormalizedPosition(1); }
            set { SetNormalizedPosition(value, 1); }
        }

        private RectTransform ViewRect
        {
            get { return m_Viewport != null ? m_Viewport : transform as RectTransform; }
        }

        private static float Axis(Vector2 v, int axis)
        {
            return axis == 0 ? v.x : v.y;
        }

        /// <summary>The content's corners in the viewport's space, and the viewport's own rectangle.</summary>
        private bool GetBounds(out Vector2 contentMin, out Vector2 contentMax, out Vector2 viewMin, out Vector2 viewMax)
        {
            contentMin = contentMax = viewMin = viewMax = Vector2.zero;
            RectTransform view = ViewRect;
            if (m_Content == null || view == null)
            {
                return false;
            }
            Rect v = view.rect;
            viewMin = new Vector2(v.x, v.y);
            viewMax = new Vector2(v.x + v.width, v.y + v.height);
            var corners = new Vector3[4];
            m_Content.GetWorldCorners(corners);
            contentMin = new Vector2(float.MaxValue, float.MaxValue);
            contentMax = new Vector2(float.MinValue, float.MinValue);
            foreach (Vector3 corner in corners)
            {
                Vector3 p = view.InverseTransformPoint(corner);
                contentMin = new Vector2(Mathf.Min(contentMin.x, p.x), Mathf.Min(contentMin.y, p.y));
                contentMax = new Vector2(Mathf.Max(contentMax.x, p.x), Mathf.Max(contentMax.y, p.y));
            }
            return true;
        }

        private float GetNormalizedPosition(int axis)
        {
            Vector2 cMin, cMax, vMin, vMax;
            if (!GetBounds(out cMin, out cMax, out vMin, out vMax))
            {
                return 0f;
            }
            float hidden = (Axis(cMax, axis) - Axis(cMin, axis)) - (Axis(vMax, axis) - Axis(vMin, axis));
            if (hidden <= 0f)
            {
                return Axis(vMin, axis) > Axis(cMin, axis) ? 1f : 0f;
            }
            return (Axis(vMin, axis) - Axis(cMin, axis)) / hidden;
        }

        /// <summary>
        /// Unity rebuilds any pending layout before measuring here; this stub measures the content
        /// as it stands.
        /// </summary>
        private void SetNormalizedPosition(float value, int axis)
        {
            Vector2 cMin, cMax, vMin, vMax;
            if (!GetBounds(out cMin, out cMax, out vMin, out vMax))
            {
                return;
            }
            float hidden = (Axis(cMax, axis) - Axis(cMin, axis)) - (Axis(vMax, axis) - Axis(vMin, axis));
            float offset = Axis(vMin, axis) - value * hidden - Axis(cMin, axis);
            if (Mathf.Abs(offset) > 0.01f)
            {
                MoveContent(axis == 0 ? new Vector2(offset, 0f) : new Vector2(0f, offset));
            }
            // The axis's velocity is cleared even when the content did not move, while Unity
            // clears it only when it moves the content.
            m_Velocity = axis == 0 ? new Vector2(0f, m_Velocity.y) : new Vector2(m_Velocity.x, 0f);
        }

        /// <summary>Moves the content by an offset given in the viewport's space.</summary>
        private void MoveContent(Vector2 offset)
        {
            RectTransform view = ViewRect;
            Vector3 worldOffset = view.TransformPoint(offset) - view.TransformPoint(Vector3.zero);
            m_Content.position = m_Content.position + worldOffset;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            Vector2 cMin, cMax, vMin, vMax;
            GetBounds(out cMin, out cMax, out vMin, out vMax);
            m_PrevMin = cMin;
            m_PrevMax = cMax;
            m_PrevViewSize = vMax - vMin;
        }

        /// <summary>Applies the velocity (inertia), then reports a moved or resized content.</summary>
        private void LateUpdate()
        {
            Vector2 cMin, cMax, vMin, vMax;
            if (!GetBounds(out cMin, out cMax, out vMin, out vMax))
            {
                return;
            }
            float dt = Time.unscaledDeltaTime;
            if (m_Velocity != Vector2.zero && dt > 0f)
            {
                Vector2 v = new Vector2(m_Horizontal ? m_Velocity.x : 0f, m_Vertical ? m_Velocity.y : 0f);
                MoveContent(v * dt);
                GetBounds(out cMin, out cMax, out vMin, out vMax);
                Vector2 back = new Vector2(v.x != 0f ? EdgeOffset(cMin.x, cMax.x, vMin.x, vMax.x) : 0f,
                    v.y != 0f ? EdgeOffset(cMin.y, cMax.y, vMin.y, vMax.y) : 0f);
                if (back != Vector2.zero)
                {
                    MoveContent(back);
                    GetBounds(out cMin, out cMax, out vMin, out vMax);
                }
                float decay = Mathf.Pow(DecelerationRate, dt);
                v = new Vector2(back.x != 0f ? 0f : v.x * decay, back.y != 0f ? 0f : v.y * decay);
                m_Velocity = new Vector2(Mathf.Abs(v.x) < 1f ? 0f : v.x, Mathf.Abs(v.y) < 1f ? 0f : v.y);
            }
            Vector2 viewSize = vMax - vMin;
            if (cMin != m_PrevMin || cMax != m_PrevMax || viewSize != m_PrevViewSize)
            {
                m_PrevMin = cMin;
                m_PrevMax = cMax;
                m_PrevViewSize = viewSize;
                m_OnValueChanged.Invoke(normalizedPosition);
            }
        }

        /// <summary>How far the content must move back so it covers the view (or stays inside it when smaller).</summary>
        private static float EdgeOffset(float cMin, float cMax, float vMin, float vMax)
        {
            bool larger = cMax - cMin > vMax - vMin;
            if (larger ? cMin > vMin : cMin < vMin)
            {
                return vMin - cMin;
            }
            if (larger ? cMax < vMax : cMax > vMax)
            {
                return vMax - cMax;
            }
            return 0f;
        }
    }
}
