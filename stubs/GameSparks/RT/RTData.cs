// GameSparks stand-in (client replacement): GameSparks.RT.RTData and RTVector, written from their
// only caller in src (RTDataExtensions). A plain indexed store of vectors; no networking.
using System.Collections.Generic;

namespace GameSparks.RT
{
    /// <summary>A vector of up to four components; unused components are null.</summary>
    public struct RTVector
    {
        public float? x;
        public float? y;
        public float? z;
        public float? w;

        public RTVector(float x, float y)
        {
            this.x = x;
            this.y = y;
            z = null;
            w = null;
        }

        public RTVector(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            w = null;
        }

        public RTVector(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }
    }

    /// <summary>Values stored by index.</summary>
    public class RTData
    {
        private readonly Dictionary<uint, RTVector> vectors = new Dictionary<uint, RTVector>();

        public RTData SetRTVector(uint index, RTVector value)
        {
            vectors[index] = value;
            return this;
        }

        /// <summary>The vector at index, or null when none was set.</summary>
        public RTVector? GetRTVector(uint index)
        {
            RTVector value;
            return vectors.TryGetValue(index, out value) ? (RTVector?)value : null;
        }
    }
}
