// Stand-in for UnityEngine's rendering objects (Canvas, CanvasGroup, Camera, Shader, Material, MaterialPropertyBlock, Renderer, MeshRenderer, Light, Collider, ScriptableObject): declarations that store their values.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public float scaleFactor { get; set; } = 1f;
        public bool overrideSorting { get; set; }
        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public float planeDistance { get; set; } = 100f;
        public bool isRootCanvas { get { return transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null; } }
        public Canvas rootCanvas { get { Canvas c = this; foreach (Canvas p in GetComponentsInParent<Canvas>()) c = p; return c; } }
        public static void ForceUpdateCanvases() { }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1f;
        [SerializeField] bool m_Interactable = true;
        [SerializeField] bool m_BlocksRaycasts = true;
        [SerializeField] bool m_IgnoreParentGroups;
        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public bool blocksRaycasts { get { return m_BlocksRaycasts; } set { m_BlocksRaycasts = value; } }
        public bool ignoreParentGroups { get { return m_IgnoreParentGroups; } set { m_IgnoreParentGroups = value; } }
    }

    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public sealed class Camera : Behaviour
    {
        /// <summary>
        /// Any Camera that FindObjectOfType returns counts as main here, whatever its tag or
        /// enabled state; Unity answers only the first enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main { get { return FindObjectOfType<Camera>(); } }
        public RenderTexture targetTexture { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public bool orthographic { get; set; }
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public Color backgroundColor { get; set; }
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public int cullingMask { get; set; } = -1;
        public float depth { get; set; }
        public int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }
        /// <summary>No rendering here: the target texture keeps its pixels.</summary>
        public void Render() { }
        /// <summary>An orthographic mapping centred on the camera: screen pixels to world units.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float unitsPerPixel = orthographicSize * 2f / Math.Max(1, pixelHeight);
            Vector3 local = new Vector3((position.x - pixelWidth / 2f) * unitsPerPixel, (position.y - pixelHeight / 2f) * unitsPerPixel, position.z);
            return transform.TransformPoint(local);
        }
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            float unitsPerPixel = orthographicSize * 2f / Math.Max(1, pixelHeight);
            Vector3 local = transform.InverseTransformPoint(position);
            return new Vector3(local.x / unitsPerPixel + pixelWidth / 2f, local.y / unitsPerPixel + pixelHeight / 2f, local.z);
        }
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> _shaders = new Dictionary<string, Shader>();
        /// <summary>Shaders are names here: Find answers one object per name.</summary>
        public static Shader Find(string name)
        {
            // An unknown name creates and caches a new Shader here, so Find never gives null;
            // Unity returns null for a shader it cannot find.
            if (!_shaders.TryGetValue(name, out Shader s)) { s = new Shader(); s.name = name; _shaders[name] = s; }
            return s;
        }
        /// <summary>
        /// IDs here are the string's GetHashCode, which on .NET Core can vary between processes;
        /// the Set and Get methods in this file take names, not IDs.
        /// </summary>
        public static int PropertyToID(string name) { return name.GetHashCode(); }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> _props = new Dictionary<string, object>();
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; color = source.color; foreach (var p in source._props) _props[p.Key] = p.Value; }
        public Shader shader { get; set; }
        /// <summary>
        /// The main colour is a separate property here, so SetColor or GetColor with "_Color" does
        /// not touch it; in Unity Material.color reads and writes the "_Color" property.
        /// </summary>
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public void SetFloat(string name, float value) { _props[name] = value; }
        public float GetFloat(string name) { return _props.TryGetValue(name, out object v) && v is float f ? f : 0f; }
        public void SetInt(string name, int value) { _props[name] = value; }
        public int GetInt(string name) { return _props.TryGetValue(name, out object v) && v is int i ? i : 0; }
        public void SetVector(string name, Vector4 value) { _props[name] = value; }
        public Vector4 GetVector(string name) { return _props.TryGetValue(name, out object v) && v is Vector4 f ? f : Vector4.zero; }
        public void SetColor(string name, Color value) { _props[name] = value; }
        public Color GetColor(string name) { return _props.TryGetValue(name, out object v) && v is Color f ? f : Color.clear; }
        public void SetTexture(string name, Texture value) { _props[name] = value; }
        public Texture GetTexture(string name) { return _props.TryGetValue(name, out object v) ? v as Texture : null; }
        /// <summary>
        /// True only after a Set call with this name on this material or the one it was copied
        /// from; Unity checks the properties of the material's shader.
        /// </summary>
        public bool HasProperty(string name) { return _props.ContainsKey(name); }
    }

    public sealed class MaterialPropertyBlock
    {
        readonly Dictionary<string, object> _props = new Dictionary<string, object>();
        internal MaterialPropertyBlock copy() { var b = new MaterialPropertyBlock(); b.copyFrom(this); return b; }
        internal void copyFrom(MaterialPropertyBlock other) { _props.Clear(); foreach (var p in other._props) _props[p.Key] = p.Value; }
        public void SetFloat(string name, float value) { _props[name] = value; }
        public float GetFloat(string name) { return _props.TryGetValue(name, out object v) && v is float f ? f : 0f; }
        public void SetVector(string name, Vector4 value) { _props[name] = value; }
        public Vector4 GetVector(string name) { return _props.TryGetValue(name, out object v) && v is Vector4 f ? f : Vector4.zero; }
        public void SetColor(string name, Color value) { _props[name] = value; }
        public Color GetColor(string name) { return _props.TryGetValue(name, out object v) && v is Color f ? f : Color.clear; }
        public void SetTexture(string name, Texture value) { _props[name] = value; }
        public Texture GetTexture(string name) { return _props.TryGetValue(name, out object v) ? v as Texture : null; }
        public void Clear() { _props.Clear(); }
        public bool isEmpty { get { return _props.Count == 0; } }
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [NonSerialized] MaterialPropertyBlock _block = new MaterialPropertyBlock();
        [SerializeField] Material[] m_Materials = new Material[0];
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public Material material
        {
            // The getter hands back the stored material itself, so material and sharedMaterial are
            // the same object here; Unity's material getter makes a per-renderer copy on first
            // use.
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
        }
        public Material sharedMaterial { get { return material; } set { material = value; } }
        public Material[] materials { get { return m_Materials; } set { m_Materials = value ?? new Material[0]; } }
        public Material[] sharedMaterials { get { return m_Materials; } set { m_Materials = value ?? new Material[0]; } }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public void GetPropertyBlock(MaterialPropertyBlock properties) { properties.copyFrom(_block); }
        public void SetPropertyBlock(MaterialPropertyBlock properties) { _block = properties == null ? new MaterialPropertyBlock() : properties.copy(); }
        public bool HasPropertyBlock() { return !_block.isEmpty; }
    }

    public class MeshRenderer : Renderer { }

    public enum LightType { Spot = 0, Directional = 1, Point = 2 }

    public sealed class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
    }

    public class ScriptableObject : Object
    {
        protected ScriptableObject() { }
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Lifecycle.callScriptable(so, "Awake");
            Lifecycle.callScriptable(so, "OnEnable");
            return so;
        }
    }
}
