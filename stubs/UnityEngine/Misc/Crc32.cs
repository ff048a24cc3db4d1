// Engine stand-in helper: CRC-32 (IEEE 802.3 polynomial), used for PNG chunks and Animator name hashes.
namespace UnityEngine.Host
{
    internal static class Crc32
    {
        private static readonly uint[] table = MakeTable();

        private static uint[] MakeTable()
        {
            var t = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++)
                {
                    c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                }
                t[n] = c;
            }
            return t;
        }

        /// <summary>Continues a running CRC (start with 0) over part of a buffer.</summary>
        internal static uint Update(uint crc, byte[] data, int offset, int count)
        {
            uint c = crc ^ 0xFFFFFFFFu;
            for (int i = offset; i < offset + count; i++)
            {
                c = table[(c ^ data[i]) & 0xFF] ^ (c >> 8);
            }
            return c ^ 0xFFFFFFFFu;
        }

        internal static uint Compute(byte[] data)
        {
            return Update(0, data, 0, data.Length);
        }
    }
}
