// Engine stand-in: UnityEngine.Hash128, written from its callers in src (asset bundle versions).
using System;

namespace UnityEngine
{
    /// <summary>A 128-bit hash (asset bundle versions); written as 32 hex digits.</summary>
    public struct Hash128 : IEquatable<Hash128>
    {
        private readonly uint u0;
        private readonly uint u1;
        private readonly uint u2;
        private readonly uint u3;

        public Hash128(uint u32_0, uint u32_1, uint u32_2, uint u32_3)
        {
            u0 = u32_0;
            u1 = u32_1;
            u2 = u32_2;
            u3 = u32_3;
        }

        public bool Equals(Hash128 other)
        {
            return u0 == other.u0 && u1 == other.u1 && u2 == other.u2 && u3 == other.u3;
        }

        public override bool Equals(object obj)
        {
            return obj is Hash128 other && Equals(other);
        }

        public override int GetHashCode()
        {
            return (int)(u0 ^ u1 ^ u2 ^ u3);
        }

        public override string ToString()
        {
            return u0.ToString("x8") + u1.ToString("x8") + u2.ToString("x8") + u3.ToString("x8");
        }
    }
}
