// Stand-in for Unity's AssetBundle read from zip bytes (headless): a .png/.jpg entry is a Texture2D (or a Sprite over
// the whole texture when a Sprite is asked for), an entry named AssetBundleManifest the manifest, any other a TextAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public class AssetBundleManifest : Object { }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public class AssetBundle : Object
    {
        readonly Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>();
        readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        AssetBundle() { }

        // The bundle in the zip bytes, or null when they are not a zip.
        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            try
            {
                var bundle = new AssetBundle();
                using (var zip = new ZipArchive(new MemoryStream(binary), ZipArchiveMode.Read))
                    foreach (var entry in zip.Entries)
                    {
                        if (entry.Name == "") continue;
                        using (var stream = entry.Open())
                        using (var copy = new MemoryStream())
                        {
                            stream.CopyTo(copy);
                            bundle.entries[entry.FullName.ToLowerInvariant()] = copy.ToArray();
                        }
                    }
                return bundle;
            }
            catch (InvalidDataException)
            {
                return null;
            }
        }

        public string[] GetAllAssetNames() { return entries.Keys.ToArray(); }

        public bool Contains(string name) { return Find(name) != null; }

        public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }

        // The asset of that path or file name (with or without extension, any case), or null when it is not of the type.
        public Object LoadAsset(string name, Type type)
        {
            var key = Find(name);
            if (key == null) return null;
            bool sprite = type == typeof(Sprite);
            if (!loaded.TryGetValue(sprite ? key + ":sprite" : key, out var asset))
            {
                var ext = Path.GetExtension(key);
                if (ext == ".png" || ext == ".jpg" || ext == ".jpeg")
                {
                    var texture = new Texture2D(8, 8);
                    texture.LoadImage(entries[key]);
                    asset = sprite ? Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f)) : texture;
                }
                else if (Path.GetFileNameWithoutExtension(key) == "assetbundlemanifest") asset = new AssetBundleManifest();
                else asset = new TextAsset(entries[key]);
                asset.name = Path.GetFileNameWithoutExtension(key);
                loaded[sprite ? key + ":sprite" : key] = asset;
            }
            return type.IsInstanceOfType(asset) ? asset : null;
        }

        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            var request = new AssetBundleRequest { asset = LoadAsset(name, type) };
            request.Complete();
            return request;
        }

        string Find(string name)
        {
            var n = name.ToLowerInvariant();
            if (entries.ContainsKey(n)) return n;
            return entries.Keys.FirstOrDefault(k => Path.GetFileName(k) == n || Path.GetFileNameWithoutExtension(k) == n);
        }
    }
}
