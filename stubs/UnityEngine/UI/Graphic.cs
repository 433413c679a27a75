// Stand-in for UnityEngine.UI's graphics (Unity's uGUI package): Graphic, Image, RawImage and Text
// keep what they would draw as values; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        private static Material _defaultMaterial;
        private Material _material;

        public Color color { get; set; } = Color.white;

        /// <summary>Whether the graphic catches the pointer; kept as a value (no raycasts here).</summary>
        public bool raycastTarget { get; set; } = true;

        /// <summary>The material set on this graphic, else the default UI material that every graphic
        /// shares, as in Unity.</summary>
        public virtual Material material
        {
            get
            {
                if (_material != null)
                {
                    return _material;
                }
                if (_defaultMaterial == null)
                {
                    _defaultMaterial = new Material(Shader.Find("UI/Default")) { name = "Default UI Material" };
                }
                return _defaultMaterial;
            }
            set { _material = value; }
        }

        public virtual void SetNativeSize()
        {
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        private float _fillAmount = 1f;

        public Sprite sprite { get; set; }

        public float fillAmount
        {
            get { return _fillAmount; }
            set { _fillAmount = Mathf.Clamp01(value); }
        }

        /// <summary>Sizes the rect to the sprite's pixels (100 pixels a unit, the canvas default).</summary>
        public override void SetNativeSize()
        {
            var rect = transform as RectTransform;
            if (sprite != null && rect != null)
            {
                rect.sizeDelta = new Vector2(sprite.bounds.size.x, sprite.bounds.size.y) * 100f;
            }
        }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }

    public class Text : MaskableGraphic
    {
        private string _text = "";

        public Font font { get; set; }

        /// <summary>Null is kept as the empty string, as in Unity.</summary>
        public virtual string text
        {
            get { return _text; }
            set { _text = value ?? ""; }
        }
    }
}
