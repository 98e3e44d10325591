using System;
using System.Collections.Generic;
using MessagePack;
using TouhouCardEngine;

namespace Game
{
    /// <summary>
    /// 卡池文件中卡池信息之后的内容。actionNodeGraphInfoList is the older (v0.3) layout, read only
    /// from old json files and converted by CardPoolConvertor, which also reads the legacy fields
    /// of the list items.
    /// </summary>
    [Serializable]
    [MessagePackObject]
    public class SerializableCardPool
    {
        [Key(0)]
        public List<SerializableCardDefine> cardDefineList = new List<SerializableCardDefine>();
        [Key(1)]
        public List<SerializableCardSkinData> cardSkinList = new List<SerializableCardSkinData>();
        [Key(2)]
        public List<SerializableBuffDefine> buffDefineList = new List<SerializableBuffDefine>();
        [Key(3)]
        public List<SerializableBuffSkin> buffSkinList = new List<SerializableBuffSkin>();
        [Key(4)]
        public List<SerializableActionDefine> actionDefineList = new List<SerializableActionDefine>();
        [Key(5)]
        public List<SerializableAnimationDefine> animationDefineList = new List<SerializableAnimationDefine>();
        [Key(6)]
        public List<SerializableGeneratedRuleLogic> ruleLogicList = new List<SerializableGeneratedRuleLogic>();
        [Key(7)]
        public List<SerializableLocalizedString> localizedStringList = new List<SerializableLocalizedString>();
        [Key(8)]
        public List<SerializableLocalizedString> localizedResourceList = new List<SerializableLocalizedString>();
        [Key(9)]
        public string originLanguage;
        [IgnoreMember, Obsolete]
        public List<SerializableActionNodeGraphInfo> actionNodeGraphInfoList = new List<SerializableActionNodeGraphInfo>();

        public SerializableCardPool()
        {
        }

        public SerializableCardPool(CardPool cardPool)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 转换为卡池，卡池中的定义属于cardPoolId，节点用game的卡牌管理器定义
        /// </summary>
        public CardPool toCardPool(long cardPoolId, MainManager game, TypeFinder typeFinder)
        {
            throw new NotImplementedException();
        }
    }
}
