// Stand-in for the engine's Resources and TextAsset: text assets and PNG images (as textures) read from a folder (default MissionEvent/Resources); prefabs are not written and load as null unless start/ or a test registers the object it built.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes, string name) { data = bytes; this.name = name; }
        public byte[] bytes => data;
        public string text
        {
            get
            {
                int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(data, skip, data.Length - skip);
            }
        }
        public override string ToString() => text;
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public static class Resources
    {
        static readonly string[] textExtensions = { ".txt", ".json", ".bytes", ".csv", ".xml", ".html", ".htm", ".yaml", ".fnt", ".png" };
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        static string folder;
        // Prefabs are not written: start/ and tests build the object a prefab would hold and register it under its path.
        static readonly Dictionary<string, Object> prefabs = new Dictionary<string, Object>();
        public static void RegisterPrefab(string path, Object prefab) => prefabs[path.Replace('\\', '/').Trim('/')] = prefab;

        // The folder Load reads from (EngineLoop.SetFolders sets it).
        public static string Folder
        {
            get => folder ??= Path.Combine(EngineLoop.RepoRoot, "MissionEvent", "Resources");
            set { folder = value; loaded.Clear(); }
        }

        static string FindFile(string path)
        {
            path = path.Replace('\\', '/').Trim('/');
            string dir = Path.Combine(Folder, Path.GetDirectoryName(path) ?? "");
            string name = Path.GetFileName(path);
            if (!Directory.Exists(dir)) return null;
            return Directory.GetFiles(dir).Where(f => Path.GetFileNameWithoutExtension(f) == name && textExtensions.Contains(Path.GetExtension(f).ToLowerInvariant()))
                .OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault();
        }

        static Object LoadFile(string file)
        {
            if (!loaded.TryGetValue(file, out var asset) || asset == null)
                loaded[file] = asset = file.EndsWith(".png", StringComparison.OrdinalIgnoreCase)
                    ? LoadTexture(File.ReadAllBytes(file), Path.GetFileNameWithoutExtension(file))
                    : new TextAsset(File.ReadAllBytes(file), Path.GetFileNameWithoutExtension(file));
            return asset;
        }

        // An image file is a texture with its pixels.
        internal static Texture2D LoadTexture(byte[] bytes, string name)
        {
            var texture = new Texture2D(1, 1) { name = name };
            texture.LoadImage(bytes);
            return texture;
        }

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (string.IsNullOrEmpty(path)) return null;
            if (prefabs.TryGetValue(path.Replace('\\', '/').Trim('/'), out var prefab) && prefab != null)
                return systemTypeInstance.IsInstanceOfType(prefab) ? prefab : null;
            var file = FindFile(path);
            if (file == null) return null;
            var asset = LoadFile(file);
            return systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
        }
        public static ResourceRequest LoadAsync(string path) => LoadAsync(path, typeof(Object));
        public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            // The request is finished before it is returned: the asset is already set and isDone
            // is already true, unlike Unity, where a ResourceRequest finishes on a later frame.
            var r = new ResourceRequest { asset = Load(path, type) };
            r.Complete();
            return r;
        }

        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));
        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            string dir = Path.Combine(Folder, path.Replace('\\', '/').Trim('/'));
            if (!Directory.Exists(dir)) return new Object[0];
            return Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal)
                .Where(f => textExtensions.Contains(Path.GetExtension(f).ToLowerInvariant()))
                .Select(LoadFile).Where(systemTypeInstance.IsInstanceOfType).ToArray();
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object => FindObjectsOfTypeAll(typeof(T)).Cast<T>().ToArray();
        public static Object[] FindObjectsOfTypeAll(Type type) =>
            EngineLoop.FindObjects(type, true).Concat(loaded.Values.Where(a => a != null && type.IsInstanceOfType(a))).ToArray();

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Nothing is unloaded in this stub and the cached assets stay in place. It only hands
            // back an operation that is already done, unlike Unity, which frees unused assets.
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }
    }
}
