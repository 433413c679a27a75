// Stand-in for UnityEngine.AssetBundle and Caching (Unity engine): a bundle's content is art, so a
// bundle holds only the scene paths its bytes name; the cache keeps downloaded bundles by url and
// version.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public sealed class AssetBundle : Object
    {
        private readonly string[] _scenePaths;

        /// <summary>The scene paths are the lines of the bytes that end in ".unity".</summary>
        internal AssetBundle(string name, byte[] bytes)
        {
            this.name = name;
            _scenePaths = Encoding.UTF8.GetString(bytes).Split('\n')
                .Select(line => line.Trim())
                .Where(line => line.EndsWith(".unity", StringComparison.OrdinalIgnoreCase))
                .ToArray();
        }

        public string[] GetAllScenePaths()
        {
            return (string[])_scenePaths.Clone();
        }

        /// <summary>As in Unity, the bundle object itself is gone afterwards (it equals null).</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            destroyed = true;
        }
    }

    public static class Caching
    {
        private static readonly Dictionary<string, byte[]> _bundles = new Dictionary<string, byte[]>();

        public static bool ClearCache()
        {
            _bundles.Clear();
            return true;
        }

        internal static byte[] Find(string url, uint version)
        {
            byte[] bytes;
            return _bundles.TryGetValue(Key(url, version), out bytes) ? bytes : null;
        }

        internal static void Store(string url, uint version, byte[] bytes)
        {
            _bundles[Key(url, version)] = bytes;
        }

        private static string Key(string url, uint version)
        {
            return version + " " + url;
        }
    }
}
