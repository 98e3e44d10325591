// Stand-in for UnityEngine.UI graphics (Graphic, MaskableGraphic, Image, Text, Mask): declarations that store their values.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] Material m_Material;
        [SerializeField] bool m_RaycastTarget = true;
        [NonSerialized] UnityAction m_OnDirtyVertsCallback;
        [NonSerialized] UnityAction m_OnDirtyLayoutCallback;
        [NonSerialized] UnityAction m_OnDirtyMaterialCallback;

        public static Material defaultGraphicMaterial { get; } = new Material((Shader)null);
        public virtual Color color { get { return m_Color; } set { if (m_Color == value && m_Color.Equals(value)) return; m_Color = value; SetVerticesDirty(); } }
        public virtual Material material { get { return m_Material != null ? m_Material : defaultMaterial; } set { m_Material = value; SetMaterialDirty(); } }
        public virtual Material defaultMaterial { get { return defaultGraphicMaterial; } }
        public virtual Material materialForRendering { get { return material; } }
        public virtual Texture mainTexture { get { return null; } }
        public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
        public RectTransform rectTransform { get { return (RectTransform)gameObject.GetComponent(typeof(RectTransform)); } }
        public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }
        public int depth { get { return transform.GetSiblingIndex(); } }

        public virtual void SetAllDirty() { SetLayoutDirty(); SetVerticesDirty(); SetMaterialDirty(); }
        public virtual void SetLayoutDirty() { m_OnDirtyLayoutCallback?.Invoke(); }
        public virtual void SetVerticesDirty() { m_OnDirtyVertsCallback?.Invoke(); }
        public virtual void SetMaterialDirty() { m_OnDirtyMaterialCallback?.Invoke(); }
        public void RegisterDirtyLayoutCallback(UnityAction action) { m_OnDirtyLayoutCallback += action; }
        public void UnregisterDirtyLayoutCallback(UnityAction action) { m_OnDirtyLayoutCallback -= action; }
        public void RegisterDirtyVerticesCallback(UnityAction action) { m_OnDirtyVertsCallback += action; }
        public void UnregisterDirtyVerticesCallback(UnityAction action) { m_OnDirtyVertsCallback -= action; }
        public void RegisterDirtyMaterialCallback(UnityAction action) { m_OnDirtyMaterialCallback += action; }
        public void UnregisterDirtyMaterialCallback(UnityAction action) { m_OnDirtyMaterialCallback -= action; }
        /// <summary>
        /// Empty in this stub, unlike Unity, which rebuilds the geometry or material for the given
        /// update stage.
        /// </summary>
        public virtual void Rebuild(CanvasUpdate update) { }
        public virtual void SetNativeSize() { }
        /// <summary>
        /// Sets color at once and ignores duration, unlike Unity, which tweens the CanvasRenderer
        /// color over time and leaves color itself unchanged.
        /// </summary>
        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha) { color = useAlpha ? targetColor : new Color(targetColor.r, targetColor.g, targetColor.b, color.a); }
        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { Color c = color; c.a = alpha; color = c; }
        /// <summary>
        /// Only checks isActiveAndEnabled, unlike Unity, which also consults masks and raycast
        /// filters up the hierarchy.
        /// </summary>
        public virtual bool Raycast(Vector2 sp, Camera eventCamera) { return isActiveAndEnabled; }
    }

    public enum CanvasUpdate { Prelayout = 0, Layout = 1, PostLayout = 2, PreRender = 3, LatePreRender = 4, MaxUpdateValue = 5 }

    public abstract class MaskableGraphic : Graphic
    {
        [SerializeField] bool m_Maskable = true;
        public bool maskable { get { return m_Maskable; } set { m_Maskable = value; } }
        public class CullStateChangedEvent : UnityEvent<bool> { }
        public CullStateChangedEvent onCullStateChanged = new CullStateChangedEvent();
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple = 0, Sliced = 1, Tiled = 2, Filled = 3 }
        public enum FillMethod { Horizontal = 0, Vertical = 1, Radial90 = 2, Radial180 = 3, Radial360 = 4 }
        [SerializeField] Sprite m_Sprite;
        [NonSerialized] Sprite m_OverrideSprite;
        [SerializeField] Type m_Type = Type.Simple;
        [SerializeField] bool m_PreserveAspect;
        [SerializeField] bool m_FillCenter = true;
        [SerializeField] FillMethod m_FillMethod = FillMethod.Radial360;
        [SerializeField] float m_FillAmount = 1f;
        [SerializeField] bool m_FillClockwise = true;
        [SerializeField] int m_FillOrigin;
        [SerializeField] float m_AlphaHitTestMinimumThreshold;
        [SerializeField] float m_PixelsPerUnitMultiplier = 1f;

        protected Image() { }
        public Sprite sprite { get { return m_Sprite; } set { if (m_Sprite == value) return; m_Sprite = value; SetAllDirty(); } }
        public Sprite overrideSprite { get { return m_OverrideSprite ? m_OverrideSprite : sprite; } set { m_OverrideSprite = value; SetAllDirty(); } }
        public Type type { get { return m_Type; } set { m_Type = value; SetVerticesDirty(); } }
        public bool preserveAspect { get { return m_PreserveAspect; } set { m_PreserveAspect = value; } }
        public bool fillCenter { get { return m_FillCenter; } set { m_FillCenter = value; } }
        public FillMethod fillMethod { get { return m_FillMethod; } set { m_FillMethod = value; } }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); SetVerticesDirty(); } }
        public bool fillClockwise { get { return m_FillClockwise; } set { m_FillClockwise = value; } }
        public int fillOrigin { get { return m_FillOrigin; } set { m_FillOrigin = value; } }
        public float alphaHitTestMinimumThreshold { get { return m_AlphaHitTestMinimumThreshold; } set { m_AlphaHitTestMinimumThreshold = value; } }
        public float pixelsPerUnitMultiplier { get { return m_PixelsPerUnitMultiplier; } set { m_PixelsPerUnitMultiplier = value; } }
        public override Texture mainTexture { get { return overrideSprite == null ? null : overrideSprite.texture; } }
        /// <summary>
        /// Always false in this stub, unlike Unity, which reports whether the active sprite has a
        /// border.
        /// </summary>
        public bool hasBorder { get { return false; } }
        public override void SetNativeSize()
        {
            Sprite s = overrideSprite;
            // Copies the sprite rect size directly, unlike Unity, which divides it by the image's
            // pixels per unit before applying it.
            if (s != null) rectTransform.sizeDelta = s.rect.size;
        }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = string.Empty;
        [SerializeField] Font m_Font;
        [SerializeField] int m_FontSize = 14;
        [SerializeField] FontStyle m_FontStyle = FontStyle.Normal;
        [SerializeField] TextAnchor m_Alignment = TextAnchor.UpperLeft;
        [SerializeField] bool m_AlignByGeometry;
        [SerializeField] bool m_RichText = true;
        [SerializeField] HorizontalWrapMode m_HorizontalOverflow = HorizontalWrapMode.Wrap;
        [SerializeField] VerticalWrapMode m_VerticalOverflow = VerticalWrapMode.Truncate;
        [SerializeField] float m_LineSpacing = 1f;
        [SerializeField] bool m_BestFit;
        [SerializeField] int m_MinSize = 10;
        [SerializeField] int m_MaxSize = 40;
        [NonSerialized] TextGenerator m_TextCache;

        protected Text() { }
        public virtual string text
        {
            get { return m_Text; }
            set
            {
                if (string.IsNullOrEmpty(value)) { if (string.IsNullOrEmpty(m_Text)) return; m_Text = ""; SetVerticesDirty(); }
                else if (m_Text != value) { m_Text = value; SetVerticesDirty(); SetLayoutDirty(); }
            }
        }
        public Font font { get { return m_Font; } set { m_Font = value; SetAllDirty(); } }
        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; SetVerticesDirty(); } }
        public FontStyle fontStyle { get { return m_FontStyle; } set { m_FontStyle = value; SetVerticesDirty(); } }
        public TextAnchor alignment { get { return m_Alignment; } set { m_Alignment = value; SetVerticesDirty(); } }
        public bool alignByGeometry { get { return m_AlignByGeometry; } set { m_AlignByGeometry = value; } }
        public bool supportRichText { get { return m_RichText; } set { m_RichText = value; SetVerticesDirty(); } }
        public HorizontalWrapMode horizontalOverflow { get { return m_HorizontalOverflow; } set { m_HorizontalOverflow = value; SetVerticesDirty(); } }
        public VerticalWrapMode verticalOverflow { get { return m_VerticalOverflow; } set { m_VerticalOverflow = value; SetVerticesDirty(); } }
        public float lineSpacing { get { return m_LineSpacing; } set { m_LineSpacing = value; SetVerticesDirty(); } }
        public bool resizeTextForBestFit { get { return m_BestFit; } set { m_BestFit = value; SetVerticesDirty(); } }
        public int resizeTextMinSize { get { return m_MinSize; } set { m_MinSize = value; } }
        public int resizeTextMaxSize { get { return m_MaxSize; } set { m_MaxSize = value; } }
        public TextGenerator cachedTextGenerator { get { return m_TextCache ?? (m_TextCache = new TextGenerator()); } }
        /// <summary>
        /// Fixed at 1 in this stub, unlike Unity, which derives it from the canvas scale factor and
        /// the font.
        /// </summary>
        public float pixelsPerUnit { get { return 1f; } }
        /// <summary>
        /// A rough estimate rather than measured layout as in Unity: for example, "Hello" at size
        /// 14 gives 5 × 14 × 0.5 = 35.
        /// </summary>
        public virtual float preferredWidth { get { return m_Text.Length * m_FontSize * 0.5f; } }
        /// <summary>
        /// The expression equals the number of lines times font size times spacing: for example,
        /// "a\nb" at size 14 with spacing 1 gives 28.
        /// </summary>
        public virtual float preferredHeight { get { return m_FontSize * m_LineSpacing * (1 + m_Text.Split('\n').Length - 1); } }
        public TextGenerationSettings GetGenerationSettings(Vector2 extents)
        {
            return new TextGenerationSettings
            {
                generationExtents = extents, font = m_Font, fontSize = m_FontSize, fontStyle = m_FontStyle, textAnchor = m_Alignment,
                richText = m_RichText, lineSpacing = m_LineSpacing, horizontalOverflow = m_HorizontalOverflow, verticalOverflow = m_VerticalOverflow,
                resizeTextForBestFit = m_BestFit, resizeTextMinSize = m_MinSize, resizeTextMaxSize = m_MaxSize, color = color, scaleFactor = 1f, pivot = rectTransform.pivot
            };
        }
    }

    public class Mask : UIBehaviour
    {
        [SerializeField] bool m_ShowMaskGraphic = true;
        protected Mask() { }
        public bool showMaskGraphic { get { return m_ShowMaskGraphic; } set { m_ShowMaskGraphic = value; } }
        public RectTransform rectTransform { get { return (RectTransform)gameObject.GetComponent(typeof(RectTransform)); } }
        public Graphic graphic { get { return GetComponent<Graphic>(); } }
        public virtual bool MaskEnabled() { return IsActive() && graphic != null; }
    }

}
