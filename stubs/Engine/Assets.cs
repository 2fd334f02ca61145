// Stand-in of the Unity engine: assets and scene components that keep state but draw nothing (Material, Texture2D, Sprite, Font, TextAsset, Resources, Renderer, Camera, Rigidbody, BoxCollider).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public class Material : Object
    {
        readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
        readonly Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();

        /// <summary>
        /// Unity's Material has no parameterless constructor and needs a shader; here a blank
        /// material is made without one.
        /// </summary>
        public Material() { name = "Material"; }

        public Material(Material source)
        {
            name = source.name;
            mainTexture = source.mainTexture;
            color = source.color;
            offsets = new Dictionary<string, Vector2>(source.offsets);
            scales = new Dictionary<string, Vector2>(source.scales);
        }

        public Texture mainTexture { get; set; }
        public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
        public void SetTextureOffset(string name, Vector2 value) => offsets[name] = value;
        public Vector2 GetTextureOffset(string name) => offsets.TryGetValue(name, out Vector2 v) ? v : Vector2.zero;
        public void SetTextureScale(string name, Vector2 value) => scales[name] = value;
        public Vector2 GetTextureScale(string name) => scales.TryGetValue(name, out Vector2 v) ? v : Vector2.one;
    }

    public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }

    public class Texture : Object
    {
        protected Texture() { }
        public int width { get; internal set; }
        public int height { get; internal set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        /// <summary>
        /// mipChain is ignored; Unity would allocate mipmap levels when it is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            format = textureFormat;
        }

        public TextureFormat format { get; }

        // Nothing is drawn, so a capture stays blank.
        public void ReadPixels(Rect source, int destX, int destY) { }
        /// <summary>
        /// Does nothing; in Unity, Apply uploads the pixel changes to the GPU.
        /// </summary>
        public void Apply() { }

        // A real PNG of width x height black RGB pixels.
        public byte[] EncodeToPNG()
        {
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            byte[] header = new byte[13];
            BigEndian(header, 0, (uint)width);
            BigEndian(header, 4, (uint)height);
            header[8] = 8;
            header[9] = 2;
            Chunk(png, "IHDR", header);
            MemoryStream pixels = new MemoryStream();
            using (ZLibStream z = new ZLibStream(pixels, CompressionLevel.Optimal, true))
            {
                byte[] row = new byte[1 + 3 * width];
                for (int y = 0; y < height; y++) z.Write(row);
            }
            Chunk(png, "IDAT", pixels.ToArray());
            Chunk(png, "IEND", Array.Empty<byte>());
            return png.ToArray();
        }

        static void BigEndian(byte[] b, int at, uint v)
        {
            b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] b = new byte[12 + data.Length];
            BigEndian(b, 0, (uint)data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, b, 4);
            data.CopyTo(b, 8);
            uint crc = 0xFFFFFFFFu;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                crc ^= b[i];
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            BigEndian(b, 8 + data.Length, ~crc);
            s.Write(b);
        }
    }

    public class Sprite : Object
    {
        Sprite() { }
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture == null ? "" : texture.name };
    }

    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public struct CharacterInfo
    {
        public int advance;
    }

    public class Font : Object
    {
        public Font() { name = "Font"; }
        public Font(string name) { this.name = name; }

        /// <summary>
        /// Does nothing; Unity would render these characters into the font texture.
        /// </summary>
        public void RequestCharactersInTexture(string characters, int size = 0, FontStyle style = FontStyle.Normal) { }

        // Half the size for narrow characters, the full size for wide (CJK) ones.
        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size = 0, FontStyle style = FontStyle.Normal)
        {
            // Always returns true with an estimated advance, while Unity returns false for a
            // character not yet in the font texture.
            if (size <= 0) size = 14;
            info = new CharacterInfo { advance = ch >= 0x1100 ? size : (size + 1) / 2 };
            return true;
        }
    }

    public class TextAsset : Object
    {
        public TextAsset() : this("") { }
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        // A registered prefab first, then Resources/<path>.csv, .txt or .png next to the program.
        static Object Load(string path, Type type)
        {
            if (path == null) return null;
            if (Engine.prefabs.TryGetValue(path, out GameObject prefab) && type.IsInstanceOfType(prefab)) return prefab;
            string root = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            foreach (string ext in new[] { ".csv", ".txt", ".png" })
            {
                string file = root + ext;
                if (!File.Exists(file)) continue;
                if (!cache.TryGetValue(file, out Object asset))
                {
                    asset = ext == ".png" ? ReadPng(file) : new TextAsset(File.ReadAllText(file, Encoding.UTF8));
                    asset.name = Path.GetFileName(path);
                    cache[file] = asset;
                }
                if (type.IsInstanceOfType(asset)) return asset;
            }
            return null;
        }

        static Texture2D ReadPng(string file)
        {
            byte[] b = new byte[24];
            using (FileStream s = File.OpenRead(file)) s.ReadAtLeast(b, 24, false);
            int w = (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19];
            int h = (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23];
            return new Texture2D(w, h);
        }

        internal static void Reset() => cache.Clear();
    }

    public class Renderer : Component
    {
        Material mat;
        /// <summary>
        /// A blank material is made on first read; Unity's renderer instead returns a copy of its
        /// shared material.
        /// </summary>
        public Material material { get => mat ??= new Material(); set => mat = value; }
    }

    // Top-down: looks down -y from its position; screen up is world +z.
    public class Camera : Behaviour
    {
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;

        /// <summary>
        /// Ignores the camera's rotation and the orthographic flag, unlike Unity, which applies the
        /// full transform and projection.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            float ppu = Screen.height / (2f * orthographicSize);
            return new Vector3(Screen.width * 0.5f + (p.x - c.x) * ppu, Screen.height * 0.5f + (p.z - c.z) * ppu, c.y - p.y);
        }
    }

    public class Rigidbody : Component
    {
        public bool useGravity { get; set; } = true;
        public Vector3 velocity { get; set; }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
        public Vector3 center { get; set; }
    }
}
