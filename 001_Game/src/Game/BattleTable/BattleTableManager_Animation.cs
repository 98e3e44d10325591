/*
 * Runs the table's animation pipeline and its visual-effect bookkeeping. loadAnim registers, per
 * engine event or request type, a constructor of the matching animation class; engine callbacks
 * then create animations and either nest them under a still-running ancestor event's animation or
 * add them to a cache. Each frame queueAnims moves the cache into the queue, and updateAnim packs
 * queued animations into groups and plays the groups in order as far as earlier groups permit. The
 * file also keeps dead-card anchors and per-card buff effects keyed by card id, and builds card
 * snapshots rolled back to an event's point in history.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Game.Animations;
using TouhouCardEngine;
using Card = TouhouCardEngine.Card;
using TouhouCardEngine.Histories;
using TouhouCardEngine.Interfaces;
using TouhouHeartstone;
using UI;
using UnityEngine;
using Type = System.Type;

namespace Game.BattleTable
{
    public partial class BattleTableManager
    {
        public float skillDragThreshold => _skillDragThreshold;

        public AnimationCurve cardShowCurve => _cardShowCurve;

        public AnimationCurve toDeckCurveStart => _toDeckCurveStart;

        public AnimationCurve toDeckCurveEnd => _toDeckCurveEnd;

        /// <summary>
        /// Event or request type mapped to the constructor of the animation class registered for
        /// it; filled by loadAnim through setAnim, and the first registration wins.
        /// </summary>
        private Dictionary<Type, ConstructorInfo> animConstructorDic { get; } = new Dictionary<Type, ConstructorInfo>();

        /// <summary>
        /// Animations created since the last queueAnims; they wait here while an engine event is
        /// still in progress.
        /// </summary>
        [SerializeField] private List<TableAnimation> _animationCache = new List<TableAnimation>();
        /// <summary>
        /// Animations released for playback; updateAnim drains this list into groups every frame.
        /// </summary>
        [SerializeField] private List<TableAnimation> _animationQueue = new List<TableAnimation>();
        /// <summary>
        /// Groups currently playing, in start order; a group earlier in the list can hold back
        /// every later one through continueNextGroup.
        /// </summary>
        [SerializeField] private List<AnimationGroup> _animationGroups = new List<AnimationGroup>();

        #region Animation

        [Header("Config")]
        [SerializeField] private float _skillDragThreshold = 75f;

        /// <summary>
        /// Each curve ramps from 0 to 1: the show curve reaches full value at time 0.2, both
        /// to-deck curves at 0.6.
        /// </summary>
        [SerializeField] private AnimationCurve _cardShowCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.2f, 1));

        [SerializeField] private AnimationCurve _toDeckCurveStart = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.6f, 1));

        [SerializeField] private AnimationCurve _toDeckCurveEnd = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.6f, 1));

        /// <summary>
        /// Card id mapped to the hand-to-field preview shown while a servant waits for a battlecry
        /// target; it is cancelled or force-finished when the selection ends, and Update prunes
        /// finished entries.
        /// </summary>
        private Dictionary<int, HandToFieldAnim> _servantPreviewAnimDict = new Dictionary<int, HandToFieldAnim>();

        /// <summary>
        ///     Dictionary mapping card IDs to their dead card anchor transforms
        /// </summary>
        private Dictionary<int, Transform> deadCardAnchors = new Dictionary<int, Transform>();

        /// <summary>
        /// Card id mapped to (buff instance id mapped to effect object). An effect is destroyed in
        /// LateUpdate once it reports finished, or all at once by clearCardBuffEffects.
        /// </summary>
        private Dictionary<int, Dictionary<int, Animations.TableEffect>> cardBuffEffects = new Dictionary<int, Dictionary<int, Game.Animations.TableEffect>>();

        #endregion

        /// <summary>
        /// Registers only concrete types whose direct base class is EventAnimation&lt;T&gt; or
        /// RequestAnimation&lt;T&gt; with T deriving from EventDefine or Request; a class that
        /// derives from another animation subclass is not picked up.
        /// </summary>
        public void loadAnim(Assembly assembly)
        {
            Type[] types = assembly.GetTypes();
            foreach (Type type in types)
            {
                if (type.IsAbstract || type.IsInterface)
                {
                    continue;
                }

                var baseType = type.BaseType;

                if (!baseType.IsGenericType)
                {
                    continue;
                }

                if (baseType.GetGenericTypeDefinition() != typeof(EventAnimation<>) &&
                    baseType.GetGenericTypeDefinition() != typeof(RequestAnimation<>))
                {
                    continue;
                }

                // T becomes the lookup key: events are later matched by their define's runtime
                // type, requests by the request's runtime type.
                Type eventType = baseType.GetGenericArguments()[0];
                if (!eventType.IsSubclassOf(typeof(EventDefine)) && !eventType.IsSubclassOf(typeof(Request)))
                {
                    continue;
                }

                setAnim(eventType, type);
            }
        }

        /// <summary>
        /// Stores the first public constructor that is parameterless or takes exactly one parameter
        /// of eventType. If eventType already has a constructor, a warning is logged and the
        /// earlier registration is kept; with no suitable constructor nothing is stored.
        /// </summary>
        public void setAnim(Type eventType, Type animType)
        {
            ConstructorInfo[] constructors = animType.GetConstructors();

            foreach (ConstructorInfo constructor in constructors)
            {
                ParameterInfo[] parameters = constructor.GetParameters();

                // && binds tighter than ||, so the test reads: no parameters, or exactly one
                // parameter of eventType.
                if (parameters.Length < 1 || parameters.Length == 1 && parameters[0].ParameterType == eventType)
                {
                    if (animConstructorDic.ContainsKey(eventType))
                    {
                        UberDebug.LogWarningChannel("UI", $"存在冲突的动画{animType}");
                        return;
                    }

                    animConstructorDic.Add(eventType, constructor);

                    return;
                }
            }
        }

        /// <summary>
        /// Looks up by the exact runtime type of the event's define, so a define subclass without
        /// its own registration gets no animation. The stored constructor's parameter count picks
        /// how it is invoked; the instance then gets the event, a start-data capture of it and
        /// init(this). Null means this event has no animation.
        /// </summary>
        public EventAnimation createEventAnim(IEventArg eventArg)
        {
            Type defineType = eventArg.define.GetType();
            if (animConstructorDic.ContainsKey(defineType))
            {
                EventAnimation anim = null;
                if (animConstructorDic[defineType].GetParameters().Length == 0)
                {
                    anim = animConstructorDic[defineType].Invoke(new object[0]) as EventAnimation;
                }
                else if (animConstructorDic[defineType].GetParameters().Length == 1)
                {
                    anim = animConstructorDic[defineType].Invoke(new object[] { eventArg }) as EventAnimation;
                }

                anim!.eventArg = eventArg;
                EventAnimStartData startData = new EventAnimStartData(eventArg);
                anim.startData = startData;
                anim.init(this);
                return anim;
            }

            return null;
        }

        /// <summary>
        /// Only a parameterless registered constructor is invoked here; for any other registered
        /// constructor the method returns null.
        /// </summary>
        public RequestAnimation createRequestAnim(IRequest request)
        {
            Type defineType = request.GetType();
            if (animConstructorDic.ContainsKey(defineType))
            {
                RequestAnimation anim = null;
                if (animConstructorDic[defineType].GetParameters().Length == 0)
                {
                    anim = animConstructorDic[defineType].Invoke(new object[0]) as RequestAnimation;
                    anim.request = request;
                }

                return anim;
            }

            return null;
        }

        /// <summary>
        /// Search order: animations not yet queued, queued ones, then the top level of playing
        /// groups; animations nested as inserted animations are not searched.
        /// </summary>
        public EventAnimation getAnimOfEvent(IEventArg eventArg)
        {
            var anim = _animationCache.OfType<EventAnimation>().FirstOrDefault(e => e.eventArg == eventArg);
            if (anim != null)
            {
                return anim;
            }

            anim = _animationQueue.OfType<EventAnimation>().FirstOrDefault(e => e.eventArg == eventArg);
            if (anim != null)
            {
                return anim;
            }

            anim = _animationGroups.SelectMany(g => g.OfType<EventAnimation>()).FirstOrDefault(e => e.eventArg == eventArg);
            if (anim != null)
            {
                return anim;
            }

            return null;
        }

        /// <summary>
        /// Creates a dead card anchor transform at the specified position
        /// </summary>
        /// <param name="cardId">The ID of the card</param>
        /// <param name="position">The position to place the anchor</param>
        /// <returns>The created anchor transform</returns>
        public Transform createDeadCardAnchor(int cardId, Vector3 position)
        {
            var card = game.getCard(cardId);
            string cardName = getCardName(card.define);

            Transform anchor;
            // Repeated calls for the same card reuse its anchor and only move and rename it, so at
            // most one anchor exists per card id.
            if (deadCardAnchors.ContainsKey(cardId))
            {
                anchor = deadCardAnchors[cardId];
            }
            else
            {
                anchor = new GameObject().transform;
                // Anchors live under the table's dead-card parent; getCardTransform falls back to
                // them when a card has no other visual.
                anchor.parent = table.DeadCardAnchorsTransform;
                deadCardAnchors.Add(cardId, anchor);
            }

            anchor.position = position;
            anchor.name = cardName;

            return anchor;
        }

        /// <summary>
        /// Tries to get the dead card anchor transform for the specified card ID
        /// </summary>
        /// <param name="cardId">The ID of the card</param>
        /// <param name="transform">The output transform if found</param>
        /// <returns>True if the transform was found, false otherwise</returns>
        public bool tryGetDeadCardAnchor(int cardId, out Transform transform)
        {
            return deadCardAnchors.TryGetValue(cardId, out transform);
        }

        /// <summary>
        /// Clears all dead card anchor transforms
        /// </summary>
        public void clearDeadCardAnchors()
        {
            foreach (var pair in deadCardAnchors)
            {
                Destroy(pair.Value.gameObject);
            }

            deadCardAnchors.Clear();
        }

        #region Animation

        /// <summary>
        /// Dictionary.Add throws if the same buff instance id is already registered for the card,
        /// so each buff instance carries one effect.
        /// </summary>
        public void addCardBuffEffect(int cardId, int buffInstanceId, Game.Animations.TableEffect effect)
        {
            if (!cardBuffEffects.TryGetValue(cardId, out var buffs))
            {
                buffs = new Dictionary<int, TableEffect>();
                cardBuffEffects[cardId] = buffs;
            }

            buffs.Add(buffInstanceId, effect);
        }

        /// <summary>
        /// Only unregisters the effect; its GameObject is not destroyed here.
        /// </summary>
        public bool removeCardBuffEffect(int cardId, int buffInstanceId)
        {
            return cardBuffEffects.TryGetValue(cardId, out var buffs) && buffs.Remove(buffInstanceId);
        }

        public bool tryGetCardBuffEffect(int cardId, int buffInstanceId, out TableEffect effect)
        {
            if (cardBuffEffects.TryGetValue(cardId, out var buffs))
            {
                return (buffs.TryGetValue(buffInstanceId, out effect));
            }

            effect = null;
            return false;
        }

        /// <summary>
        /// True when any effect on the card was created from the given animation define reference.
        /// </summary>
        public bool hasBuffEffect(int cardId, DefineReference animRef)
        {
            return cardBuffEffects.TryGetValue(cardId, out var buffs) &&
                   buffs.Any(p => p.Value.define.getDefineRef() == animRef);
        }

        public void clearCardBuffEffects()
        {
            foreach (var pair in cardBuffEffects)
            {
                foreach (var buff in pair.Value)
                {
                    Destroy(buff.Value.gameObject);
                }
            }

            cardBuffEffects.Clear();
        }

        #endregion

        public Game.Animations.AnimationDefine getAnimationDefine(DefineReference animRef)
        {
            return gameManager.getAnimationDefine(animRef);
        }

        /// <summary>
        /// Wraps a skin-defined animation in an EventEffectAnim. When the source or target position
        /// value is 4, the card is read from the named flow variable: a variable that converts to a
        /// null card stores -1, and one that fails to convert leaves the field unchanged.
        /// </summary>
        private void addSkinEffectAnim(
            Game.Animations.AnimationDefine animationDef,
            EventArg arg,
            EventArg effectTriggerArg,
            SkinAnimationRef skinAnimRef,
            Flow flow)
        {
            EventEffectAnim effectAnim = new EventEffectAnim(animationDef, arg, effectTriggerArg, skinAnimRef);
            if (skinAnimRef.sourcePosition == 4)
            {
                object posValue = flow.getFlowVariable(skinAnimRef.sourcePositionVarName);
                if (FlowConvert.tryConvertType(flow, posValue, out Card card))
                {
                    effectAnim.sourceTempVarCardId = card?.id ?? -1;
                }
            }

            if (skinAnimRef.targetPosition == 4)
            {
                object posValue = flow.getFlowVariable(skinAnimRef.targetPositionVarName);
                if (FlowConvert.tryConvertType(flow, posValue, out Card card))
                {
                    effectAnim.targetTempVarCardId = card?.id ?? -1;
                }
            }

            // Goes through addEventAnim, so the effect nests under a still-running ancestor
            // event's animation when one exists.
            addEventAnim(arg, effectAnim);
        }

        /// <summary>
        /// Called before each engine event. An effect event checks the animation of its own entry
        /// node; any other event looks for the nearest enclosing effect event and the animation its
        /// skin attaches to the graph node that raised this event.
        /// </summary>
        private void checkCardSkinEffectAnimations(Flow flow, EventArg arg)
        {
            if (arg.define is IEffectEventDefine)
            {
                checkCardSkinEffectEntryAnimation(flow, arg);
            }
            else
            {
                EventArg triggerArg = getEffectEventTriggerArg(arg);

                if (triggerArg == null)
                {
                    return;
                }

                SkinAnimationRef animRef = getEventSkinAnimRef(arg, triggerArg);

                if (animRef == null)
                {
                    return;
                }

                var animationDef = getAnimationDefine(animRef.animRef);

                if (animationDef != null)
                {
                    addSkinEffectAnim(animationDef, arg, triggerArg, animRef, flow);
                }
            }
        }

        private void checkCardSkinEffectEntryAnimation(Flow flow, EventArg arg)
        {
            if (arg == null)
            {
                return;
            }

            SkinAnimationRef animRef = getEffectEntrySkinAnimRef(arg);

            if (animRef == null)
            {
                return;
            }

            var animationDef = getAnimationDefine(animRef.animRef);

            if (animationDef != null)
            {
                addSkinEffectAnim(animationDef, arg, arg, animRef, flow);
            }
        }

        /// <summary>
        /// Walks from arg itself up through its parents and returns the first EventArg whose define
        /// is an effect event, or null when none is found.
        /// </summary>
        public EventArg getEffectEventTriggerArg(IEventArg arg)
        {
            for (var parentArg = arg; parentArg != null; parentArg = parentArg.parent)
            {
                var argEvent = parentArg as EventArg;

                if (argEvent == null || !(parentArg.define is IEffectEventDefine))
                {
                    continue;
                }

                return argEvent;
            }

            return null;
        }

        /// <summary>
        /// A buff reference takes precedence over a card reference. Either way the effect must be a
        /// GeneratedEffect and a skin must exist; the node is found in the effect's graph by
        /// arg.flowNodeId, and the skin's animation for that node is returned only when its event
        /// matches arg.
        /// </summary>
        public SkinAnimationRef getEventSkinAnimRef(EventArg arg, EventArg effectArg)
        {
            var effectEventDef = effectArg.define as IEffectEventDefine;
            Effect effect = effectEventDef.getEffect(effectArg);

            BuffReference buffDefRef = effect.buffDefineRef;
            DefineReference cardDefRef = effect.cardDefineRef;

            if (buffDefRef != null)
            {
                BuffDefine buffDef = game.getBuffDefine(buffDefRef);
                var skin = getBuffSkin(buffDef);
                var generatedEffect = effect as GeneratedEffect;
                if (generatedEffect == null)
                {
                    return null;
                }

                if (skin == null)
                {
                    return null;
                }

                Node node = THHActionGraph.findNodeById(generatedEffect.graph, arg.flowNodeId);
                return getAnimRefOfEventNode(skin, arg, node);
            }

            if (cardDefRef != null)
            {
                var cardDef = game.getDefine(cardDefRef);
                var skin = getCardSkin(cardDef).Item2;
                var generatedEffect = effect as GeneratedEffect;
                if (generatedEffect == null)
                {
                    return null;
                }

                if (skin == null)
                {
                    return null;
                }

                Node node = THHActionGraph.findNodeById(generatedEffect.graph, arg.flowNodeId);
                return getAnimRefOfEventNode(skin, arg, node);
            }

            return null;
        }

        /// <summary>
        /// Returns the skin animation keyed by the effect's entry node. Activation events add three
        /// gates: the Enable variable must be true, the node's exact type must be PassiveEntryNode
        /// rather than a subclass, and the node must not carry the lastword tag.
        /// </summary>
        public SkinAnimationRef getEffectEntrySkinAnimRef(EventArg effectArg)
        {
            var effectEventDef = effectArg.define as IEffectEventDefine;
            Effect effect = effectEventDef.getEffect(effectArg);

            BuffReference buffDefRef = effect.buffDefineRef;
            DefineReference cardDefRef = effect.cardDefineRef;

            ISkin skin = null;

            if (buffDefRef != null)
            {
                BuffDefine buffDef = game.getBuffDefine(buffDefRef);
                skin = getBuffSkin(buffDef);
            }
            else if (cardDefRef != null)
            {
                var cardDef = game.getDefine(cardDefRef);
                skin = getCardSkin(cardDef).Item2;
            }

            var entryEffect = effect as IEntryNodeEffect;
            if (entryEffect == null)
            {
                return null;
            }

            if (skin == null)
            {
                return null;
            }

            Node node = entryEffect.entryNode;

            if (effectEventDef is EffectActivationEventDefine)
            {
                if (!effectArg.getVar<bool>("Enable"))
                {
                    return null;
                }

                if (node.GetType() != typeof(PassiveEntryNode))
                {
                    return null;
                }

                if ((node as PassiveEntryNode).getTags().Contains("lastword"))
                {
                    return null;
                }
            }

            return getAnimRefOfEntryNode(skin, node);
        }

        /// <summary>
        /// Always returns AllField; neither argument nor area is read.
        /// </summary>
        public TableArea getEventSkinAnimArea(EventArg effectArg, IEventArg arg, int area = 0)
        {
            return Game.Animations.TableArea.AllField;
        }

        private SkinAnimationRef getAnimRefOfEntryNode(ISkin skin, Node node)
        {
            if (node == null || skin == null)
            {
                return null;
            }

            string nodeKey = SkinAnimationRef.getNodeKey(node);

            return skin.getAnimRef(nodeKey);
        }

        private SkinAnimationRef getAnimRefOfEventNode(ISkin skin, IEventArg arg, Node node)
        {
            if (node == null || skin == null)
            {
                return null;
            }

            string nodeKey = SkinAnimationRef.getNodeKey(node);

            SkinAnimationRef animRef = skin.getAnimRef(
                nodeKey);

            if (!isCorrectEventForAnimRef(arg, animRef, node))
            {
                return null;
            }

            return animRef;
        }

        /// <summary>
        /// Resolves which engine event the animation belongs to: the reference stored on the anim
        /// ref, else the event manager's default for the node, else the first visual-effect event
        /// the animation manager lists for the node. If all three are null the check passes only
        /// when arg also maps to a null reference.
        /// </summary>
        private bool isCorrectEventForAnimRef(IEventArg arg, SkinAnimationRef animRef, Node node)
        {
            if (animRef == null)
            {
                return false;
            }

            EventReference eventRef = animRef.eventReference;
            if (eventRef == null)
            {
                eventRef = eventManager.getDefaultNodeEvent(node);
            }

            if (eventRef == null)
            {
                var refs = animManager.getNodeVisualEffectEventRefs(node, getCardPoolSet());
                if (refs != null)
                {
                    eventRef = refs.FirstOrDefault();
                }
            }

            var argEvent = CardManager.getEventReferenceOfEventArg(arg);
            return eventRef == argEvent;
        }

        /// <summary>
        /// Runs from LateUpdate. Keys are copied with ToList so finished effects can be removed
        /// while iterating. A missing or destroyed source transform is looked up again each frame,
        /// with deck and grave positions excluded.
        /// </summary>
        private void updateCardBuffEffects(float deltaTime)
        {
            foreach (var pair in cardBuffEffects)
            {
                int cardId = pair.Key;
                var buffs = pair.Value;

                foreach (int buffId in buffs.Keys.ToList())
                {
                    var buff = buffs[buffId];

                    if (!buff.sourceTransform)
                    {
                        buff.sourceTransform = getCardTransform(cardId, true);
                    }

                    buff.update(deltaTime);

                    if (buff.isFinished())
                    {
                        Destroy(buff.gameObject);
                        buffs.Remove(buffId);
                    }
                }
            }
        }

        /// <summary>
        /// Walks up from the parent, skipping arg itself, to the first ancestor still in the Start
        /// state that has an animation in the cache or queue, and appends anim, wrapped in a fresh
        /// group, to the inserted list of every such animation. Playing groups are not searched.
        /// Returns false when no ancestor qualifies.
        /// </summary>
        private bool addInsertedAnimOfParent(IEventArg arg, TableAnimation anim)
        {
            var parentArg = arg.parent;
            while (parentArg != null)
            {
                if (parentArg.state == EventState.Start)
                {
                    var eventAnims = _animationCache
                        .Concat(_animationQueue)
                        .OfType<EventAnimation>()
                        .Where(e => e.eventArg == parentArg);

                    if (eventAnims.Count() > 0)
                    {
                        foreach (EventAnimation eventAnim in eventAnims)
                        {
                            AnimationGroup group = new AnimationGroup();

                            group.addToGroup(anim);

                            eventAnim.insertedAnims.Add(group);
                        }

                        return true;
                    }
                }

                parentArg = parentArg.parent;
            }

            return false;
        }

        /// <summary>
        /// Nesting under an ancestor wins; only an event with no animated running ancestor goes to
        /// the top-level cache.
        /// </summary>
        public void addEventAnim(IEventArg arg, TableAnimation anim)
        {
            if (addInsertedAnimOfParent(arg, anim))
            {
                return;
            }

            addAnim(anim);
        }

        public void addAnim(TableAnimation anim)
        {
            _animationCache.Add(anim);
        }

        /// <summary>
        /// Searches the cache, the queue and the top level of playing groups, stopping at the first
        /// that held the animation.
        /// </summary>
        public bool removeAnim(TableAnimation anim)
        {
            if (_animationCache.Remove(anim) || _animationQueue.Remove(anim))
            {
                return true;
            }

            foreach (AnimationGroup group in _animationGroups)
            {
                if (group.Remove(anim))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// While the engine reports a current event nothing moves, unless some cached animation
        /// contains a RequestEventAnim; in that case the whole cache moves at once.
        /// </summary>
        public void queueAnims()
        {
            if (game.triggers.currentEvent != null)
            {
                if (!_animationCache.Any(a => a.Any(ca => ca is RequestEventAnim)))
                {
                    return;
                }
            }

            _animationQueue.AddRange(_animationCache);
            _animationCache.Clear();
        }

        /// <summary>
        /// Flattens the playing groups depth-first: each group, then the groups inserted under each
        /// of its animations, recursively.
        /// </summary>
        public AnimationGroup[] getAllPlayingAnimationGroups()
        {
            List<AnimationGroup> groups = new List<AnimationGroup>();
            getAllPlayingAnimationGroupsNonAlloc(_animationGroups, groups);
            return groups.ToArray();
        }

        private void getAllPlayingAnimationGroupsNonAlloc(List<AnimationGroup> source, List<AnimationGroup> results)
        {
            foreach (AnimationGroup group in source)
            {
                results.Add(group);

                foreach (TableAnimation groupAnim in group)
                {
                    getAllPlayingAnimationGroupsNonAlloc(groupAnim.insertedAnims, results);
                }
            }
        }

        /// <summary>
        /// Two phases per frame. First the queue is emptied: its head starts a group,
        /// getGroupedAnimations pulls in further queued animations that play alongside it, and
        /// those leave the queue. Then groups update in order until one is blocked.
        /// </summary>
        public void updateAnim()
        {
            while (_animationQueue.Count > 0)
            {
                var anim = _animationQueue[0];

                _animationQueue.RemoveAt(0);

                AnimationGroup group = new AnimationGroup();

                group.addToGroup(anim);

                foreach (TableAnimation groupAnim in anim.getGroupedAnimations(_animationQueue))
                {
                    group.addToGroup(groupAnim);
                }

                _animationGroups.Add(group);

                // Removes the grouped animations so they are not grouped a second time when the
                // loop picks the next head.
                foreach (TableAnimation groupAnim in group)
                {
                    _animationQueue.Remove(groupAnim);
                }
            }

            if (_animationGroups.Count > 0)
            {
                for (int index = 0; index < _animationGroups.Count; index++)
                {
                    var group = _animationGroups[index];

                    // allowed becomes true when any earlier group refuses to let this one
                    // continue, and then this group and every later one skip the frame. Example:
                    // groups A, B, C where A.continueNextGroup(C) is false; A and B update, C and
                    // any after it wait.
                    bool allowed = false;
                    for (int i = 0; i < index; i++)
                    {
                        if (!_animationGroups[i].continueNextGroup(group))
                        {
                            allowed = true;
                            break;
                        }
                    }

                    if (allowed)
                    {
                        break;
                    }

                    group.update(this, Time.deltaTime);
                    // A group with no animations left is removed, and index steps back so the
                    // group that moves into its slot is not skipped.
                    if (group.Count <= 0)
                    {
                        _animationGroups.RemoveAt(index);
                        index--;
                    }
                }

                // Fires only on the frame the last group is removed; an empty pipeline on later
                // frames does not raise it again.
                if (_animationGroups.Count <= 0)
                {
                    onAllAnimsFinished?.Invoke();
                }
            }
        }

        public event Action onAllAnimsFinished;

        /// <summary>
        /// Player whose animations are being shown; item open state, secret visibility and the
        /// master's item attack bonus all compare owners against it.
        /// </summary>
        public Player currentAnimPlayer { get; set; }

        #region Beta Snapshots
        
        public CardSnapshot newSnapshot(Card card)
        {
            return game.snapshotCard(card);
        }

        /// <summary>
        /// Starts from the card's current state and rolls the snapshot back through the engine's
        /// change history to the index recorded before the event, so an animation can show values
        /// from before the event's changes. Returns null when the named variable holds no card.
        /// </summary>
        public CardSnapshot getEventCardSnapshot(EventAnimStartData animData, String varName)
        {
            Card card = animData.getVar<Card>(varName);
            if (card == null)
            {
                return null;
            }

            var snapshot = newSnapshot(card);
            var index = game.triggers.getEventIndexBefore(animData.eventArg);
            game.triggers.revertChanges((IChangeable) snapshot, index);

            return snapshot;
        }

        /// <summary>
        /// Same as above from a raw event argument, but passes the recorded index plus one to
        /// revertChanges.
        /// </summary>
        public CardSnapshot getEventCardSnapshot(IEventArg eventArg, String varName)
        {
            Card card = eventArg.getVar<Card>(varName);
            if (card == null)
            {
                return null;
            }

            var snapshot = newSnapshot(card);
            var index = game.triggers.getEventIndexBefore(eventArg);
            game.triggers.revertChanges((IChangeable) snapshot, index+1);

            return snapshot;
        }

        #endregion
    }
}
