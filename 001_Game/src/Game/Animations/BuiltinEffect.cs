/*
 * Describes a prefab visual effect from inspector settings. toAnimationDefine packs those settings
 * into an animation definition, and the animation type depends on which TableEffect subclass sits
 * on the same GameObject. getPossibleColorTargets collects every recolorable part under the prefab
 * with its current color: renderers, lights and particle color modules. It then merges parts of
 * similar color into groups, and each group gets one representative color. The two particle
 * helpers are lazy iterators that turn each particle color module and gradient mode into indexed
 * targets for that collection step.
 */
using BJSYGameCore;
using Game.BattleTable;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game.Animations
{
    public class BuiltinEffect : MonoBehaviour
    {
        public string defineName;
        public float duration;
        public float blockTime;
        public bool isPersistent;
        public ColorTargetGroup[] colorTargets;

        public UnityAnimationDefine toAnimationDefine()
        {
            var def = new UnityAnimationDefine(0, 0, defineName);
            def.duration = duration;
            def.blockTime = blockTime;
            def.isPersistent = isPersistent;
            def.colorTargets = colorTargets;
            // With no TableEffect on this GameObject, prefab becomes null and none of the type
            // branches below match.
            var effect = GetComponent<TableEffect>();
            def.prefab = effect;

            // The first matching branch wins. If the component is of none of these types, def.type
            // keeps whatever the constructor set.
            if (effect is AreaEffect)
            {
                def.type = AnimationType.Area;
            }
            else if (effect is CameraEffect)
            {
                def.type = AnimationType.Camera;
            }
            else if (effect is CardEffect)
            {
                def.type = AnimationType.Card;
            }
            else if (effect is VectorEffect)
            {
                def.type = AnimationType.Vector;
            }
            else if (effect is ProjectileEffect)
            {
                def.type = AnimationType.Projectile;
            }
            else if (effect is LaserEffect)
            {
                def.type = AnimationType.Laser;
            }

            return def;
        }

        /// <summary>
        /// Greedy color clustering. A part belongs to a group when its RGB difference from the
        /// group's chosen entry is at most aberration. With the default of 0, only exactly equal
        /// colors merge. Returns an empty array when no parts are found.
        /// </summary>
        public ColorTargetGroup[] getPossibleColorTargets(float aberration = 0)
        {
            // Passing true includes inactive children, so disabled parts of the prefab are offered
            // too.
            var renderers = GetComponentsInChildren<Renderer>(true);
            var lights = GetComponentsInChildren<Light>(true);
            var particles = GetComponentsInChildren<ParticleSystem>(true);
            var targetList = new List<Tuple<ColorTarget, Color>>();

            foreach (var renderer in renderers)
            {
                var meshController = renderer.GetComponent<RendererController>();
                var meshAnimator = renderer.GetComponent<RendererAnimator>();
                // A RendererAnimator takes precedence over a RendererController. It yields one
                // target per gradient color key, indexed by key position.
                if (meshAnimator)
                {
                    for (int i = 0; i < meshAnimator.gradient.colorKeys.Length; i++)
                    {
                        var key = meshAnimator.gradient.colorKeys[i];
                        targetList.Add(new Tuple<ColorTarget, Color>(ColorTarget.FromMeshAnimator(transform.getChildPath(renderer.transform), i), key.color));
                    }
                }
                else if (meshController != null)
                {
                    targetList.Add(new Tuple<ColorTarget, Color>(ColorTarget.FromMesh(transform.getChildPath(renderer.transform)), meshController.color));
                }
                else
                if (renderer is MeshRenderer)
                {
                    targetList.Add(new Tuple<ColorTarget, Color>(ColorTarget.FromMesh(transform.getChildPath(renderer.transform)), Color.white));
                }
            }
            foreach(var light in lights)
            {
                targetList.Add(new Tuple<ColorTarget, Color>(
                    ColorTarget.FromLight(transform.getChildPath(light.transform)),
                    light.color));
            }
            foreach(var particle in particles)
            {
                targetList.AddRange(getParticleColorTargets(particle));
            }

            var result = new List<ColorTargetGroup>();


            var groupingTargets = new List<Tuple<ColorTarget, Color>>(targetList);
            // Each pass removes at least its chosen entry, because that entry's target is in the
            // group it builds, so the loop ends.
            while (groupingTargets.Count > 0)
            {
                var dict = new Dictionary<int, List<int>>();
                // Neighbours are measured only against entry i, not against each other. Two
                // members of one group can therefore differ from each other by more than
                // aberration.
                for (int i = 0; i < groupingTargets.Count; i++)  // 创建相似度映射表
                {
                    var targetPair = groupingTargets[i];
                    var collection = new List<int>();
                    dict.Add(i, collection);
                    for (int j = 0; j < groupingTargets.Count; j++)
                    {
                        if (i != j)
                        {
                            var compareTargetPair = groupingTargets[j];
                            if (ColorHelper.getColorDifferenceRGB(targetPair.Item2, compareTargetPair.Item2) <= aberration)
                            {
                                collection.Add(j);
                            }
                        }
                    }
                }

                // OrderByDescending is stable, so on a tie the lowest index wins. Example with
                // aberration 0 and colors red, red, blue: entries 0 and 1 each have one neighbour.
                // Entry 0 is chosen and {0,1} becomes a red group. The next pass leaves blue
                // alone.
                var mostColorTargetGroup = dict.OrderByDescending(g => g.Value.Count).FirstOrDefault();  // 取出相似度最高的目标集合
                var mostColorTargetResult = groupingTargets[mostColorTargetGroup.Key];
                var targetColor = mostColorTargetResult.Item2;
                // All members take the chosen entry's color with alpha forced to 1, even members
                // whose own color differed within aberration.
                targetColor.a = 1;
                var mostColorTargetGroupedTargets = mostColorTargetGroup.Value.Select(i => groupingTargets[i].Item1).Prepend(mostColorTargetResult.Item1).ToArray();
                result.Add(new ColorTargetGroup { color = targetColor, targets = mostColorTargetGroupedTargets });

                // 移除相似度集合中的所有条目
                groupingTargets.RemoveAll(pair => mostColorTargetGroupedTargets.Contains(pair.Item1));
            }



            return result.ToArray();
        }

        /// <summary>
        /// The start color is always reported. Color over lifetime, color by speed and both trail
        /// gradients are reported only when their module is enabled. Paths are relative to this
        /// effect's root transform.
        /// </summary>
        public IEnumerable<Tuple<ColorTarget, Color>> getParticleColorTargets(ParticleSystem particle)
        {
            var main = particle.main;
            var colorOverLifetime = particle.colorOverLifetime;
            var colorbySpeed = particle.colorBySpeed;
            var trails = particle.trails;
            var path = this.transform.getChildPath(particle.transform);

            foreach (var pair in GetMinMaxGradientColorTargets(path, ParticleColorTarget.StartColor, main.startColor))
            {
                yield return pair;
            }
            if (colorOverLifetime.enabled)
            {
                foreach (var pair in GetMinMaxGradientColorTargets(path, ParticleColorTarget.ColorOverLifetime, colorOverLifetime.color))
                {
                    yield return pair;
                }
            }
            if (colorbySpeed.enabled)
            {
                foreach (var pair in GetMinMaxGradientColorTargets(path, ParticleColorTarget.ColorBySpeed, colorbySpeed.color))
                {
                    yield return pair;
                }
            }
            if (trails.enabled)
            {
                foreach (var pair in GetMinMaxGradientColorTargets(path, ParticleColorTarget.TrailColorOverLifetime, trails.colorOverLifetime))
                {
                    yield return pair;
                }
                foreach (var pair in GetMinMaxGradientColorTargets(path, ParticleColorTarget.ColorOverTrail, trails.colorOverTrail))
                {
                    yield return pair;
                }
            }

        }

        /// <summary>
        /// Maps each gradient mode to indexed targets. Color gives index 0. TwoColors gives min at
        /// 0 and max at 1. Gradient and RandomColor give one target per key of gradient. Any mode
        /// not listed yields nothing.
        /// </summary>
        public IEnumerable<Tuple<ColorTarget, Color>> GetMinMaxGradientColorTargets(string path, ParticleColorTarget target, ParticleSystem.MinMaxGradient gradient)
        {
            var mode = gradient.mode;
            switch (mode)
            {
                case ParticleSystemGradientMode.Color:
                    yield return new Tuple<ColorTarget, Color>(ColorTarget.FromParticle(path, target, 0), gradient.color);
                    break;
                case ParticleSystemGradientMode.TwoColors:
                    yield return new Tuple<ColorTarget, Color>(ColorTarget.FromParticle(path, target, 0), gradient.colorMin);
                    yield return new Tuple<ColorTarget, Color>(ColorTarget.FromParticle(path, target, 1), gradient.colorMax);
                    break;
                case ParticleSystemGradientMode.Gradient:
                case ParticleSystemGradientMode.RandomColor:
                    for (int i = 0; i < gradient.gradient.colorKeys.Length; i++)
                    {
                        var key = gradient.gradient.colorKeys[i];
                        yield return new Tuple<ColorTarget, Color>(ColorTarget.FromParticle(path, target, i), key.color);
                    }
                    break;
                // Max keys are numbered after the min keys. For example, with 3 min keys and 2 max
                // keys the indices are 0, 1, 2 for the min keys, then 3 and 4 for the max keys.
                case ParticleSystemGradientMode.TwoGradients:
                    for (int i = 0; i < gradient.gradientMin.colorKeys.Length; i++)
                    {
                        var key = gradient.gradientMin.colorKeys[i];
                        yield return new Tuple<ColorTarget, Color>(ColorTarget.FromParticle(path, target, i), key.color);
                    }
                    for (int i = 0; i < gradient.gradientMax.colorKeys.Length; i++)
                    {
                        var key = gradient.gradientMax.colorKeys[i];
                        yield return new Tuple<ColorTarget, Color>(ColorTarget.FromParticle(path, target, i + gradient.gradientMin.colorKeys.Length), key.color);
                    }
                    break;
                default:
                    break;
            }

        }

    }
}
