using System;
using System.Collections.Generic;
using System.Linq;

namespace TouhouCardEngine
{
    /// <summary>
    /// 效果的常用判断。战吼效果带有标签"played"，遗言效果带有"lastword"，陷阱效果带有"trap"。
    /// </summary>
    public static class EffectHelper
    {
        public static bool hasBattlecry(IEnumerable<Effect> effects) => hasTag(effects, "played");
        public static bool hasDeathRattles(IEnumerable<Effect> effects) => hasTag(effects, "lastword");
        public static bool hasTrap(IEnumerable<Effect> effects) => hasTag(effects, "trap");
        /// <summary>
        /// The cards the effect, used by source (with buff, if it is a buff's effect), can still
        /// target besides selectedTargets.
        /// </summary>
        public static Card[] getAvaliableTargets(Effect effect, CardEngine game, Card source, Buff buff, Card[] selectedTargets)
        {
            return EffectRunner.getAvaliableTargets(effect, game, source, buff, selectedTargets);
        }
        private static bool hasTag(IEnumerable<Effect> effects, string tag)
        {
            return effects != null && effects.OfType<GeneratedEffect>().Any(e => e.hasTag(tag));
        }
    }
}
