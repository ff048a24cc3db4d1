// Engine stand-in: UnityEngine.Resources, TextAsset and ResourceRequest. Text files under the program's
// Resources folder are read for real; every other asset is a blank placeholder of the asked type.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine.Host;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] data;

        public TextAsset()
        {
            data = new byte[0];
        }

        internal TextAsset(byte[] bytes)
        {
            data = bytes;
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(data); }
        }

        public override string ToString()
        {
            return text;
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object loaded;

        public Object asset
        {
            get { return loaded; }
        }
    }

    public static class Resources
    {
        private static readonly Dictionary<(string, Type), Object> loadedAssets = new Dictionary<(string, Type), Object>();

        /// <summary>A blank prefab: a GameObject outside every scene that only Instantiate brings to life.</summary>
        internal static GameObject MakePrefab(string name)
        {
            bool was = Engine.CreatingPrefab;
            Engine.CreatingPrefab = true;
            try
            {
                return new GameObject(name);
            }
            finally
            {
                Engine.CreatingPrefab = was;
            }
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (loadedAssets.TryGetValue((path, systemTypeInstance), out Object cached) && !Object.IsNull(cached))
            {
                return cached;
            }
            // A path with no asset still gives an object here: a text file if one exists, else a
            // blank object of the asked type. The engine's Resources.Load returns null when
            // nothing is found at the path.
            Object asset = Placeholder(path, systemTypeInstance);
            loadedAssets[(path, systemTypeInstance)] = asset;
            return asset;
        }

        /// <summary>The asset of a path: a text file shipped under Resources, else a blank of the asked type.</summary>
        internal static Object Placeholder(string path, Type type)
        {
            string name = Path.GetFileName(path);
            if (type == typeof(TextAsset) || type == typeof(Object))
            {
                string folder = Path.Combine(AppContext.BaseDirectory, "Resources");
                foreach (string extension in new[] { ".txt", ".json", ".bytes", ".csv", ".xml" })
                {
                    string file = Path.Combine(folder, path + extension);
                    if (File.Exists(file))
                    {
                        return new TextAsset(File.ReadAllBytes(file)) { name = name };
                    }
                }
                if (type == typeof(TextAsset))
                {
                    // With no file found, asking for a TextAsset gives an empty one named after
                    // the path; the engine would return null.
                    return new TextAsset { name = name };
                }
            }
            if (type == typeof(Object) || type == typeof(GameObject))
            {
                GameObject blankPrefab = MakePrefab(name);
                blankPrefab.isBlank = true;
                return blankPrefab;
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                GameObject prefab = MakePrefab(name);
                Component component = prefab.AddComponent(type);
                SceneFill.FillPrefab(prefab);
                return component;
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                ScriptableObject so = ScriptableObject.CreateInstance(type);
                so.name = name;
                return so;
            }
            if (type.IsAbstract)
            {
                return null;
            }
            var blank = (Object)Activator.CreateInstance(type, true);
            blank.name = name;
            return blank;
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            return LoadAsync(path, typeof(T));
        }

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            var request = new ResourceRequest { loaded = Load(path, type) };
            Engine.CompleteNextFrame(request);
            return request;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            var operation = new AsyncOperation();
            Engine.CompleteNextFrame(operation);
            return operation;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            if (assetToUnload != null)
            {
                loadedAssets.Remove((assetToUnload.name, assetToUnload.GetType()));
            }
        }
    }
}
