// Engine stand-in: UnityEngine.AssetBundleManifest, written from its callers in src.
namespace UnityEngine
{
    /// <summary>
    /// The list of a build's bundles with their dependencies and hashes. The stand-in build ships no
    /// bundles, so a manifest (a blank placeholder from a bundle) lists none: no bundle has variants
    /// or dependencies, and every hash is the empty one.
    /// </summary>
    public class AssetBundleManifest : Object
    {
        internal AssetBundleManifest()
        {
        }

        public string[] GetAllAssetBundlesWithVariant()
        {
            return new string[0];
        }

        public string[] GetAllDependencies(string assetBundleName)
        {
            return new string[0];
        }

        public Hash128 GetAssetBundleHash(string assetBundleName)
        {
            return default(Hash128);
        }
    }
}
