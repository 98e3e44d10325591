/*
 * A full-screen time-stop post-processing effect that is applied after the rest of the stack. The
 * settings hold four overridable parameters: center, radius, fade and ratio. They can also be read
 * and written by string name. Each frame the renderer copies their current values into the
 * "THH/PostProcess/TimeStop" shader and blits the source into the destination with pass 0.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using PostProcess;

namespace Game.PostProcess
{
    [Serializable]
    [PostProcess(typeof(TimeStopRenderer), PostProcessEvent.AfterStack, "THH/TimeStop", true)]
    public sealed class TimeStopSettings : THHPostProcessEffectSettings
    {
        [Tooltip("时间停止中心")]
        public Vector2Parameter center = new Vector2Parameter { value = new Vector2(.5f, .5f) };

        [Range(0, 0.75f), Tooltip("时间停止半径")]
        public FloatParameter radius = new FloatParameter { value = .5f };

        [Range(0, 0.75f), Tooltip("渐变范围")]
        public FloatParameter fade = new FloatParameter { value = .05f };

        [Range(0, 1f), Tooltip("比例")]
        public FloatParameter ratio = new FloatParameter { value = 1 };

        /// <summary>
        /// A known name with a correctly typed value turns its override on and stores the value.
        /// Any other value, including null, turns the override off and leaves the stored value
        /// unchanged. A boxed int or double does not match `is float`, so SetParameter("radius", 1)
        /// switches radius's override off. Unknown names are ignored.
        /// </summary>
        public override void SetParameter(string name, object value)
        {
            if (name == "center")
            {
                if (value is Vector2)
                {
                    Vector2 v = (Vector2)value;
                    center.overrideState = true;
                    center.value = v;
                }
                else
                {
                    center.overrideState = false;
                }
            }
            else if (name == "radius")
            {
                if (value is float)
                {
                    float v = (float)value;
                    radius.overrideState = true;
                    radius.value = v;
                }
                else
                {
                    radius.overrideState = false;
                }
            }
            else if (name == "fade")
            {
                if (value is float)
                {
                    float v = (float)value;
                    fade.overrideState = true;
                    fade.value = v;
                }
                else
                {
                    fade.overrideState = false;
                }
            }
            else if (name == "ratio")
            {
                if (value is float)
                {
                    float v = (float)value;
                    ratio.overrideState = true;
                    ratio.value = v;
                }
                else
                {
                    ratio.overrideState = false;
                }
            }
        }

        /// <summary>
        /// Returns the stored value boxed, whether or not its override is on. Unknown names return
        /// null.
        /// </summary>
        public override object GetParameter(string name)
        {
            if (name == "center")
            {
                return center.value;
            }
            else if (name == "radius")
            {
                return radius.value;
            }
            else if (name == "fade")
            {
                return fade.value;
            }
            else if (name == "ratio")
            {
                return ratio.value;
            }
            else
            {
                return null;
            }
        }
    }
    public sealed class TimeStopRenderer : PostProcessEffectRenderer<TimeStopSettings>
    {
        public override void Render(PostProcessRenderContext context)
        {
            // Shader.Find looks the shader up by name on every render. At runtime it only finds
            // shaders included in the build.
            var sheet = context.propertySheets.Get(Shader.Find("THH/PostProcess/TimeStop"));
            // The parameters convert implicitly to their plain values, and the Vector2 center is
            // widened to a Vector4 for SetVector.
            sheet.properties.SetVector("_Center", settings.center);
            sheet.properties.SetFloat("_Radius", settings.radius);
            sheet.properties.SetFloat("_Fade", settings.fade);
            sheet.properties.SetFloat("_Ratio", settings.ratio);
            // Draws a full-screen triangle with pass 0 of the sheet's shader, reading
            // context.source and writing context.destination.
            context.command.BlitFullscreenTriangle(context.source, context.destination, sheet, 0);
        }
    }
}
