// Stand-in for the engine's UI graphics (Graphic, Text, Image, Shadow): they hold what they would show; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        static Material defaultMaterial;
        Material _material;
        public virtual Color color { get; set; } = Color.white;
        public virtual Material material
        {
            get => _material ?? (defaultMaterial ??= new Material(Shader.Find("UI/Default")));
            set => _material = value;
        }
        public RectTransform rectTransform => transform as RectTransform;
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        string _text = "";
        public virtual string text { get => _text; set => _text = value ?? ""; }
    }

    public class Image : MaskableGraphic
    {
        float _fillAmount = 1f;
        public Sprite sprite { get; set; }
        public float fillAmount { get => _fillAmount; set => _fillAmount = Mathf.Clamp01(value); }
    }

    public abstract class BaseMeshEffect : UIBehaviour { }

    /// <summary>
    /// Adds nothing to the mesh in this stub; Unity's Shadow draws an offset copy.
    /// </summary>
    public class Shadow : BaseMeshEffect { }
}
