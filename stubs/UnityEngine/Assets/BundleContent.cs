// Engine stand-in (host side): what the build's asset bundles hold. The stand-in build ships no bundles, so an
// asset is a blank placeholder of the type asked; a build (the Player) can name the real type of the assets in a
// folder of bundles, which a load by a base type returns, as a real bundle would.
using System;
using System.Collections.Generic;

namespace UnityEngine.Host
{
    public static class BundleContent
    {
        private sealed class Entry
        {
            public string folder;
            public Type type;
            public Func<string, Object> make;
        }

        private static readonly List<Entry> entries = new List<Entry>();

        /// <summary>
        /// The bundles under the folder (a bundle name prefix such as "customization/suits/") hold assets of
        /// type T, made from the asset's name.
        /// </summary>
        public static void Add<T>(string folder, Func<string, T> make) where T : Object
        {
            entries.Add(new Entry { folder = folder.Trim('/').ToLowerInvariant() + "/", type = typeof(T), make = name => make(name) });
        }

        /// <summary>The asset a bundle at the path holds under the name, if the build named it and it is of the type asked; else null.</summary>
        internal static Object Make(string bundlePath, string assetName, Type asked)
        {
            string path = "/" + (bundlePath ?? string.Empty).Replace('\\', '/').ToLowerInvariant();
            foreach (Entry entry in entries)
            {
                if (asked.IsAssignableFrom(entry.type) && path.Contains("/" + entry.folder))
                {
                    Object asset = entry.make(assetName);
                    if (asset is ScriptableObject)
                    {
                        SceneFill.ApplyDefaults(asset);
                    }
                    return asset;
                }
            }
            return null;
        }
    }
}
