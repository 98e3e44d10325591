/*
 * Defines the base effect with references to the card or buff define that owns it, an interface
 * for effects that start from an entry node, and a pair binding an effect to its buff.
 */
namespace TouhouCardEngine
{
    /// <summary>
    /// 效果。属于卡牌定义时cardDefineRef指向它，属于增益定义时buffDefineRef指向它。
    /// </summary>
    public abstract class Effect
    {
        public DefineReference cardDefineRef { get; set; }
        public BuffReference buffDefineRef { get; set; }
    }
    /// <summary>
    /// 有入口节点的效果。
    /// </summary>
    public interface IEntryNodeEffect
    {
        Node entryNode { get; }
    }
    /// <summary>
    /// 一个效果和它所属的增益（效果属于卡牌时为null）。
    /// </summary>
    public class BuffEffectPair
    {
        public BuffEffectPair(Buff buff, Effect effect)
        {
            this.buff = buff;
            this.effect = effect;
        }
        public Buff buff { get; }
        public Effect effect { get; }
    }
}
