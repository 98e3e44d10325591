/*
 * Static helpers that read and write a card define's character reference by forwarding to the
 * define's getCharacterRef and setCharacterRef.
 */
using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// 卡牌定义的角色属性。
    /// </summary>
    public static class CATEGORY
    {
        public static DefineReference getCharacterRef(CardDefine card) => card.getCharacterRef();
        public static void setCharacterRef(CardDefine card, DefineReference value) => card.setCharacterRef(value);
    }
}
