// Engine stand-in: UnityEngine.Texture2D, written from its callers in src.
using System;
using UnityEngine.Host;

namespace UnityEngine
{
    /// <summary>
    /// A texture that keeps its pixels in memory (bottom row first, as the engine does). EncodeToPNG
    /// writes a real PNG and LoadImage reads one back. A blank placeholder texture is 0 x 0.
    /// </summary>
    public class Texture2D : Texture
    {
        private Color32[] pixels = new Color32[0];

        internal Texture2D()
        {
        }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            format = textureFormat;
            Resize(width, height);
        }

        public TextureFormat format { get; private set; } = TextureFormat.RGBA32;

        private void Resize(int newWidth, int newHeight)
        {
            pixelWidth = Math.Max(0, newWidth);
            pixelHeight = Math.Max(0, newHeight);
            pixels = new Color32[pixelWidth * pixelHeight];
        }

        public Color GetPixel(int x, int y)
        {
            if (pixels.Length == 0)
            {
                return Color.clear;
            }
            x = Mathf.Clamp(x, 0, pixelWidth - 1);
            y = Mathf.Clamp(y, 0, pixelHeight - 1);
            return pixels[y * pixelWidth + x];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < pixelWidth && y < pixelHeight)
            {
                pixels[y * pixelWidth + x] = color;
            }
        }

        public Color[] GetPixels()
        {
            var result = new Color[pixels.Length];
            for (int i = 0; i < pixels.Length; i++)
            {
                result[i] = pixels[i];
            }
            return result;
        }

        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length != pixels.Length)
            {
                throw new ArgumentException("Array size must be at least width*height");
            }
            for (int i = 0; i < pixels.Length; i++)
            {
                pixels[i] = colors[i];
            }
        }

        public Color32[] GetPixels32()
        {
            return (Color32[])pixels.Clone();
        }

        public void SetPixels32(Color32[] colors)
        {
            if (colors == null || colors.Length != pixels.Length)
            {
                throw new ArgumentException("Array size must be at least width*height");
            }
            Array.Copy(colors, pixels, pixels.Length);
        }

        /// <summary>Uploads the pixels to the graphics card: nothing to do here.</summary>
        public void Apply()
        {
        }

        public void Apply(bool updateMipmaps)
        {
        }

        /// <summary>
        /// Copies a rectangle of the active render target into the texture at (destX, destY). Nothing is
        /// rendered in the stand-in, so the copied pixels are clear.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            int w = (int)source.width;
            int h = (int)source.height;
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    SetPixel(destX + x, destY + y, Color.clear);
                }
            }
        }

        public byte[] EncodeToPNG()
        {
            return PngCodec.Encode(pixels, pixelWidth, pixelHeight);
        }

        /// <summary>Replaces size and pixels with a PNG's; false (texture unchanged) if the data is not a readable PNG.</summary>
        public bool LoadImage(byte[] data)
        {
            if (!PngCodec.TryDecode(data, out Color32[] decoded, out int w, out int h))
            {
                return false;
            }
            pixelWidth = w;
            pixelHeight = h;
            pixels = decoded;
            return true;
        }
    }
}
