// Stand-in for TextMesh Pro (TMP_Text, TextMeshProUGUI, TextMeshPro, TMP_InputField, TMP_Dropdown, TMP_Settings, TMP_StyleSheet, TMP_Style): text components that store their values; the input field and dropdown fire onValueChanged as Unity's (not the ...WithoutNotify setters).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions
    {
        TopLeft = 257, Top = 258, TopRight = 260, Left = 513, Center = 514, Right = 516, BottomLeft = 1025, Bottom = 1026, BottomRight = 1028,
        Justified = 544, Midline = 4610
    }
    [Flags]
    public enum FontStyles { Normal = 0, Bold = 1, Italic = 2, Underline = 4, LowerCase = 8, UpperCase = 16, SmallCaps = 32, Strikethrough = 64 }

    [Serializable]
    public class TMP_Style
    {
        [SerializeField] string m_Name;
        [SerializeField] int m_HashCode;
        [SerializeField] string m_OpeningDefinition;
        [SerializeField] string m_ClosingDefinition;
        /// <summary>
        /// The hash is string.GetHashCode of the name as written, not TMP's own hash, so
        /// GetStyle(int) matches only codes taken from these objects and tells "h1" from "H1",
        /// while GetStyle(string) ignores case.
        /// </summary>
        public TMP_Style(string name, string opening, string closing) { m_Name = name; m_HashCode = name == null ? 0 : name.GetHashCode(); m_OpeningDefinition = opening; m_ClosingDefinition = closing; }
        public string name { get { return m_Name; } set { m_Name = value; } }
        public int hashCode { get { return m_HashCode; } }
        public string styleOpeningDefinition { get { return m_OpeningDefinition; } }
        public string styleClosingDefinition { get { return m_ClosingDefinition; } }
        public static TMP_Style NormalStyle { get; } = new TMP_Style("Normal", string.Empty, string.Empty);
    }

    [Serializable]
    public class TMP_StyleSheet : ScriptableObject
    {
        [SerializeField] List<TMP_Style> m_StyleList = new List<TMP_Style>();
        public List<TMP_Style> styles { get { return m_StyleList; } }
        /// <summary>The style of that name, or null.</summary>
        public TMP_Style GetStyle(string name)
        {
            foreach (TMP_Style s in m_StyleList)
                if (string.Equals(s.name, name, StringComparison.OrdinalIgnoreCase)) return s;
            return null;
        }
        public TMP_Style GetStyle(int hashCode)
        {
            foreach (TMP_Style s in m_StyleList) if (s.hashCode == hashCode) return s;
            return null;
        }
    }

    /// <summary>TMP's project settings; the default style sheet holds the styles the game asks for (h1, h2, h3, caption, normal) with no markup.</summary>
    public class TMP_Settings : ScriptableObject
    {
        static TMP_StyleSheet _defaultStyleSheet;
        public static TMP_StyleSheet defaultStyleSheet
        {
            get
            {
                if (_defaultStyleSheet == null)
                {
                    _defaultStyleSheet = CreateInstance<TMP_StyleSheet>();
                    foreach (string n in new[] { "Normal", "H1", "H2", "H3", "Caption" })
                        _defaultStyleSheet.styles.Add(new TMP_Style(n, string.Empty, string.Empty));
                }
                return _defaultStyleSheet;
            }
            set { _defaultStyleSheet = value; }
        }
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = string.Empty;
        [SerializeField] protected float m_fontSize = 36f;
        [SerializeField] protected FontStyles m_fontStyle = FontStyles.Normal;
        [SerializeField] protected TextAlignmentOptions m_textAlignment = TextAlignmentOptions.TopLeft;
        [SerializeField] protected bool m_isRichText = true;
        [SerializeField] protected bool m_enableWordWrapping = true;
        [SerializeField] protected TMP_Style m_TextStyle;

        public virtual string text
        {
            get { return m_text; }
            set { if (m_text == value) return; m_text = value ?? string.Empty; SetVerticesDirty(); SetLayoutDirty(); }
        }
        public void SetText(string sourceText) { text = sourceText; }
        public float fontSize { get { return m_fontSize; } set { m_fontSize = value; SetVerticesDirty(); } }
        public FontStyles fontStyle { get { return m_fontStyle; } set { m_fontStyle = value; SetVerticesDirty(); } }
        public TextAlignmentOptions alignment { get { return m_textAlignment; } set { m_textAlignment = value; SetVerticesDirty(); } }
        public bool richText { get { return m_isRichText; } set { m_isRichText = value; SetVerticesDirty(); } }
        public bool enableWordWrapping { get { return m_enableWordWrapping; } set { m_enableWordWrapping = value; SetVerticesDirty(); } }
        public TMP_Style textStyle { get { return m_TextStyle ?? TMP_Style.NormalStyle; } set { m_TextStyle = value; SetVerticesDirty(); } }
        /// <summary>
        /// Auto-sizing and its bounds are only stored: nothing here changes fontSize to fit, unlike
        /// TMP, which sizes the text between fontSizeMin and fontSizeMax.
        /// </summary>
        public bool enableAutoSizing { get; set; }
        public float fontSizeMin { get; set; }
        public float fontSizeMax { get; set; }
        /// <summary>
        /// A rough estimate, not TMP's glyph measurement: half the font size per character, so
        /// "Hello" at size 36 gives 5 × 36 × 0.5 = 90.
        /// </summary>
        public float preferredWidth { get { return m_text.Length * m_fontSize * 0.5f; } }
        /// <summary>
        /// Font size per line: "a\nb" at 36 gives 2 × 36 = 72; wrapping and line spacing are not
        /// counted.
        /// </summary>
        public float preferredHeight { get { return m_text.Split('\n').Length * m_fontSize; } }
        /// <summary>
        /// Empty here, whereas TMP regenerates the text geometry at once.
        /// </summary>
        public virtual void ForceMeshUpdate() { }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }

    public class TMP_InputField : Selectable
    {
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SelectionEvent : UnityEvent<string> { }

        [SerializeField] protected TMP_Text m_TextComponent;
        [SerializeField] protected Graphic m_Placeholder;
        [SerializeField] protected string m_Text = string.Empty;
        [SerializeField] int m_CharacterLimit;
        [SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] SubmitEvent m_OnSubmit = new SubmitEvent();
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [NonSerialized] bool m_AllowInput;

        protected TMP_InputField() { }
        public string text { get { return m_Text; } set { SetText(value, true); } }
        public void SetTextWithoutNotify(string input) { SetText(input, false); }
        protected void SetText(string value, bool sendCallback)
        {
            if (value == null) value = "";
            if (m_CharacterLimit > 0 && value.Length > m_CharacterLimit) value = value.Substring(0, m_CharacterLimit);
            if (m_Text == value) return;
            m_Text = value;
            if (m_TextComponent != null) m_TextComponent.text = m_Text;
            if (m_Placeholder != null) m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
            if (sendCallback) m_OnValueChanged.Invoke(m_Text);
        }
        public TMP_Text textComponent { get { return m_TextComponent; } set { m_TextComponent = value; } }
        public Graphic placeholder { get { return m_Placeholder; } set { m_Placeholder = value; } }
        public int characterLimit { get { return m_CharacterLimit; } set { m_CharacterLimit = value; } }
        public bool isFocused { get { return m_AllowInput; } }
        public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
        public SubmitEvent onSubmit { get { return m_OnSubmit; } set { m_OnSubmit = value; } }
        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        /// <summary>
        /// Only sets the flag read by isFocused; no caret, keyboard or key handling follows, and
        /// this class never invokes onSubmit, unlike TMP, which fires it on Enter.
        /// </summary>
        public void ActivateInputField() { if (IsInteractable() && isActiveAndEnabled) m_AllowInput = true; }
        public void DeactivateInputField(bool clearSelection = false)
        {
            if (!m_AllowInput) return;
            m_AllowInput = false;
            m_OnEndEdit.Invoke(m_Text);
        }
        public override void OnSelect(BaseEventData eventData) { base.OnSelect(eventData); ActivateInputField(); }
        public override void OnDeselect(BaseEventData eventData) { DeactivateInputField(); base.OnDeselect(eventData); }
    }

    public class TMP_Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] string m_Text;
            [SerializeField] Sprite m_Image;
            public OptionData() { }
            public OptionData(string text) { m_Text = text; }
            public OptionData(Sprite image) { m_Image = image; }
            public OptionData(string text, Sprite image) { m_Text = text; m_Image = image; }
            public string text { get { return m_Text; } set { m_Text = value; } }
            public Sprite image { get { return m_Image; } set { m_Image = value; } }
        }
        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] TMP_Text m_CaptionText;
        [SerializeField] int m_Value;
        [SerializeField] List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] DropdownEvent m_OnValueChanged = new DropdownEvent();

        protected TMP_Dropdown() { }
        public TMP_Text captionText { get { return m_CaptionText; } set { m_CaptionText = value; RefreshShownValue(); } }
        public List<OptionData> options { get { return m_Options; } set { m_Options = value; RefreshShownValue(); } }
        public DropdownEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public int value { get { return m_Value; } set { SetValue(value, true); } }
        public void SetValueWithoutNotify(int input) { SetValue(input, false); }
        void SetValue(int value, bool sendCallback)
        {
            if (value == m_Value || m_Options.Count == 0) return;
            m_Value = Mathf.Clamp(value, 0, m_Options.Count - 1);
            RefreshShownValue();
            if (sendCallback) m_OnValueChanged.Invoke(m_Value);
        }
        public void RefreshShownValue()
        {
            if (m_CaptionText != null) m_CaptionText.text = m_Value >= 0 && m_Value < m_Options.Count ? m_Options[m_Value].text ?? "" : "";
        }
        public void AddOptions(List<OptionData> options) { m_Options.AddRange(options); RefreshShownValue(); }
        public void AddOptions(List<string> options) { foreach (string s in options) m_Options.Add(new OptionData(s)); RefreshShownValue(); }
        public void AddOptions(List<Sprite> options) { foreach (Sprite s in options) m_Options.Add(new OptionData(s)); RefreshShownValue(); }
        public void ClearOptions() { m_Options.Clear(); m_Value = 0; RefreshShownValue(); }
    }
}
