// Engine stand-in: UnityEngine.Gradient, written from its callers in src.
using System;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// A colour gradient: colour keys and alpha keys over time 0..1, blended linearly between
    /// neighbouring keys and held beyond the first and last key. A new gradient is opaque white.
    /// </summary>
    [Serializable]
    public class Gradient
    {
        private GradientColorKey[] m_ColorKeys =
        {
            new GradientColorKey(Color.white, 0f),
            new GradientColorKey(Color.white, 1f),
        };

        private GradientAlphaKey[] m_AlphaKeys =
        {
            new GradientAlphaKey(1f, 0f),
            new GradientAlphaKey(1f, 1f),
        };

        /// <summary>A copy of the colour keys in time order; setting them sorts a copy.</summary>
        public GradientColorKey[] colorKeys
        {
            get { return (GradientColorKey[])m_ColorKeys.Clone(); }
            set { m_ColorKeys = (value ?? new GradientColorKey[0]).OrderBy(k => k.time).ToArray(); }
        }

        /// <summary>A copy of the alpha keys in time order; setting them sorts a copy.</summary>
        public GradientAlphaKey[] alphaKeys
        {
            get { return (GradientAlphaKey[])m_AlphaKeys.Clone(); }
            set { m_AlphaKeys = (value ?? new GradientAlphaKey[0]).OrderBy(k => k.time).ToArray(); }
        }

        /// <summary>The colour at time (0..1); rgb from the colour keys, alpha from the alpha keys.</summary>
        public Color Evaluate(float time)
        {
            Color rgb = Color.white;
            int count = m_ColorKeys.Length;
            if (count > 0)
            {
                rgb = m_ColorKeys[count - 1].color;
                if (time <= m_ColorKeys[0].time)
                {
                    rgb = m_ColorKeys[0].color;
                }
                else
                {
                    for (int i = 0; i < count - 1; i++)
                    {
                        GradientColorKey k0 = m_ColorKeys[i];
                        GradientColorKey k1 = m_ColorKeys[i + 1];
                        if (time < k1.time)
                        {
                            rgb = Color.Lerp(k0.color, k1.color, Fraction(k0.time, k1.time, time));
                            break;
                        }
                    }
                }
            }

            float alpha = 1f;
            count = m_AlphaKeys.Length;
            if (count > 0)
            {
                alpha = m_AlphaKeys[count - 1].alpha;
                if (time <= m_AlphaKeys[0].time)
                {
                    alpha = m_AlphaKeys[0].alpha;
                }
                else
                {
                    for (int i = 0; i < count - 1; i++)
                    {
                        GradientAlphaKey k0 = m_AlphaKeys[i];
                        GradientAlphaKey k1 = m_AlphaKeys[i + 1];
                        if (time < k1.time)
                        {
                            alpha = Mathf.Lerp(k0.alpha, k1.alpha, Fraction(k0.time, k1.time, time));
                            break;
                        }
                    }
                }
            }
            return new Color(rgb.r, rgb.g, rgb.b, alpha);
        }

        private static float Fraction(float t0, float t1, float time)
        {
            return t1 > t0 ? (time - t0) / (t1 - t0) : 1f;
        }
    }

    /// <summary>A colour at a time (0..1) of a Gradient.</summary>
    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time)
        {
            color = col;
            this.time = time;
        }
    }

    /// <summary>An alpha value at a time (0..1) of a Gradient.</summary>
    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }
}
