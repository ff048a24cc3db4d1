// Engine stand-in: UnityEngine.RectTransform, a transform laid out in its parent's rectangle; written from its callers in src.
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal = 0,
            Vertical = 1
        }

        private Vector2 anchorMinValue = new Vector2(0.5f, 0.5f);
        private Vector2 anchorMaxValue = new Vector2(0.5f, 0.5f);
        private Vector2 pivotValue = new Vector2(0.5f, 0.5f);

        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        public Vector2 anchorMin
        {
            get { return anchorMinValue; }
            set
            {
                Vector2 old = anchoredPosition;
                anchorMinValue = value;
                anchoredPosition = old;
            }
        }

        public Vector2 anchorMax
        {
            get { return anchorMaxValue; }
            set
            {
                Vector2 old = anchoredPosition;
                anchorMaxValue = value;
                anchoredPosition = old;
            }
        }

        public Vector2 pivot
        {
            get { return pivotValue; }
            set
            {
                Vector2 old = anchoredPosition;
                pivotValue = value;
                anchoredPosition = old;
            }
        }

        private Rect ParentRect
        {
            get
            {
                RectTransform p = parent as RectTransform;
                return p == null ? new Rect(0f, 0f, 0f, 0f) : p.rect;
            }
        }

        /// <summary>The point of the parent's rectangle the anchored position is measured from.</summary>
        private Vector2 AnchorReference
        {
            get
            {
                Rect p = ParentRect;
                Vector2 anchor = new Vector2(Mathf.Lerp(anchorMinValue.x, anchorMaxValue.x, pivotValue.x), Mathf.Lerp(anchorMinValue.y, anchorMaxValue.y, pivotValue.y));
                return new Vector2(p.x + p.width * anchor.x, p.y + p.height * anchor.y);
            }
        }

        public Vector2 anchoredPosition
        {
            get
            {
                Vector2 reference = AnchorReference;
                return new Vector2(localPosition.x - reference.x, localPosition.y - reference.y);
            }
            set
            {
                Vector2 reference = AnchorReference;
                localPosition = new Vector3(value.x + reference.x, value.y + reference.y, localPosition.z);
            }
        }

        public Rect rect
        {
            get
            {
                Rect p = ParentRect;
                float width = sizeDelta.x + p.width * (anchorMaxValue.x - anchorMinValue.x);
                float height = sizeDelta.y + p.height * (anchorMaxValue.y - anchorMinValue.y);
                return new Rect(-pivotValue.x * width, -pivotValue.y * height, width, height);
            }
        }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(sizeDelta, pivotValue); }
            set
            {
                Vector2 offset = value - offsetMin;
                sizeDelta -= offset;
                anchoredPosition += Vector2.Scale(offset, Vector2.one - pivotValue);
            }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivotValue); }
            set
            {
                Vector2 offset = value - offsetMax;
                sizeDelta += offset;
                anchoredPosition += Vector2.Scale(offset, pivotValue);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Rect p = ParentRect;
            Vector2 s = sizeDelta;
            if (axis == Axis.Horizontal)
            {
                s.x = size - p.width * (anchorMaxValue.x - anchorMinValue.x);
            }
            else
            {
                s.y = size - p.height * (anchorMaxValue.y - anchorMinValue.y);
            }
            sizeDelta = s;
        }

        /// <summary>
        /// The engine makes GetLocalCorners public; here it is private and used only by
        /// GetWorldCorners.
        /// </summary>
        private void GetLocalCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            fourCornersArray[0] = new Vector3(r.x, r.y, 0f);
            fourCornersArray[1] = new Vector3(r.x, r.y + r.height, 0f);
            fourCornersArray[2] = new Vector3(r.x + r.width, r.y + r.height, 0f);
            fourCornersArray[3] = new Vector3(r.x + r.width, r.y, 0f);
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            // A null array, or one with fewer than four elements, throws here; the engine logs an
            // error and returns without filling anything.
            GetLocalCorners(fourCornersArray);
            for (int i = 0; i < 4; i++)
            {
                fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
            }
        }

    }
}
