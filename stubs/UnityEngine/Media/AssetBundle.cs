// Stand-in for Unity's AssetBundle (engine stand-in). There is no Unity bundle format to read: a bundle opened from
// an existing file holds no loadable assets unless the file is a zip archive, which holds its files as a folder does
// (the stand-in's bundle file); a folder opened as a bundle holds its image (.png/.jpg) and .wav files
// as Texture2D and AudioClip assets, and its .prefab files as GameObject assets, which the prefab provider (the
// Player's table) builds from the file. Async loads finish on the next frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        string m_Path;
        readonly Dictionary<string, Object> m_Loaded = new Dictionary<string, Object>();
        AssetBundle() { }

        public static AssetBundle LoadFromFile(string path)
        {
            if (string.IsNullOrEmpty(path) || !(File.Exists(path) || Directory.Exists(path))) return null;
            string full = Path.GetFullPath(path);
            if (File.Exists(full) && IsZip(full)) full = Unpack(full);
            return new AssetBundle { m_Path = full, name = Path.GetFileName(path) };
        }

        static bool IsZip(string file)
        {
            var head = new byte[4];
            using (FileStream s = File.OpenRead(file)) if (s.Read(head, 0, 4) < 4) return false;
            return head[0] == 'P' && head[1] == 'K' && head[2] == 3 && head[3] == 4;
        }

        // The archive's files, in a folder of their own.
        static string Unpack(string file)
        {
            string dir = Path.Combine(Path.GetTempPath(), "bundle-" + Guid.NewGuid().ToString("N"));
            using (var zip = new ZipArchive(File.OpenRead(file), ZipArchiveMode.Read))
                foreach (ZipArchiveEntry e in zip.Entries)
                {
                    if (e.Name.Length == 0) continue;
                    string target = Path.Combine(dir, e.FullName);
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    using (Stream from = e.Open(), to = File.Create(target)) from.CopyTo(to);
                }
            return dir;
        }
        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            var req = new AssetBundleCreateRequest();
            Engine.Post(() => { req.assetBundle = LoadFromFile(path); req.Done(); });
            return req;
        }

        // Asset names as Unity lists them: lower-case paths, here relative to the bundle folder.
        IEnumerable<string> Files() => Directory.Exists(m_Path)
            ? Directory.GetFiles(m_Path, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal)
            : Enumerable.Empty<string>();
        string AssetName(string file) => file.Substring(m_Path.Length).TrimStart(Path.DirectorySeparatorChar, '/').Replace('\\', '/').ToLowerInvariant();
        public string[] GetAllAssetNames() => Files().Select(AssetName).ToArray();

        string Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            string n = name.Replace('\\', '/').ToLowerInvariant();
            return Files().FirstOrDefault(f => AssetName(f) == n || Path.GetFileNameWithoutExtension(f).ToLowerInvariant() == n || Path.GetFileName(f).ToLowerInvariant() == n);
        }
        Object Load(string file)
        {
            if (m_Loaded.TryGetValue(file, out Object o) && o != null) return o;
            string ext = Path.GetExtension(file).ToLowerInvariant();
            o = null;
            if (ext == ".png" || ext == ".jpg" || ext == ".jpeg")
            {
                var tex = new Texture2D(2, 2) { name = Path.GetFileNameWithoutExtension(file) };
                if (tex.LoadImage(File.ReadAllBytes(file))) o = tex;
            }
            else if (ext == ".wav") o = AudioClip.FromWav(File.ReadAllBytes(file), Path.GetFileNameWithoutExtension(file));
            else if (ext == ".prefab") o = Engine.PrefabProvider?.Invoke(file);
            if (o != null) m_Loaded[file] = o;
            return o;
        }

        public T LoadAsset<T>(string name) where T : Object => (T)LoadAsset(name, typeof(T));
        public Object LoadAsset(string name, Type type)
        {
            string file = Find(name);
            Object o = file == null ? null : Load(file);
            return o != null && type.IsInstanceOfType(o) ? o : null;
        }
        public Object[] LoadAllAssets() => LoadAllAssets(typeof(Object));
        public T[] LoadAllAssets<T>() where T : Object => LoadAllAssets(typeof(T)).Cast<T>().ToArray();
        public Object[] LoadAllAssets(Type type)
        {
            return Files().Select(Load).Where(o => o != null && type.IsInstanceOfType(o)).ToArray();
        }

        public AssetBundleRequest LoadAssetAsync<T>(string name) => LoadAssetAsync(name, typeof(T));
        public AssetBundleRequest LoadAssetAsync(string name, Type type) => Later(() => { Object o = LoadAsset(name, type); return o == null ? new Object[0] : new[] { o }; });
        public AssetBundleRequest LoadAllAssetsAsync<T>() => LoadAllAssetsAsync(typeof(T));
        public AssetBundleRequest LoadAllAssetsAsync(Type type) => Later(() => LoadAllAssets(type));
        static AssetBundleRequest Later(Func<Object[]> load)
        {
            var req = new AssetBundleRequest();
            Engine.Post(() => { try { req.allAssets = load(); } finally { req.Done(); } });
            return req;
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
        internal void Done() => Complete();
    }

    public class AssetBundleRequest : AsyncOperation
    {
        Object[] m_All = new Object[0];
        public Object asset => m_All.Length > 0 ? m_All[0] : null;
        public Object[] allAssets { get => m_All; internal set => m_All = value ?? new Object[0]; }
        internal void Done() => Complete();
    }
}
