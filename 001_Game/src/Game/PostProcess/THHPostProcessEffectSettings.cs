using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;

namespace Game.PostProcess
{
    /// <summary>
    /// Shared base for the game's custom post-processing effect settings.
    /// </summary>
    public abstract class THHPostProcessEffectSettings : PostProcessEffectSettings
    {
        /// <summary>Sets a parameter of the effect by its name.</summary>
        public abstract void SetParameter(string name, object value);
        /// <summary>A parameter's value by its name.</summary>
        public abstract object GetParameter(string name);
    }
}
