/*
 * Describes table animations and turns them into scene effects. AnimationDefine holds an identity
 * (card pool id plus id), timing fields and a string-keyed property bag. UnityAnimationDefine
 * spawns its effect from a prefab, while GeneratedAnimationDefine only carries data and can be
 * cloned. EventEffectAnim is a table animation driven by a game event: on update it works out
 * where to play, either as an area or as source and target card ids chosen through a
 * SkinAnimationRef, and then hands over to the base animation. SkinAnimationHelper links nodes to
 * a skin's animation references through a key stored on the node, creating the key and the
 * reference on first use.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Game.BattleTable;
using TouhouHeartstone;
using TouhouCardEngine;
using Card = TouhouCardEngine.Card;
using TouhouCardEngine.Interfaces;
using UI;
using System;

namespace Game.Animations
{
    public abstract class AnimationDefine {
        private int _id;
        private string _name;

        public long cardPoolId;
        public float duration;
        public float blockTime;
        public bool isPersistent;
        public AnimationType type;

        protected Dictionary<string, object> _propDict = new Dictionary<string, object>();

        public AnimationDefine(long cardPoolId, int id, string name) {
            this.cardPoolId = cardPoolId;
            _id = id;
            _name = name;
            // Every define starts with blockTime at -1, including those made by the parameterless
            // constructor, and keeps it until a caller assigns another value.
            blockTime = -1;
        }

        public AnimationDefine() : this(0, 0, string.Empty) { }

        /// <summary>
        /// Two defines are equal when their card pool id and id match, whatever their name, timing
        /// or properties; any other object falls back to reference equality.
        /// </summary>
        public override bool Equals(object obj) {
            var define = obj as AnimationDefine;
            if (define != null) return cardPoolId == define.cardPoolId && id == define.id;
            return base.Equals(obj);
        }

        /// <summary>
        /// Hashes the same two values that Equals compares, so equal defines land in the same
        /// bucket of a dictionary or set.
        /// </summary>
        public override int GetHashCode() {
            return HashCode.Combine(cardPoolId, id);
        }

        /// <summary>
        /// The "id" key is mirrored into the id property as well as the bag; the double cast throws
        /// InvalidCastException unless value is a boxed int.
        /// </summary>
        public virtual void setProp<T>(string propName, T value) {
            if (propName == "id") id = (int)(object)value;
            _propDict[propName] = value;
        }
        /// <summary>
        /// Returns default(T) both when the key is missing and when the stored value is not a T, so
        /// a stored 0 or null looks the same as absence; use hasProp to tell them apart.
        /// </summary>
        public virtual T getProp<T>(string propName) {
            if (_propDict.ContainsKey(propName)) {
                if(_propDict[propName] is T){
                    return (T)_propDict[propName];
                }
            }
            return default(T);
        }
        public virtual bool removeProp(string propName) {
            return _propDict.Remove(propName);
        }
        public virtual string[] getPropNames() {
            return _propDict.Keys.ToArray();
        }
        public virtual bool hasProp(string propName) {
            return _propDict.ContainsKey(propName);
        }
        /// <summary>
        /// Reads any stored value as object and gives null for a missing key.
        /// </summary>
        public object this[string propName]=>getProp<object>(propName);
        public abstract TableEffect createEffect(Transform parent);
        public abstract ColorTargetGroup[] getColorTargetGroups();

        /// <summary>
        /// Builds the reference from card pool id and id only, the same pair that Equals uses.
        /// </summary>
        public DefineReference getDefineRef() {
            return new DefineReference(cardPoolId, id);
        }

        /// <summary>
        /// setProp with the "id" key writes through this setter, so an override here also sees
        /// those writes.
        /// </summary>
        public virtual int id {
            get {
                return _id;
            }
            set {
                _id = value;
            }
        }
        public virtual string name {
            get {
                return _name;
            }
            set {
                _name = value;
            }
        }
    }

    public class GeneratedAnimationDefine : AnimationDefine, ICloneable {
        public GeneratedAnimationDefine(long cardPoolId, int id, string name) : base(cardPoolId, id, name) { }
        public GeneratedAnimationDefine(int id, string name) : this(0, id, name) { }
        public override TableEffect createEffect(Transform parent) {
            throw new NotImplementedException();
        }
        public override ColorTargetGroup[] getColorTargetGroups() {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Copies pool id, id, name, timing, persistence and type field by field, and gives the
        /// copy the result of Clone on the property bag.
        /// </summary>
        public GeneratedAnimationDefine Clone() {
            return new GeneratedAnimationDefine(id, name) {
                cardPoolId = this.cardPoolId,
                duration = this.duration,
                blockTime = this.blockTime,
                isPersistent = this.isPersistent,
                type = this.type,
                _propDict = (Dictionary<string, object>)(this._propDict.Clone())
            };
        }

        object ICloneable.Clone() {
            throw new NotImplementedException();
        }
    }

    public class UnityAnimationDefine : AnimationDefine {
        /// <summary>
        /// Template for createEffect; when it is unset or destroyed, createEffect returns null.
        /// </summary>
        public TableEffect prefab;
        public ColorTargetGroup[] colorTargets;

        public UnityAnimationDefine(long cardPoolId, int id, string name):base(cardPoolId,id,name) { }
        public UnityAnimationDefine(int id, string name) : this(0, id, name) { }

        public override TableEffect createEffect(Transform parent) {
            if (!prefab) return null;

            // The prefab's own position, raised by its heightOffset, is treated as a local offset
            // when a parent is given: a prefab at (0,0,0) with heightOffset 1 under an unrotated,
            // unscaled parent at (5,0,0) spawns at (5,1,0).
            Vector3 pos = prefab.transform.position + Vector3.up * prefab.heightOffset;
            // 如果需要相对安放
            if (parent != null) {
                // 位置需要相对安放
                pos = parent.TransformPoint(pos);
            }

            // The prefab's forward is rotated into the parent's frame in the same way, so the
            // spawned effect keeps the prefab's facing relative to the parent.
            Vector3 forward = prefab.transform.forward;
            // 如果需要相对安放
            if (parent != null) {
                // 方向需要相对安放
                forward = parent.TransformDirection(forward);
            }

            // The rotation faces along the forward vector.
            var rot = Quaternion.LookRotation(forward);
            // Instantiate takes pos and rot as world values and then parents the copy.
            return GameObject.Instantiate(prefab, pos, rot, parent);
        }
        public override ColorTargetGroup[] getColorTargetGroups() {
            return colorTargets;
        }
    }

    public class EventEffectAnim : TableEffectAnim {
        public EventEffectAnim(AnimationDefine define, IEventArg eventArg, EventArg effectArg, SkinAnimationRef animRef) : base(define, -1, -1) {
            this.define = define;
            this.eventArg = eventArg;
            this.effectArg = effectArg;
            this.animRef = animRef;
        }
        /// <summary>
        /// Card ids returned for position 4; they stay 0 unless assigned.
        /// </summary>
        public int sourceTempVarCardId;
        public int targetTempVarCardId;
        IEventArg eventArg;
        EventArg effectArg;
        SkinAnimationRef animRef;
        public override IEnumerator update(BattleTableManager table) {
            // Works out where the effect plays before the base update runs: World needs no anchor,
            // Area asks the table for an area, and every other type resolves source and target
            // card ids.
            switch (define.type) {
                case AnimationType.World:
                    break;
                case AnimationType.Area:
                    area = table.getEventSkinAnimArea(effectArg, eventArg);
                    break;
                default:
                    sourceCardId = getEventSkinAnimCardId(table, true);
                    targetCardId = getEventSkinAnimCardId(table, false);
                    break;
            }

            yield return base.update(table);
        }
        public override bool blockAnimInGroup(TableAnimation other) {
            EventEffectAnim eventEffectAnim = other as EventEffectAnim;
            // Blocks another animation only while this one's elapsed time is below the ref's
            // blockSameTime and both use the same SkinAnimationRef instance.
            return eventEffectAnim != null && eventEffectAnim.animRef == animRef && _time < animRef.blockSameTime;
        }
        protected override void onEffectCreated(TableEffect effect) {
            effect.modifyColors(animRef.colorModifies);
        }
        int getEventSkinAnimCardId(BattleTableManager table, bool isSource) {
            int position = isSource ? animRef.sourcePosition : animRef.targetPosition;
            string varName = isSource ? animRef.sourcePositionVarName : animRef.targetPositionVarName;
            // The card that raised the effect; the effect define must implement
            // IEffectEventDefine, otherwise the cast yields null and the call throws
            // NullReferenceException.
            var card = (effectArg.define as IEffectEventDefine).getCard(effectArg);

            // Any case that cannot be resolved yields -1, for example a missing master or an empty
            // card list.
            switch (position) {
                case 0: // 我方英雄
                    return THHCard.getOwner(card).getMaster()?.id ?? -1;
                case 1: // 敌方英雄
                    return table.game.getOpponent(THHCard.getOwner(card)).getMaster()?.id ?? -1;
                case 2: // 事件发起卡牌
                    return card?.id ?? -1;
                case 3: // 卡牌目标
                    // Card events name their target directly; effect-trigger events carry a card
                    // array variable and its first element is used; any other event define falls
                    // through to -1.
                    if (eventArg.define is ICardEventDefine) {
                        return (eventArg.define as ICardEventDefine).getCard(eventArg)?.id ?? -1;
                    } else if (eventArg.define is EffectTriggerEventDefine) {
                        // 抽牌：取抽到的牌
                        Card[] drawedCards = eventArg.getVar<Card[]>("目标卡牌");
                        return (drawedCards == null||drawedCards.Length<=0) ? -1 : (drawedCards[0]?.id ?? -1);
                    }
                    break;
                case 4: // 临时变量卡牌
                    return isSource ? sourceTempVarCardId : targetTempVarCardId;
                case 5: // 变量卡牌
                    // Searches the event and its parents for a card stored under varName, nearest
                    // first, stopping after 100 levels, at a missing parent or at a parent that is
                    // not an EventArg.
                    EventArg eventArgIter = eventArg as EventArg;
                    for(int i=0;i<100; ++i) {
                        if (eventArgIter == null) break;
                        Card c = eventArgIter.getVar<Card>(varName);
                        if (c != null) return c.id;
                        eventArgIter = (eventArgIter as IEventArg).parent as EventArg;
                    }
                    return -1;
            }
            return -1;
        }
        public override IEnumerable<TableAnimation> getGroupedAnimations(IEnumerable<TableAnimation> following) {
            // Groups the following event animations that share this define, the same parent event
            // and the same concrete event-argument type, such as several sibling events of one
            // kind under one parent.
            return following.OfType<EventEffectAnim>().Where(a => a.define == define && a.eventArg.parent == eventArg.parent && a.eventArg.GetType() == eventArg.GetType());
        }
    }

    public static class SkinAnimationHelper {
        /// <summary>
        /// Returns null when the node has no key yet, without creating anything.
        /// </summary>
        public static SkinAnimationRef getNodeAnimationRef(this Node node, ISkin skin) {
            string key = SkinAnimationRef.getNodeKey(node);
            if (string.IsNullOrEmpty(key)) return null;
            return skin.getAnimRef(key);
        }
        public static string getOrInitNodeAnimationKey(this Node node, ISkin skin) {
            string key = SkinAnimationRef.getNodeKey(node);
            if (string.IsNullOrEmpty(key)) {
                SkinAnimationRef[] refs = skin.getAllAnimRefs();
                // The key combines the skin's current reference count and the node id, so 3
                // existing refs and node 12 give "AnimRef3_12"; it is written back to the node so
                // later calls reuse it.
                key = string.Format("AnimRef{0}_{1}", refs.Length, node.id);
                SkinAnimationRef.setNodeKey(node, key);
            }
            return key;
        }
        public static SkinAnimationRef getOrInitNodeAnimationRef(this Node node, ISkin skin) {
            string key = node.getOrInitNodeAnimationKey(skin);
            SkinAnimationRef animRef = skin.getAnimRef(key);
            // A fresh ref points at DefineReference(0, 0) and is registered on the skin, so the
            // next lookup with this key finds it.
            if (animRef == null) {
                animRef = new SkinAnimationRef(key, new DefineReference(0, 0));
                skin.addAnimRef(animRef);
            }
            return animRef;
        }
    }
}
