/*
 * Holds what a card pool editor page shows: a page keeps the pool id, one display object, an
 * unsaved flag and skins. A display object wraps exactly one of four definition kinds: a card,
 * buff, action or rule logic. Each constructor stores its argument and sets the matching Type tag,
 * which getObj and compareObj rely on to find the filled slot. Two display objects count as equal
 * when they wrap the same kind of definition with the same identifying keys.
 */
using BJSYGameCore;
using BJSYGameCore.UI;
using TouhouCardEngine;
using System;
using TouhouHeartstone;

namespace UI
{
    public class CardPoolDisplayPage
    {
        public long cardPoolId;
        public CardPoolDisplayObject displayObj;
        public bool unsaved;
        public object[] skins;
    }

    /// <summary>
    /// Only one definition property is set per instance, and the other three stay null. The
    /// cardPoolId field is set only by the rule-logic constructor, so for the other kinds it stays
    /// 0.
    /// </summary>
    public class CardPoolDisplayObject{
        
        public long cardPoolId;
        public Type type{get; private set;}

        public CardDefine cardDefine{get; private set;}
        public GeneratedBuffDefine buffDefine{get; private set;}
        public GeneratedActionDefine actionDefine{get; private set;}
        public GeneratedRuleLogic ruleLogic{get; private set;}

        public CardPoolDisplayObject(CardDefine card){
            cardDefine = card;
            type = Type.Card;
        }
        
        public CardPoolDisplayObject(GeneratedBuffDefine buff){
            buffDefine = buff;
            type = Type.Buff;
        }

        public CardPoolDisplayObject(GeneratedActionDefine action){
            actionDefine = action;
            type = Type.Action;
        }

        public CardPoolDisplayObject(long cardPoolId, GeneratedRuleLogic logic){
            this.cardPoolId = cardPoolId;
            ruleLogic = logic;
            type = Type.RuleLogic;
        }


        /// <summary>
        /// Returns the wrapped definition chosen by the Type tag, or null for a tag outside the
        /// four cases.
        /// </summary>
        public object getObj(){
            switch(type){
                case Type.Card:return cardDefine;
                case Type.Buff:return buffDefine;
                case Type.Action:return actionDefine;
                case Type.RuleLogic:return ruleLogic;
            }
            return null;
        }

        /// <summary>
        /// The argument must not be null, because its getObj is called directly.
        /// </summary>
        public bool compare(CardPoolDisplayObject obj){
            return compareObj(obj.getObj());
        }

        /// <summary>
        /// Each branch runs only when its slot is filled. If the argument is a different kind,
        /// control falls through to the later branches, whose slots are null, and ends at false.
        /// Cards and buffs match on pool id plus id, and actions on pool id plus defineId. Rule
        /// logics match on id alone.
        /// </summary>
        public bool compareObj(object obj){
            if(cardDefine is CardDefine){
                var card = obj as CardDefine;
                if(card != null) return cardDefine.cardPoolId == card.cardPoolId && cardDefine.id == card.id;
            }
            if(buffDefine is GeneratedBuffDefine){
                var buff = obj as GeneratedBuffDefine;
                if(buff != null) return buffDefine.cardPoolId == buff.cardPoolId && buffDefine.id == buff.id;
            }
            if(actionDefine is GeneratedActionDefine){
                var action = obj as GeneratedActionDefine;
                if(action != null) return actionDefine.cardPoolId == action.cardPoolId && actionDefine.defineId == action.defineId;
            }
            if(ruleLogic is GeneratedRuleLogic){
                var logic = obj as GeneratedRuleLogic;
                if(logic != null) return ruleLogic.id == logic.id;
            }
            return false;
        }

        
        public enum Type{
            Card,Buff,Action,RuleLogic
        }

    }
}
