// Stand-in for Unity's cameras, renderers and lights (Unity engine): no picture is drawn; each keeps
// its state as values, and a renderer counts as visible while its bounds overlap the main camera's
// view.
using System;
using System.Linq;

namespace UnityEngine
{
    public partial class Camera : Behaviour
    {
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;

        public float aspect { get { return (float)Screen.width / Screen.height; } }

        /// <summary>The first enabled camera tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                return Engine.FindObjects(typeof(Camera)).Cast<Camera>()
                    .FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));
            }
        }

        /// <summary>The world rectangle the camera sees (orthographic).</summary>
        internal Bounds ViewBounds
        {
            get
            {
                Vector3 p = transform.position;
                return new Bounds(new Vector3(p.x, p.y, 0), new Vector3(orthographicSize * 2 * aspect, orthographicSize * 2, 0));
            }
        }
    }

    public partial class Renderer : Component
    {
        private bool _enabled = true;
        private Material _sharedMaterial;
        [NonSerialized]
        private bool _instanced;
        [NonSerialized]
        internal bool wasVisible;

        public bool enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        internal override bool IsEnabledSelf { get { return _enabled; } }

        public Material sharedMaterial
        {
            get { return _sharedMaterial; }
            set
            {
                _sharedMaterial = value;
                _instanced = false;
            }
        }

        /// <summary>As in Unity, the first read gives this renderer its own copy of the material.</summary>
        public Material material
        {
            get
            {
                if (!_instanced && _sharedMaterial != null)
                {
                    _sharedMaterial = new Material(_sharedMaterial);
                    _instanced = true;
                }
                return _sharedMaterial;
            }
            set
            {
                _sharedMaterial = value;
                _instanced = true;
            }
        }

        /// <summary>The size of what is drawn, before the transform's scale.</summary>
        public Bounds localBounds { get; set; } = new Bounds(Vector3.zero, Vector3.one);

        public Bounds bounds
        {
            get
            {
                Bounds local = LocalBoundsForDrawing;
                Vector3 scale = transform.lossyScale;
                Vector3 size = Vector3.Scale(local.size, new Vector3(Math.Abs(scale.x), Math.Abs(scale.y), Math.Abs(scale.z)));
                return new Bounds(transform.TransformPoint(local.center), size);
            }
        }

        internal virtual Bounds LocalBoundsForDrawing { get { return localBounds; } }
    }

    public partial class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }

        public Vector2 size
        {
            get { return LocalBoundsForDrawing.size; }
            set { localBounds = new Bounds(Vector3.zero, value); }
        }

        internal override Bounds LocalBoundsForDrawing
        {
            get { return sprite != null ? sprite.bounds : localBounds; }
        }
    }

    public partial class MeshRenderer : Renderer
    {
    }

    public partial class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
        public Color color { get; set; } = Color.white;
    }
}
