/*
 * Lists the four effect kinds a new generated effect can be created as.
 */
namespace TouhouCardEngine
{
    /// <summary>
    /// 新建效果时选择的效果种类（顺序即选项的序号）。
    /// </summary>
    public enum GeneratedEffectType
    {
        ActiveEffect,
        PassiveEffect,
        EventEffect,
        Aura
    }
}
