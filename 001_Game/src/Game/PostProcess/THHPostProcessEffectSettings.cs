using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;

namespace Game.PostProcess
{
    /// <summary>
    /// Shared base for the game's custom post-processing effect settings.
    /// </summary>
    public class THHPostProcessEffectSettings : PostProcessEffectSettings
    {
    }
}
