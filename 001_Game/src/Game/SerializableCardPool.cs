/*
 * Holds every part of a card pool except its info, in MessagePack-keyed lists. The constructor
 * converts each list of a CardPool item by item. toCardPool rebuilds a CardPool under a given pool
 * id in a fixed order: action defines first, then their graphs, then event defines, cards, buffs
 * and the remaining lists. A THHNodeDefiner resolves references to this pool's actions and events
 * from the pool being built, and sends all other references to game.card.
 */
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

        /// <summary>
        /// ConvertAll needs every source list to be non-null. The obsolete actionNodeGraphInfoList
        /// is never filled here.
        /// </summary>
        public SerializableCardPool(CardPool cardPool)
        {
            cardDefineList = cardPool.cardDefineList.ConvertAll(c => new SerializableCardDefine(c));
            cardSkinList = cardPool.cardSkinList.ConvertAll(s => new SerializableCardSkinData(s));
            buffDefineList = cardPool.buffDefineList.ConvertAll(b => new SerializableBuffDefine(b));
            buffSkinList = cardPool.buffSkinList.ConvertAll(s => new SerializableBuffSkin(s));
            actionDefineList = cardPool.actionDefineList.ConvertAll(a => new SerializableActionDefine(a));
            animationDefineList = cardPool.animationDefineList.ConvertAll(a => new SerializableAnimationDefine(a));
            ruleLogicList = cardPool.ruleLogicList.ConvertAll(r => SerializeHelper.ToSerializable(r));
            localizedStringList = cardPool.localizedStringList.ConvertAll(s => new SerializableLocalizedString(s));
            localizedResourceList = cardPool.localizedResourceList.ConvertAll(r => new SerializableLocalizedString(r));
            originLanguage = cardPool.originLanguage;
        }

        /// <summary>
        /// 转换为卡池，卡池中的定义属于cardPoolId，节点用game的卡牌管理器定义。The pool is not
        /// registered yet, so its own actions and events are looked up in it first: every action
        /// define is created before any graph is defined, so a graph may use any action of the pool.
        /// </summary>
        public CardPool toCardPool(long cardPoolId, MainManager game, TypeFinder typeFinder)
        {
            var pool = new CardPool();
            // All action defines are created first with unconnected graphs, so the definer below
            // can find any of them by defineId while the graphs are being defined.
            pool.actionDefineList = actionDefineList.ConvertAll(a => a.toGeneratedActionDefine(typeFinder));
            foreach (var define in pool.actionDefineList)
            {
                // Each action define gets the pool id before its graph is defined and before
                // events are generated from it.
                define.cardPoolId = cardPoolId;
            }
            // A reference carrying this pool's id is searched in the pool being built: actions by
            // defineId, events by eventName. Any other reference goes to game.card. A null
            // reference goes there too, because actRef?.cardPoolId is then null and never equals
            // cardPoolId.
            var definer = new THHNodeDefiner(
                (actRef, name) => actRef?.cardPoolId == cardPoolId ? pool.actionDefineList.Find(a => a.defineId == actRef.defineId) : game.card.getLocalActionDefine(actRef),
                eventRef => eventRef?.cardPoolId == cardPoolId ? pool.eventDefineList.FindEventDefine(eventRef.eventName) : game.card.getLocalEventDefine(eventRef, true));
            // Index i pairs each define with its source actionDefineList[i]. ConvertAll keeps the
            // order, so the two lists line up.
            for (int i = 0; i < pool.actionDefineList.Count; i++)
            {
                var define = pool.actionDefineList[i];
                // Nodes are defined before connections are added, because
                // SerializableConnection.ToNodeConnection looks up ports by name on the nodes.
                define.graph.DefineGeneratedActionDefine(define);
                define.graph.DefineNodes(definer);
                if (actionDefineList[i].graph != null)
                    define.graph.AddConnections(actionDefineList[i].graph.GetConnections(define.graph));
            }
            // pool.eventDefineList is read at lookup time. It is filled only here, after the
            // action graphs, so the cards, buffs and rule logic below can see this pool's events.
            pool.eventDefineList.AddRange(game.eventManager.generateEventDefines(pool.actionDefineList));
            foreach (var seriCard in cardDefineList)
            {
                var card = seriCard.toCardDefine(definer);
                card.cardPoolId = cardPoolId;
                // getDefineRef is called only after cardPoolId is set, so it is read with this
                // pool's id in place.
                foreach (var effect in card.getGeneratedEffects())
                {
                    effect.cardDefineRef = card.getDefineRef();
                }
                pool.cardDefineList.Add(card);
            }
            foreach (var seriBuff in buffDefineList)
            {
                var buff = seriBuff.toGeneratedBuffDefine(definer);
                buff.cardPoolId = cardPoolId;
                // Buff effects get the buff's reference in the same way, after the buff's pool id
                // is set.
                foreach (var effect in buff.effectList)
                {
                    effect.buffDefineRef = buff.getDefineRef();
                }
                pool.buffDefineList.Add(buff);
            }
            pool.cardSkinList = cardSkinList.ConvertAll(s => s.toSkin());
            pool.buffSkinList = buffSkinList.ConvertAll(s => s.toSkin());
            pool.animationDefineList = animationDefineList.ConvertAll(a => a.toAnimDefine());
            // Rule logic graphs are defined with the same definer, after the event defines exist.
            pool.ruleLogicList = ruleLogicList.ConvertAll(r => r.Deserialize(definer));
            pool.localizedStringList = localizedStringList.ConvertAll(s => s.toLocalizedString());
            pool.localizedResourceList = localizedResourceList.ConvertAll(r => r.toLocalizedResource());
            pool.originLanguage = originLanguage;
            return pool;
        }
    }
}
