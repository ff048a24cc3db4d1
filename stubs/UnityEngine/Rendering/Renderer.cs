// Engine stand-in: UnityEngine.Renderer, the base of the renderers, written from its callers in src.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    /// <summary>
    /// Draws nothing; keeps its materials and settings. A renderer starts with one material slot. As
    /// in the engine, reading material / materials gives this renderer its own copies of the shared
    /// materials (made once); assigning material / materials stores the given ones as its own.
    /// </summary>
    public class Renderer : Component
    {
        private Material[] slots = new Material[1];
        private HashSet<Material> owned = new HashSet<Material>();

        public bool enabled { get; set; } = true;

        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;

        public bool receiveShadows { get; set; } = true;

        public MotionVectorGenerationMode motionVectorGenerationMode { get; set; } = MotionVectorGenerationMode.Object;

        /// <summary>The transform whose position picks light probes and reflection probes.</summary>
        public Transform probeAnchor { get; set; }

        public Material sharedMaterial
        {
            get { return slots.Length > 0 ? slots[0] : null; }
            set
            {
                if (slots.Length == 0)
                {
                    slots = new Material[1];
                }
                slots[0] = value;
                owned.Remove(value);
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])slots.Clone(); }
            set
            {
                slots = value != null ? (Material[])value.Clone() : new Material[0];
                owned.Clear();
            }
        }

        public Material material
        {
            get
            {
                if (slots.Length == 0)
                {
                    slots = new Material[1];
                }
                return Own(0);
            }
            set
            {
                if (slots.Length == 0)
                {
                    slots = new Material[1];
                }
                slots[0] = value;
                if (value != null)
                {
                    owned.Add(value);
                }
            }
        }

        public Material[] materials
        {
            get
            {
                var result = new Material[slots.Length];
                for (int i = 0; i < slots.Length; i++)
                {
                    result[i] = Own(i);
                }
                return result;
            }
            set
            {
                slots = value != null ? (Material[])value.Clone() : new Material[0];
                owned.Clear();
                foreach (Material m in slots)
                {
                    if (m != null)
                    {
                        owned.Add(m);
                    }
                }
            }
        }

        /// <summary>This renderer's own material of a slot, copied from the shared one (or blank) the first time.</summary>
        private Material Own(int index)
        {
            Material current = slots[index];
            if (!Object.IsNull(current) && owned.Contains(current))
            {
                return current;
            }
            Material copy = Object.IsNull(current) ? new Material() : new Material(current);
            copy.name = (Object.IsNull(current) ? string.Empty : current.name) + " (Instance)";
            slots[index] = copy;
            owned.Add(copy);
            return copy;
        }

        /// <summary>World-space box around what the renderer draws.</summary>
        public Bounds bounds
        {
            get { return WorldBounds(); }
        }

        /// <summary>The mesh of a MeshFilter beside the renderer, moved into the world; an empty box at the object without one.</summary>
        internal virtual Bounds WorldBounds()
        {
            MeshFilter filter = GetComponent<MeshFilter>();
            Bounds local = filter != null && !Object.IsNull(filter.sharedMesh) ? filter.sharedMesh.bounds : default(Bounds);
            return ToWorld(local, transform);
        }

        /// <summary>The axis-aligned world box around a local box moved by a transform.</summary>
        internal static Bounds ToWorld(Bounds local, Transform t)
        {
            if (t == null)
            {
                return local;
            }
            Vector3 min = local.min, max = local.max;
            var world = new Bounds(t.TransformPoint(min), Vector3.zero);
            for (int i = 1; i < 8; i++)
            {
                var corner = new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z);
                world.Encapsulate(t.TransformPoint(corner));
            }
            return world;
        }

        /// <summary>Updates global illumination with the emissive materials: nothing is lit here.</summary>
        public void UpdateGIMaterials()
        {
        }
    }
}
