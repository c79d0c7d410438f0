// Stand-in for the Unity engine: Resources (assets registered in memory by the host/start, TextAssets read from a Resources folder on disk).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        /// <summary>The Resources folder shipped with the game: "&lt;diskRoot&gt;/&lt;path&gt;.&lt;any extension&gt;" is a TextAsset.</summary>
        public static string diskRoot = Path.Combine(AppContext.BaseDirectory, "Resources");
        static readonly List<(string path, Object asset)> registered = new List<(string, Object)>();
        static readonly Dictionary<string, TextAsset> texts = new Dictionary<string, TextAsset>();

        /// <summary>Name = last path segment; a GameObject (with its children) becomes a prefab asset, out of the scene.</summary>
        public static void Register(string path, Object asset)
        {
            asset.name = path.Substring(path.LastIndexOf('/') + 1);
            if (asset is GameObject go)
            {
                go.isAsset = true;
                go.transform.SetParent(null);
                EngineLoop.roots.Remove(go.transform);
            }
            registered.Add((path, asset));
        }

        public static Object Load(string path, Type type)
        {
            foreach ((string p, Object asset) in registered)
            {
                if (p == path && type.IsInstanceOfType(asset))
                {
                    return asset;
                }
            }
            string file = Path.Combine(diskRoot, path), folder = Path.GetDirectoryName(file);
            if (type.IsAssignableFrom(typeof(TextAsset)) && Directory.Exists(folder))
            {
                foreach (string f in Directory.GetFiles(folder).OrderBy(f => f, StringComparer.Ordinal))
                {
                    if (Path.GetFileNameWithoutExtension(f) == Path.GetFileName(file))
                    {
                        return Text(f);
                    }
                }
            }
            return null;
        }

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        /// <summary>Registered assets in the folder and its subfolders (in registration order), then the disk's text files there (by path).</summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            string prefix = path.TrimEnd('/') + "/";
            List<T> list = new List<T>();
            foreach ((string p, Object asset) in registered)
            {
                if ((prefix == "/" || p.StartsWith(prefix)) && asset is T found)
                {
                    list.Add(found);
                }
            }
            string folder = Path.Combine(diskRoot, path);
            if (typeof(T).IsAssignableFrom(typeof(TextAsset)) && Directory.Exists(folder))
            {
                foreach (string f in Directory.GetFiles(folder, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
                {
                    list.Add((T)(Object)Text(f));
                }
            }
            return list.ToArray();
        }

        // One TextAsset per file, as Unity hands out the same asset each time.
        static TextAsset Text(string file)
        {
            file = Path.GetFullPath(file);
            if (!texts.TryGetValue(file, out TextAsset asset))
            {
                texts[file] = asset = new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) };
            }
            return asset;
        }
    }
}
