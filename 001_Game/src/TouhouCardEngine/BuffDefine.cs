using System;

namespace TouhouCardEngine
{
    /// <summary>
    /// 增益定义。cardPoolId是它所在卡池的ID。
    /// </summary>
    public abstract class BuffDefine
    {
        protected BuffDefine()
        {
        }
        protected BuffDefine(long cardPoolId, int id)
        {
            this.cardPoolId = cardPoolId;
            this.id = id;
        }
        public BuffReference getDefineRef()
        {
            return new BuffReference(cardPoolId, id);
        }
        /// <summary>
        /// A copy whose modifiers and effects (with their graphs) can be changed without changing
        /// this define.
        /// </summary>
        public virtual BuffDefine Clone()
        {
            return (BuffDefine)MemberwiseClone();
        }
        public override string ToString() => $"BuffDefine{{{cardPoolId},{id}}}";
        public long cardPoolId { get; set; }
        public int id { get; set; }
    }
    /// <summary>
    /// 固有增益的定义（不显示在卡牌的增益列表里）。
    /// </summary>
    public interface IInnateBuffDefine
    {
    }
}
