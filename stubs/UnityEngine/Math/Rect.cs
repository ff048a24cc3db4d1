// Engine stand-in: UnityEngine.Rect, written from its callers in src.
using System;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>A 2D rectangle given by its x, y corner and its width and height.</summary>
    [Serializable]
    public struct Rect : IEquatable<Rect>
    {
        private float m_XMin;
        private float m_YMin;
        private float m_Width;
        private float m_Height;

        public Rect(float x, float y, float width, float height)
        {
            m_XMin = x;
            m_YMin = y;
            m_Width = width;
            m_Height = height;
        }

        public float x
        {
            get { return m_XMin; }
            set { m_XMin = value; }
        }

        public float y
        {
            get { return m_YMin; }
            set { m_YMin = value; }
        }

        public float width
        {
            get { return m_Width; }
            set { m_Width = value; }
        }

        public float height
        {
            get { return m_Height; }
            set { m_Height = value; }
        }

        public Vector2 size
        {
            get { return new Vector2(m_Width, m_Height); }
        }

        /// <summary>The corner with the smallest x and y.</summary>
        public Vector2 min
        {
            // Unity's min is just (x, y); this takes the smaller end, so x 10, width -4 gives 6,
            // not 10.
            get { return new Vector2(Math.Min(m_XMin, m_XMin + m_Width), Math.Min(m_YMin, m_YMin + m_Height)); }
        }

        /// <summary>The corner with the largest x and y.</summary>
        public Vector2 max
        {
            // Unity's max is always (x + width, y + height); here x 10, width -4 gives 10, not 6.
            get { return new Vector2(Math.Max(m_XMin, m_XMin + m_Width), Math.Max(m_YMin, m_YMin + m_Height)); }
        }

        public bool Equals(Rect other)
        {
            return m_XMin == other.m_XMin && m_YMin == other.m_YMin
                && m_Width == other.m_Width && m_Height == other.m_Height;
        }

        public override bool Equals(object other)
        {
            return other is Rect && Equals((Rect)other);
        }

        public override int GetHashCode()
        {
            return m_XMin.GetHashCode() ^ (m_Width.GetHashCode() << 2) ^ (m_YMin.GetHashCode() >> 2) ^ (m_Height.GetHashCode() >> 1);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height);
        }
    }
}
