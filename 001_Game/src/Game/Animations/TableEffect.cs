using System;
using System.Collections.Generic;
using Game.BattleTable;
using TouhouCardEngine;
using UnityEngine;

namespace Game.Animations
{
    /// <summary>
    /// A visual effect on the table, made from an AnimationDefine. Its owner calls update each
    /// frame until isFinished; subclasses place the effect in updateAnim, between the source and
    /// destination transforms.
    /// </summary>
    public abstract class TableEffect : MonoBehaviour
    {
        [SerializeField]
        private float _heightOffset;

        [SerializeField]
        private GameObject _rootObj;

        [SerializeField]
        private TableSEPlayer _sePlayer;

        /// <summary>
        /// Height above its anchor at which the effect is placed, in world units.
        /// </summary>
        public float heightOffset => _heightOffset;

        /// <summary>
        /// The root of the effect's visible objects.
        /// </summary>
        public GameObject rootObj => _rootObj;

        /// <summary>
        /// Plays the effect's sounds; may be null.
        /// </summary>
        public TableSEPlayer sePlayer => _sePlayer;

        public IVFXTable table { get; protected set; }

        public AnimationDefine define { get; protected set; }

        public Transform sourceTransform { get; set; }

        public Transform destTransform { get; set; }

        /// <summary>
        /// Seconds the effect has played.
        /// </summary>
        public float time { get; protected set; }

        /// <summary>
        /// Seconds the effect plays.
        /// </summary>
        public float duration { get; protected set; }

        public EffectState state { get; protected set; }

        public event Action<TableEffect> onFinished;

        public virtual void init(IVFXTable table, AnimationDefine define, VisualEffectInfo info)
        {
            this.table = table;
            this.define = define;
            duration = define.duration;
            sourceTransform = info?.srcTransform;
            destTransform = info?.destTransform;
            time = 0;
            state = EffectState.Started;
            updateAnim(0);
        }

        /// <summary>
        /// Places the effect for the current time.
        /// </summary>
        protected abstract void updateAnim(float deltaTime);

        /// <summary>
        /// Plays deltaTime on. The effect finishes once its duration has passed, or at the first
        /// update after end; a persistent one stays, dormant, until end.
        /// </summary>
        public void update(float deltaTime)
        {
            if (state == EffectState.Paused || state == EffectState.Finished || state == EffectState.None)
                return;
            time += deltaTime;
            updateAnim(deltaTime);
            if (state == EffectState.Stopped || (time >= duration && !define.isPersistent))
            {
                state = EffectState.Finished;
                onFinished?.Invoke(this);
            }
            else if (time >= duration)
            {
                state = EffectState.Dormant;
            }
        }

        public bool isFinished()
        {
            return state == EffectState.Finished;
        }

        /// <summary>
        /// Lets the effect play out its end and finish.
        /// </summary>
        public void end()
        {
            if (state != EffectState.Finished)
                state = EffectState.Stopped;
        }

        public void pause()
        {
            if (state == EffectState.Started || state == EffectState.Dormant)
            {
                _stateBeforePause = state;
                state = EffectState.Paused;
            }
        }

        public void unpause()
        {
            if (state == EffectState.Paused)
                state = _stateBeforePause;
        }

        /// <summary>
        /// True when the effect plays outside a battle table, e.g. in the editor's preview.
        /// </summary>
        public bool isTestMode()
        {
            return !(table is BattleTableManager);
        }

        /// <summary>
        /// Applies the colour changes made for this effect's define to its colour target groups.
        /// </summary>
        public void modifyColors(IEnumerable<ColorModifyData> modifies)
        {
            if (modifies == null)
                return;
            ColorTargetGroup[] groups = define.getColorTargetGroups();
            DefineReference defineRef = define.getDefineRef();
            foreach (ColorModifyData modify in modifies)
            {
                if (modify.animationRef != defineRef || groups == null || modify.targetIndex < 0 || modify.targetIndex >= groups.Length)
                    continue;
                foreach (ColorTarget target in groups[modify.targetIndex].targets)
                    modifyColorTarget(target, modify.getColor());
            }
        }

        /// <summary>
        /// Recolours one part, found by its path under the effect; the index picks the gradient key
        /// or colour as BuiltinEffect.getPossibleColorTargets numbers them.
        /// </summary>
        public void modifyColorTarget(ColorTarget target, Color color)
        {
            Transform part = transform.Find(target.path);
            if (!part)
                return;
            switch (target.type)
            {
                case ColorTargetType.Renderer:
                    var controller = part.GetComponent<RendererController>();
                    if (controller)
                        controller.color = color;
                    break;
                case ColorTargetType.MeshAnimator:
                    var animator = part.GetComponent<RendererAnimator>();
                    if (animator)
                        animator.gradient.colorKeys = recolor(animator.gradient.colorKeys, target.index, color);
                    break;
                case ColorTargetType.Light:
                    var light = part.GetComponent<Light>();
                    if (light)
                        light.color = color;
                    break;
                case ColorTargetType.ParticleSystem:
                    var particle = part.GetComponent<ParticleSystem>();
                    if (particle)
                        recolor(particle, target.particleType, target.index, color);
                    break;
            }
        }

        private EffectState _stateBeforePause;

        private static void recolor(ParticleSystem particle, ParticleColorTarget target, int index, Color color)
        {
            switch (target)
            {
                case ParticleColorTarget.StartColor:
                    var main = particle.main;
                    main.startColor = recolor(main.startColor, index, color);
                    break;
                case ParticleColorTarget.ColorOverLifetime:
                    var overLifetime = particle.colorOverLifetime;
                    overLifetime.color = recolor(overLifetime.color, index, color);
                    break;
                case ParticleColorTarget.ColorBySpeed:
                    var bySpeed = particle.colorBySpeed;
                    bySpeed.color = recolor(bySpeed.color, index, color);
                    break;
                case ParticleColorTarget.TrailColorOverLifetime:
                    var trails = particle.trails;
                    trails.colorOverLifetime = recolor(trails.colorOverLifetime, index, color);
                    break;
                case ParticleColorTarget.ColorOverTrail:
                    var trail = particle.trails;
                    trail.colorOverTrail = recolor(trail.colorOverTrail, index, color);
                    break;
            }
        }

        private static ParticleSystem.MinMaxGradient recolor(ParticleSystem.MinMaxGradient gradient, int index, Color color)
        {
            switch (gradient.mode)
            {
                case ParticleSystemGradientMode.Color:
                    gradient.color = color;
                    break;
                case ParticleSystemGradientMode.TwoColors:
                    if (index == 0)
                        gradient.colorMin = color;
                    else
                        gradient.colorMax = color;
                    break;
                case ParticleSystemGradientMode.Gradient:
                case ParticleSystemGradientMode.RandomColor:
                    gradient.gradient.colorKeys = recolor(gradient.gradient.colorKeys, index, color);
                    break;
                case ParticleSystemGradientMode.TwoGradients:
                    int minCount = gradient.gradientMin.colorKeys.Length;
                    if (index < minCount)
                        gradient.gradientMin.colorKeys = recolor(gradient.gradientMin.colorKeys, index, color);
                    else
                        gradient.gradientMax.colorKeys = recolor(gradient.gradientMax.colorKeys, index - minCount, color);
                    break;
            }
            return gradient;
        }

        private static GradientColorKey[] recolor(GradientColorKey[] keys, int index, Color color)
        {
            if (index >= 0 && index < keys.Length)
                keys[index].color = color;
            return keys;
        }
    }
}
