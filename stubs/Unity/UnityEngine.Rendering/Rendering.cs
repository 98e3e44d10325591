// Stand-in for UnityEngine.Rendering (CommandBuffer, RenderTargetIdentifier) and the post-processing stack UnityEngine.Rendering.PostProcessing (settings with parameter overrides, effect renderers, render context, property sheets): declarations that store values; nothing renders.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.Rendering
{
    public struct RenderTargetIdentifier
    {
        public RenderTargetIdentifier(Texture tex) { texture = tex; }
        internal Texture texture;
        public static implicit operator RenderTargetIdentifier(Texture tex) { return new RenderTargetIdentifier(tex); }
    }

    /// <summary>
    /// This stub records no commands, so Clear and Dispose do nothing, whereas Unity's
    /// CommandBuffer holds a native command list that Dispose releases.
    /// </summary>
    public class CommandBuffer : IDisposable
    {
        public string name { get; set; }
        public void Clear() { }
        public void Dispose() { }
    }

    namespace PostProcessing
    {
        public enum PostProcessEvent { BeforeTransparent = 0, BeforeStack = 1, AfterStack = 2 }

        [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
        public sealed class PostProcessAttribute : Attribute
        {
            public readonly Type renderer;
            public readonly PostProcessEvent eventType;
            public readonly string menuItem;
            public readonly bool allowInSceneView;
            public PostProcessAttribute(Type renderer, PostProcessEvent eventType, string menuItem, bool allowInSceneView = true)
            {
                this.renderer = renderer; this.eventType = eventType; this.menuItem = menuItem; this.allowInSceneView = allowInSceneView;
            }
        }

        public abstract class ParameterOverride
        {
            public bool overrideState;
        }

        [Serializable]
        public class ParameterOverride<T> : ParameterOverride
        {
            public T value;
            public ParameterOverride() : this(default(T), false) { }
            public ParameterOverride(T value) : this(value, false) { }
            public ParameterOverride(T value, bool overrideState) { this.value = value; this.overrideState = overrideState; }
            public static implicit operator T(ParameterOverride<T> prop) { return prop.value; }
        }

        [Serializable] public sealed class FloatParameter : ParameterOverride<float> { }
        [Serializable] public sealed class Vector2Parameter : ParameterOverride<Vector2>
        {
            public static implicit operator Vector4(Vector2Parameter prop) { return prop.value; }
        }

        /// <summary>
        /// This stub's settings class is empty, whereas the library's settings class has members
        /// such as the enabled parameter that effects read.
        /// </summary>
        [Serializable]
        public class PostProcessEffectSettings : ScriptableObject
        {
        }

        public sealed class PropertySheet
        {
            internal PropertySheet(Shader shader) { properties = new MaterialPropertyBlock(); material = new Material(shader); }
            public MaterialPropertyBlock properties { get; private set; }
            public Material material { get; private set; }
        }

        public sealed class PropertySheetFactory
        {
            readonly Dictionary<Shader, PropertySheet> _sheets = new Dictionary<Shader, PropertySheet>();
            public PropertySheet Get(Shader shader)
            {
                if (shader == null) throw new ArgumentException("Invalid shader (null)");
                if (!_sheets.TryGetValue(shader, out PropertySheet sheet)) { sheet = new PropertySheet(shader); _sheets[shader] = sheet; }
                return sheet;
            }
        }

        public sealed class PostProcessRenderContext
        {
            public Camera camera { get; set; }
            public CommandBuffer command { get; set; } = new CommandBuffer();
            public RenderTargetIdentifier source { get; set; }
            public RenderTargetIdentifier destination { get; set; }
            public PropertySheetFactory propertySheets { get; set; } = new PropertySheetFactory();
            public int width { get; set; }
            public int height { get; set; }
        }

        public abstract class PostProcessEffectRenderer
        {
            public virtual void Init() { }
            public virtual void Release() { }
            public abstract void Render(PostProcessRenderContext context);
        }

        public abstract class PostProcessEffectRenderer<T> : PostProcessEffectRenderer where T : PostProcessEffectSettings
        {
            public T settings { get; internal set; }
        }

        public static class RuntimeUtilities
        {
            /// <summary>Nothing is drawn here.</summary>
            public static void BlitFullscreenTriangle(this CommandBuffer cmd, RenderTargetIdentifier source, RenderTargetIdentifier destination, PropertySheet propertySheet, int pass, bool clear = false) { }
        }
    }
}
