// Engine stand-in: UnityEngine.Material, written from its callers in src.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// A material that keeps the shader properties set on it (colours, numbers, textures, vectors,
    /// texture offsets and scales) and its keywords. A property never set reads as zero / null, as
    /// the engine answers for a property the shader lacks.
    /// </summary>
    public class Material : Object
    {
        private const string MainTexture = "_MainTex";
        private const string MainColor = "_Color";

        private Dictionary<string, Color> colors = new Dictionary<string, Color>();
        private Dictionary<string, float> floats = new Dictionary<string, float>();
        private Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
        private Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        private Dictionary<string, Vector2> textureOffsets = new Dictionary<string, Vector2>();
        private Dictionary<string, Vector2> textureScales = new Dictionary<string, Vector2>();
        private HashSet<string> keywords = new HashSet<string>();

        internal Material()
        {
        }

        /// <summary>A copy of another material: same properties and keywords, same name.</summary>
        public Material(Material source)
        {
            name = source.name;
            CopyPropertiesFromMaterial(source);
        }

        public Color color
        {
            get { return GetColor(MainColor); }
            set { SetColor(MainColor, value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture(MainTexture); }
            set { SetTexture(MainTexture, value); }
        }

        public Vector2 mainTextureOffset
        {
            get { return GetTextureOffset(MainTexture); }
            set { SetTextureOffset(MainTexture, value); }
        }

        public Vector2 mainTextureScale
        {
            get { return GetTextureScale(MainTexture); }
            set { SetTextureScale(MainTexture, value); }
        }

        /// <summary>Render queue; -1 means the shader's own.</summary>
        public int renderQueue { get; set; } = -1;

        public void SetColor(string name, Color value)
        {
            colors[name] = value;
        }

        public Color GetColor(string name)
        {
            return colors.TryGetValue(name, out Color value) ? value : default(Color);
        }

        public void SetFloat(string name, float value)
        {
            floats[name] = value;
        }

        public float GetFloat(string name)
        {
            return floats.TryGetValue(name, out float value) ? value : 0f;
        }

        /// <summary>Integers are kept as floats, as the engine does.</summary>
        public void SetInt(string name, int value)
        {
            floats[name] = value;
        }

        public int GetInt(string name)
        {
            return (int)GetFloat(name);
        }

        public void SetVector(string name, Vector4 value)
        {
            vectors[name] = value;
        }

        public Vector4 GetVector(string name)
        {
            return vectors.TryGetValue(name, out Vector4 value) ? value : default(Vector4);
        }

        public void SetTexture(string name, Texture value)
        {
            textures[name] = value;
        }

        public Texture GetTexture(string name)
        {
            return textures.TryGetValue(name, out Texture value) ? value : null;
        }

        public void SetTextureOffset(string name, Vector2 value)
        {
            textureOffsets[name] = value;
        }

        public Vector2 GetTextureOffset(string name)
        {
            return textureOffsets.TryGetValue(name, out Vector2 value) ? value : Vector2.zero;
        }

        public void SetTextureScale(string name, Vector2 value)
        {
            textureScales[name] = value;
        }

        public Vector2 GetTextureScale(string name)
        {
            return textureScales.TryGetValue(name, out Vector2 value) ? value : Vector2.one;
        }

        public void EnableKeyword(string keyword)
        {
            keywords.Add(keyword);
        }

        public void DisableKeyword(string keyword)
        {
            keywords.Remove(keyword);
        }

        public bool IsKeywordEnabled(string keyword)
        {
            return keywords.Contains(keyword);
        }

        /// <summary>Takes every property value and keyword of another material.</summary>
        public void CopyPropertiesFromMaterial(Material mat)
        {
            colors = new Dictionary<string, Color>(mat.colors);
            floats = new Dictionary<string, float>(mat.floats);
            vectors = new Dictionary<string, Vector4>(mat.vectors);
            textures = new Dictionary<string, Texture>(mat.textures);
            textureOffsets = new Dictionary<string, Vector2>(mat.textureOffsets);
            textureScales = new Dictionary<string, Vector2>(mat.textureScales);
            keywords = new HashSet<string>(mat.keywords);
            // The stub's renderQueue reads back exactly what was stored, so a copied -1 also reads
            // as -1. The engine instead reports the shader's queue while no override is set.
            renderQueue = mat.renderQueue;
        }
    }
}
