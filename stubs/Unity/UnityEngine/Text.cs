// Stand-in for UnityEngine's text types (Font, FontStyle, TextAnchor, wrap modes, TextGenerator, TextGenerationSettings), RectOffset, TouchScreenKeyboard and DrivenRectTransformTracker: declarations that store values.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }
    public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }
    public enum HorizontalWrapMode { Wrap = 0, Overflow = 1 }
    public enum VerticalWrapMode { Truncate = 0, Overflow = 1 }

    public sealed class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
        public int fontSize { get; set; }
        public bool dynamic { get { return true; } }
    }

    public struct TextGenerationSettings
    {
        public Font font;
        public Color color;
        public int fontSize;
        public float lineSpacing;
        public bool richText;
        public float scaleFactor;
        public FontStyle fontStyle;
        public TextAnchor textAnchor;
        public bool alignByGeometry;
        public bool resizeTextForBestFit;
        public int resizeTextMinSize;
        public int resizeTextMaxSize;
        public bool updateBounds;
        public VerticalWrapMode verticalOverflow;
        public HorizontalWrapMode horizontalOverflow;
        public Vector2 generationExtents;
        public Vector2 pivot;
        public bool generateOutOfBounds;
    }

    /// <summary>No glyphs are laid out here: every character counts as visible.</summary>
    public sealed class TextGenerator
    {
        public TextGenerator() { }
        public TextGenerator(int initialCapacity) { }
        public int characterCountVisible { get; private set; }
        public int characterCount { get; private set; }
        public int lineCount { get; private set; }
        public bool Populate(string str, TextGenerationSettings settings)
        {
            str = str ?? "";
            characterCount = str.Length + 1;
            characterCountVisible = str.Length;
            lineCount = str.Split('\n').Length;
            return true;
        }
        /// <summary>
        /// Width is a fixed half of fontSize per character, with no font metrics; Unity measures
        /// the glyphs of the font.
        /// </summary>
        public float GetPreferredWidth(string str, TextGenerationSettings settings) { return (str ?? "").Length * settings.fontSize * 0.5f; }
        public float GetPreferredHeight(string str, TextGenerationSettings settings) { return (str ?? "").Split('\n').Length * settings.fontSize * settings.lineSpacing; }
        public void Invalidate() { }
    }

    [Serializable]
    public class RectOffset
    {
        [SerializeField] int m_Left, m_Right, m_Top, m_Bottom;
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { m_Left = left; m_Right = right; m_Top = top; m_Bottom = bottom; }
        public int left { get { return m_Left; } set { m_Left = value; } }
        public int right { get { return m_Right; } set { m_Right = value; } }
        public int top { get { return m_Top; } set { m_Top = value; } }
        public int bottom { get { return m_Bottom; } set { m_Bottom = value; } }
        public int horizontal { get { return m_Left + m_Right; } }
        public int vertical { get { return m_Top + m_Bottom; } }
    }

    public enum TouchScreenKeyboardType { Default = 0, ASCIICapable = 1, NumbersAndPunctuation = 2, URL = 3, NumberPad = 4, PhonePad = 5, NamePhonePad = 6, EmailAddress = 7 }

    public sealed class TouchScreenKeyboard
    {
        public bool active { get; set; }
        public string text { get; set; }
        /// <summary>
        /// Always false here, whatever the platform; Unity reports true on platforms with an
        /// on-screen keyboard.
        /// </summary>
        public static bool isSupported { get { return false; } }
    }

    [Flags]
    public enum DrivenTransformProperties
    {
        None = 0, All = -1, AnchoredPositionX = 2, AnchoredPositionY = 4, AnchoredPositionZ = 8, Rotation = 16, ScaleX = 32, ScaleY = 64, ScaleZ = 128,
        AnchorMinX = 256, AnchorMinY = 512, AnchorMaxX = 1024, AnchorMaxY = 2048, SizeDeltaX = 4096, SizeDeltaY = 8192, PivotX = 16384, PivotY = 32768,
        AnchoredPosition = 6, AnchoredPosition3D = 14, Scale = 224, AnchorMin = 768, AnchorMax = 3072, Anchors = 3840, SizeDelta = 12288, Pivot = 49152
    }

    /// <summary>Records which properties a layout controller drives (editor bookkeeping in Unity).</summary>
    public struct DrivenRectTransformTracker
    {
        List<(Object, RectTransform, DrivenTransformProperties)> _driven;
        public void Add(Object driver, RectTransform rectTransform, DrivenTransformProperties drivenProperties)
        {
            if (_driven == null) _driven = new List<(Object, RectTransform, DrivenTransformProperties)>();
            _driven.Add((driver, rectTransform, drivenProperties));
        }
        public void Clear() { _driven?.Clear(); }
    }
}
