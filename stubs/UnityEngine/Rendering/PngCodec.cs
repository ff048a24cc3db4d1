// Engine stand-in helper: a small PNG encoder and decoder for Texture2D.EncodeToPNG and LoadImage.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine.Host
{
    /// <summary>
    /// Writes 8-bit RGBA PNG files and reads non-interlaced 8-bit PNG files (grey, grey+alpha, RGB,
    /// RGBA, palette). Pixels are given bottom row first, as textures keep them; PNG rows run top down.
    /// </summary>
    internal static class PngCodec
    {
        private static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };

        internal static byte[] Encode(Color32[] pixels, int width, int height)
        {
            var raw = new byte[(width * 4 + 1) * height];
            int o = 0;
            for (int row = height - 1; row >= 0; row--)
            {
                raw[o++] = 0; // filter: none
                for (int x = 0; x < width; x++)
                {
                    Color32 c = pixels[row * width + x];
                    raw[o++] = c.r;
                    raw[o++] = c.g;
                    raw[o++] = c.b;
                    raw[o++] = c.a;
                }
            }
            var output = new MemoryStream();
            output.Write(Signature, 0, Signature.Length);
            var header = new byte[13];
            WriteInt(header, 0, width);
            WriteInt(header, 4, height);
            header[8] = 8; // bit depth
            header[9] = 6; // colour type: RGBA
            WriteChunk(output, "IHDR", header);
            WriteChunk(output, "IDAT", ZlibCompress(raw));
            WriteChunk(output, "IEND", new byte[0]);
            return output.ToArray();
        }

        /// <summary>Decodes a PNG; false if the data is not a PNG this decoder reads.</summary>
        internal static bool TryDecode(byte[] data, out Color32[] pixels, out int width, out int height)
        {
            pixels = null;
            width = 0;
            height = 0;
            if (data == null || data.Length < 8)
            {
                return false;
            }
            // Data that lacks the PNG signature, such as a JPG file, makes this return false, so
            // LoadImage in this stub leaves the texture unchanged and returns false, unlike
            // Unity's Texture2D.LoadImage, which also reads JPG images.
            for (int i = 0; i < 8; i++)
            {
                if (data[i] != Signature[i])
                {
                    return false;
                }
            }
            int bitDepth = 0, colourType = 0, interlace = 0;
            byte[] palette = null, paletteAlpha = null;
            var idat = new MemoryStream();
            int p = 8;
            while (p + 8 <= data.Length)
            {
                int length = ReadInt(data, p);
                string type = Encoding.ASCII.GetString(data, p + 4, 4);
                int start = p + 8;
                if (length < 0 || start + length > data.Length)
                {
                    return false;
                }
                switch (type)
                {
                    case "IHDR":
                        width = ReadInt(data, start);
                        height = ReadInt(data, start + 4);
                        bitDepth = data[start + 8];
                        colourType = data[start + 9];
                        interlace = data[start + 12];
                        break;
                    case "PLTE":
                        palette = new byte[length];
                        Array.Copy(data, start, palette, 0, length);
                        break;
                    case "tRNS":
                        paletteAlpha = new byte[length];
                        Array.Copy(data, start, paletteAlpha, 0, length);
                        break;
                    case "IDAT":
                        idat.Write(data, start, length);
                        break;
                }
                if (type == "IEND")
                {
                    break;
                }
                p = start + length + 4;
            }
            int channels;
            switch (colourType)
            {
                case 0: channels = 1; break;
                case 2: channels = 3; break;
                case 3: channels = 1; break;
                case 4: channels = 2; break;
                case 6: channels = 4; break;
                default: return false;
            }
            if (bitDepth != 8 || interlace != 0 || width <= 0 || height <= 0 || (colourType == 3 && palette == null))
            {
                return false;
            }
            byte[] raw;
            try
            {
                raw = ZlibDecompress(idat.ToArray());
            }
            catch (InvalidDataException)
            {
                return false;
            }
            int stride = width * channels;
            if (raw.Length < (stride + 1) * height)
            {
                return false;
            }
            var current = new byte[stride];
            var previous = new byte[stride];
            pixels = new Color32[width * height];
            int r = 0;
            for (int y = 0; y < height; y++)
            {
                byte filter = raw[r++];
                for (int i = 0; i < stride; i++)
                {
                    int left = i >= channels ? current[i - channels] : 0;
                    int up = previous[i];
                    int upLeft = i >= channels ? previous[i - channels] : 0;
                    int value = raw[r++];
                    switch (filter)
                    {
                        case 1: value += left; break;
                        case 2: value += up; break;
                        case 3: value += (left + up) / 2; break;
                        case 4: value += Paeth(left, up, upLeft); break;
                    }
                    current[i] = (byte)value;
                }
                int row = height - 1 - y;
                for (int x = 0; x < width; x++)
                {
                    int b = x * channels;
                    Color32 c;
                    switch (colourType)
                    {
                        case 0:
                            c = new Color32(current[b], current[b], current[b], 255);
                            break;
                        case 3:
                            int index = current[b];
                            byte alpha = paletteAlpha != null && index < paletteAlpha.Length ? paletteAlpha[index] : (byte)255;
                            c = index * 3 + 2 < palette.Length
                                ? new Color32(palette[index * 3], palette[index * 3 + 1], palette[index * 3 + 2], alpha)
                                : new Color32(0, 0, 0, alpha);
                            break;
                        case 4:
                            c = new Color32(current[b], current[b], current[b], current[b + 1]);
                            break;
                        case 2:
                            c = new Color32(current[b], current[b + 1], current[b + 2], 255);
                            break;
                        default:
                            c = new Color32(current[b], current[b + 1], current[b + 2], current[b + 3]);
                            break;
                    }
                    pixels[row * width + x] = c;
                }
                byte[] swap = previous;
                previous = current;
                current = swap;
            }
            return true;
        }

        private static int Paeth(int a, int b, int c)
        {
            int p = a + b - c;
            int pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
            if (pa <= pb && pa <= pc)
            {
                return a;
            }
            return pb <= pc ? b : c;
        }

        private static byte[] ZlibCompress(byte[] raw)
        {
            var output = new MemoryStream();
            output.WriteByte(0x78);
            output.WriteByte(0x9C);
            using (var deflate = new DeflateStream(output, CompressionMode.Compress, true))
            {
                deflate.Write(raw, 0, raw.Length);
            }
            uint adler = Adler32(raw);
            output.WriteByte((byte)(adler >> 24));
            output.WriteByte((byte)(adler >> 16));
            output.WriteByte((byte)(adler >> 8));
            output.WriteByte((byte)adler);
            return output.ToArray();
        }

        private static byte[] ZlibDecompress(byte[] data)
        {
            if (data.Length < 2)
            {
                throw new InvalidDataException("zlib stream too short");
            }
            using (var input = new MemoryStream(data, 2, data.Length - 2))
            using (var inflate = new DeflateStream(input, CompressionMode.Decompress))
            using (var output = new MemoryStream())
            {
                inflate.CopyTo(output);
                return output.ToArray();
            }
        }

        private static uint Adler32(byte[] data)
        {
            uint a = 1, b = 0;
            foreach (byte d in data)
            {
                a = (a + d) % 65521;
                b = (b + a) % 65521;
            }
            return (b << 16) | a;
        }

        private static void WriteChunk(Stream output, string type, byte[] body)
        {
            var head = new byte[8];
            WriteInt(head, 0, body.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
            output.Write(head, 0, 8);
            output.Write(body, 0, body.Length);
            uint crc = Crc32.Update(Crc32.Update(0, head, 4, 4), body, 0, body.Length);
            var tail = new byte[4];
            WriteInt(tail, 0, (int)crc);
            output.Write(tail, 0, 4);
        }

        private static void WriteInt(byte[] buffer, int offset, int value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        private static int ReadInt(byte[] buffer, int offset)
        {
            return (buffer[offset] << 24) | (buffer[offset + 1] << 16) | (buffer[offset + 2] << 8) | buffer[offset + 3];
        }
    }
}
