// Stand-in for Unity's asset types and Resources (Unity engine): text assets are read from the
// game's Resources folder; art (sprites, fonts, clips, materials, textures) is a blank placeholder
// named after its path; prefabs are what the host registered under their path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; private set; }
    }

    public class Texture : Object
    {
        public int width { get; set; } = 1;
        public int height { get; set; } = 1;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class CustomRenderTexture : RenderTexture
    {
        public CustomRenderTexture(int width, int height)
            : base(width, height, 0)
        {
        }
    }

    public sealed class Sprite : Object
    {
        /// <summary>Host side: a blank sprite of the given size in world units.</summary>
        public Sprite(string name, Vector2 size)
        {
            this.name = name;
            bounds = new Bounds(Vector3.zero, new Vector3(size.x, size.y, 0));
        }

        public Bounds bounds { get; private set; }
    }

    public sealed class Font : Object
    {
        public Font(string name)
        {
            this.name = name;
        }
    }

    public sealed class AudioClip : Object
    {
        /// <summary>Host side: a silent clip; its length defaults to one second.</summary>
        public AudioClip(string name, float length = 1f)
        {
            this.name = name;
            this.length = length;
        }

        public float length { get; set; }
    }

    public sealed class Shader : Object
    {
        private Shader(string name)
        {
            this.name = name;
        }

        public static Shader Find(string name)
        {
            return new Shader(name);
        }
    }

    /// <summary>A material keeps its named properties as values.</summary>
    public class Material : Object
    {
        private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, Vector4> _vectors = new Dictionary<string, Vector4>();

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader == null ? "Material" : shader.name;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            renderQueue = source.renderQueue;
            _floats = new Dictionary<string, float>(source._floats);
            _colors = new Dictionary<string, Color>(source._colors);
            _vectors = new Dictionary<string, Vector4>(source._vectors);
        }

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 3000;

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public float GetFloat(string name)
        {
            float value;
            return _floats.TryGetValue(name, out value) ? value : 0f;
        }

        public void SetFloat(string name, float value)
        {
            _floats[name] = value;
        }

        public Color GetColor(string name)
        {
            Color value;
            return _colors.TryGetValue(name, out value) ? value : Color.white;
        }

        public void SetColor(string name, Color value)
        {
            _colors[name] = value;
        }

        public Vector4 GetVector(string name)
        {
            Vector4 value;
            return _vectors.TryGetValue(name, out value) ? value : new Vector4();
        }

        public void SetVector(string name, Vector4 value)
        {
            _vectors[name] = value;
        }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>();

        /// <summary>The game's Resources folder, shipped beside the program.</summary>
        public static string FolderPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path)
        {
            return Load(path, null);
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        private static Object Load(string path, Type type)
        {
            string key = path + "|" + type;
            Object found;
            if (_loaded.TryGetValue(key, out found))
            {
                return found;
            }
            found = Engine.FindPrefab(path);
            if (found == null)
            {
                string file = Directory.Exists(Path.GetDirectoryName(Path.Combine(FolderPath, path)))
                    ? Directory.GetFiles(Path.GetDirectoryName(Path.Combine(FolderPath, path)), Path.GetFileName(path) + ".*").FirstOrDefault()
                    : null;
                found = file != null ? FromFile(path, file, type) : Placeholder(path, type);
            }
            if (found != null)
            {
                _loaded[key] = found;
            }
            return found;
        }

        private static Object FromFile(string path, string file, Type type)
        {
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".txt":
                case ".csv":
                case ".json":
                case ".xml":
                case ".bytes":
                    return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
                case ".ttf":
                case ".otf":
                    return Placeholder(path, type ?? typeof(Font));
                case ".wav":
                case ".ogg":
                case ".mp3":
                    return Placeholder(path, type ?? typeof(AudioClip));
                case ".mat":
                    return Placeholder(path, type ?? typeof(Material));
                default:
                    return Placeholder(path, type ?? typeof(Texture2D));
            }
        }

        private static Object Placeholder(string path, Type type)
        {
            string name = Path.GetFileName(path);
            if (type == typeof(Sprite))
            {
                return new Sprite(name, Vector2.one);
            }
            if (type == typeof(Font))
            {
                return new Font(name);
            }
            if (type == typeof(AudioClip))
            {
                return new AudioClip(name);
            }
            if (type == typeof(Material))
            {
                return new Material(Shader.Find("Sprites/Default")) { name = name };
            }
            if (type == typeof(Texture2D) || type == typeof(Texture))
            {
                return new Texture2D(1, 1) { name = name };
            }
            return null;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            var operation = new AsyncOperation();
            operation.Finish();
            return operation;
        }

        internal static void Reset()
        {
            _loaded.Clear();
        }
    }
}
