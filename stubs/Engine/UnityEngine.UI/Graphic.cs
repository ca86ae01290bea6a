// Stands in for UnityEngine.UI graphics (Graphic, MaskableGraphic, Text, Image, RawImage): state kept to be read, nothing drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] protected Color m_Color = Color.white;
        [SerializeField] protected Material m_Material;
        [SerializeField] bool m_RaycastTarget = true;
        public virtual Color color { get => m_Color; set => m_Color = value; }
        public virtual Material material { get => m_Material; set => m_Material = value; }
        public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
        public RectTransform rectTransform => transform as RectTransform;
        public virtual void SetNativeSize() { }
        protected void SetSize(float w, float h) { var rt = rectTransform; rt.anchorMax = rt.anchorMin; rt.sizeDelta = new Vector2(w, h); }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = "";
        [SerializeField] Font m_Font;
        [SerializeField] int m_FontSize = 14;
        [SerializeField] FontStyle m_FontStyle = FontStyle.Normal;
        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
        public Font font { get => m_Font; set => m_Font = value; }
        public int fontSize { get => m_FontSize; set => m_FontSize = value; }
        public FontStyle fontStyle { get => m_FontStyle; set => m_FontStyle = value; }

        // Plain estimate: a character is half the font size wide, a line 1.15 font sizes high,
        // lines wrap at the rect's width.
        public virtual float preferredWidth
        {
            get { float w = 0; foreach (var l in m_Text.Split('\n')) w = Mathf.Max(w, l.Length * m_FontSize * 0.5f); return w; }
        }
        public virtual float preferredHeight
        {
            get
            {
                if (m_Text.Length == 0) return 0;
                float width = rectTransform != null ? rectTransform.rect.width : 0; int lines = 0;
                // Unity measures this with the font's glyphs; here each line wraps into
                // ceil(estimated width / rect width) lines. Example: 10 characters at size 14 in a
                // rect 40 wide give 70 / 40 = 1.75, so 2 lines, and a height of 2 × 14 × 1.15 =
                // 32.2. With no rect, or a rect of zero width, every line counts once.
                foreach (var l in m_Text.Split('\n')) lines += width > 0 ? Mathf.Max(1, Mathf.CeilToInt(l.Length * m_FontSize * 0.5f / width)) : 1;
                return lines * m_FontSize * 1.15f;
            }
        }
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
        public virtual float preferredWidth => m_Sprite == null ? 0 : m_Sprite.rect.width;
        public virtual float preferredHeight => m_Sprite == null ? 0 : m_Sprite.rect.height;
        public override void SetNativeSize() { if (m_Sprite != null) SetSize(m_Sprite.rect.width, m_Sprite.rect.height); }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;
        public Texture texture { get => m_Texture; set => m_Texture = value; }
        public override void SetNativeSize() { if (m_Texture != null) SetSize(m_Texture.width, m_Texture.height); }
    }
}
