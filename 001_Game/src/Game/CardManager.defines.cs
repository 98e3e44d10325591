/*
 * Adds the card, action, buff and skin definition parts of the card manager, all kept in card
 * pools that are looked up by reference. Token evaluation walks a card's generated effects, their
 * action graphs, buff effects and the card's own properties to collect the distinct card defines
 * it refers to. The deck ordering methods first await the loading of every pool the deck items
 * name and only then sort, so cost lookups find loaded defines. The create and clone helpers
 * return defines that are not yet in any pool; the add and remove helpers change a pool's lists
 * and keep linked event defines and buff skins in step.
 */
using Controllers;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using TouhouCardEngine;
using TouhouCardEngine.Interfaces;
using TouhouCardEngine.Shared;
using TouhouHeartstone;
using UI;
using UnityEngine;

namespace Game
{
    public partial class CardManager : BJSYGameCore.Manager
    {
        /// <summary>
        /// Returns the distinct card defines that the given card refers to, in the order they are
        /// found: generated effects first, then property values. A null define gives an empty
        /// array. The local functions share the defines and checkedGraphs lists, so each result
        /// appears once and each graph is walked once even when buffs lead back to the same graph.
        /// </summary>
        public TouhouCardEngine.CardDefine[] evaluateCardTokens(
            TouhouCardEngine.CardDefine define,
            IEnumerable<ICardPoolReference> cardPoolSet)
        {
            if (define == null)
                return Array.Empty<TouhouCardEngine.CardDefine>();
            var defines = new List<TouhouCardEngine.CardDefine>();
            var checkedGraphs = new List<ActionGraph>();
            // Unpacks a property or port value into card references, recursing through lists and
            // through both sides of pairs. Values of any other type are ignored.
            void addDefRefByObject(object obj)
            {
                if (obj is DefineReference defRef)
                {
                    addDefRef(defRef);
                }
                else if (obj is IList list)
                {
                    foreach (var item in list)
                    {
                        addDefRefByObject(item);
                    }
                }
                else if (obj is Pair pair)
                {
                    addDefRefByObject(pair.key);
                    addDefRefByObject(pair.value);
                }
            }
            // Resolves a card reference against the given pool set and adds it. Buff references
            // are skipped here because buffs are handled by addBuffDefRef.
            void addDefRef(DefineReference defRef)
            {
                if (defRef is BuffReference)
                {
                    return;
                }
                var cardPoolRef = getCardPoolReferenceInEnv(defRef.cardPoolId, cardPoolSet);
                var cardDefine = getCardDefine(cardPoolRef, defRef.defineId);
                if (cardDefine == null)
                    return;
                if (defines.Contains(cardDefine))
                    return;
                // Master cards and the card being evaluated are never returned as its own tokens.
                if (cardDefine.isMaster() || cardDefine == define)
                    return;
                defines.Add(cardDefine);
            }
            // A null effect is allowed and adds nothing. Only prop dictionary values that are
            // themselves a DefineReference are read here; lists inside propDict are not unpacked.
            void addEffectDefRef(TouhouCardEngine.GeneratedEffect effect)
            {
                if (effect == null)
                    return;
                addGraphDefRef(effect.graph);
                foreach (var kv in effect.propDict)
                {
                    if (kv.Value is DefineReference defRef)
                        addDefRef(defRef);
                }
            }
            void addGraphDefRef(ActionGraph actionGraph)
            {
                // Marking the graph before walking it stops endless recursion when a buff's effect
                // leads back to a graph already in progress.
                if (checkedGraphs.Contains(actionGraph))
                    return;
                checkedGraphs.Add(actionGraph);
                foreach (var node in actionGraph.nodes)
                {
                    // Only action nodes that have a define reference are inspected; other nodes
                    // cannot carry reference inputs.
                    if (!(node is ActionNode actNode))
                        continue;
                    if (actNode.defineRef == null)
                        continue;
                    foreach (var inputPort in actNode.inputPorts)
                    {
                        var inputName = inputPort.name;
                        // Ports that are not ValueInput get param index -1 when their default
                        // value is read.
                        var paramIndex = (inputPort as ValueInput)?.paramIndex ?? -1;
                        var inputValue = actNode.getInputDefaultValue(inputName, paramIndex);
                        if (inputValue == null)
                            continue;
                        // The port's declared type decides how its default value is read: buff
                        // references are expanded into the buff's effects, card references are
                        // collected directly, and ports of any other type are skipped.
                        var inputValueType = NodeValueTypeHelper.getNodeValueType(inputPort.define.type);
                        if (inputValueType.type == ActionNodeValueType.buffReference)
                        {
                            addBuffDefRefByObject(inputValue);
                        }
                        else if (inputValueType.type == ActionNodeValueType.cardReference)
                        {
                            addDefRefByObject(inputValue);
                        }
                    }
                }
            }
            // Same unpacking as addDefRefByObject, but each reference found is treated as a buff
            // and expanded.
            void addBuffDefRefByObject(object obj)
            {
                if (obj is DefineReference defRef)
                {
                    addBuffDefRef(defRef);
                }
                else if (obj is IList list)
                {
                    foreach (var item in list)
                    {
                        addBuffDefRefByObject(item);
                    }
                }
                else if (obj is Pair pair)
                {
                    addBuffDefRefByObject(pair.key);
                    addBuffDefRefByObject(pair.value);
                }
            }
            // When the buff resolves, each of its effects is scanned like a card effect, so cards
            // that are only named inside a buff's graph are still found. A buff that cannot be
            // resolved adds nothing.
            void addBuffDefRef(DefineReference buffRef)
            {
                var cardPoolRef = getCardPoolReferenceInEnv(buffRef.cardPoolId, cardPoolSet);
                if (tryGetBuffDefine(cardPoolRef, buffRef.defineId, out var buffDefine))
                {
                    foreach (var effect in buffDefine.effectList)
                    {
                        addEffectDefRef(effect);
                    }
                }
            }
            foreach (var effect in define.getGeneratedEffects())
            {
                addEffectDefRef(effect);
            }
            foreach (var propName in define.getPropNames())
            {
                // These two properties are skipped, so references stored under them are never
                // returned as tokens.
                if (propName == "_CLONE_SOURCE")
                {
                    continue;
                }
                if (propName == "_CONJOINED_CARDS")
                {
                    continue;
                }
                var objValue = define.getProp<object>(propName);
                addDefRefByObject(objValue);
            }
            return defines.ToArray();
        }
        /// <summary>
        /// Loads every pool the deck names, resolving pool ids as local pools, then sorts. Cards
        /// are ordered by cost, then pool id, then define id. A card whose define cannot be found
        /// sorts as cost 0. For example, two cost 2 cards from pool 1 with define ids 5 and 3 come
        /// out as 3 then 5.
        /// </summary>
        public async Task<DeckItem[]> orderDeckItemsByLocalPools(IEnumerable<DeckItem> deckItems)
        {
            // Loading happens before sorting because the sort key reads card defines synchronously
            // and would see cost 0 for any pool not yet loaded.
            foreach (var deckItem in deckItems)
            {
                var cardPoolRef = getLocalCardPoolReference(deckItem.cardRef.cardPoolId);
                await getOrLoadCardPool(cardPoolRef, false);
            }
            return deckItems
                .OrderBy(item =>
                {
                    var cardRef = item.cardRef;
                    var cardPoolRef = getLocalCardPoolReference(cardRef.cardPoolId);
                    var card = getCardDefine(cardPoolRef, cardRef.defineId);
                    if (card == null)
                        return 0;
                    return card.getCost();
                })
                .ThenBy(item => item.cardRef.cardPoolId)
                .ThenBy(item => item.cardRef.defineId)
                .ToArray();
        }
        /// <summary>
        /// Same as orderDeckItemsByLocalPools, but pool ids are resolved against the given
        /// environment instead of the local pools.
        /// </summary>
        public async Task<DeckItem[]> orderDeckItemsByPoolsInEnv(IEnumerable<DeckItem> deckItems, IEnumerable<ICardPoolReference> env)
        {
            foreach (var deckItem in deckItems)
            {
                var cardPoolRef = getCardPoolReferenceInEnv(deckItem.cardRef.cardPoolId, env);
                await getOrLoadCardPool(cardPoolRef, false);
            }
            return deckItems
                .OrderBy(item =>
                {
                    var cardRef = item.cardRef;
                    var cardPoolRef = getCardPoolReferenceInEnv(cardRef.cardPoolId, env);
                    var card = getCardDefine(cardPoolRef, cardRef.defineId);
                    if (card == null)
                        return 0;
                    return card.getCost();
                })
                .ThenBy(item => item.cardRef.cardPoolId)
                .ThenBy(item => item.cardRef.defineId)
                .ToArray();
        }

        /// <summary>
        /// The data path is stored before the sprite and card pool setup run; the action and
        /// keyword setup come after the pool setup.
        /// </summary>
        protected override void onAwake()
        {
            base.onAwake();
            _persistentDataPath = Application.persistentDataPath;
            onAwake_Sprite();
            onAwake_CardPool();

            onAwake_Actions();
            onAwake_Keywords();
        }
        /// <summary>
        /// Unity calls this when the component is reset in the editor; it links the MainManager
        /// found in this object's scene.
        /// </summary>
        protected void Reset()
        {
            _game = BJSYGameCore.TransformHelper.findComponentInScene<MainManager>(this.gameObject.scene);
        }

        public MainManager game
        {
            get { return _game; }
            set { _game = value; }
        }

        /// <summary>
        /// Builds a new, empty action define for a local pool without adding it; callers pass it to
        /// addActionDefine. Returns null if the pool cannot be found.
        /// </summary>
        public TouhouCardEngine.GeneratedActionDefine createActionDefine(
            long cardPoolId,
            string name,
            NodeDefineType type)
        {
            var cardPoolRef = getLocalCardPoolReference(cardPoolId);
            if(tryGetCardPool(cardPoolRef, out var cardPool))
            {
                var actDefList = cardPool.actionDefineList;
                // The new id is one above the largest existing id, floored at zero first. Ids 3
                // and 7 give 8; an empty list gives 1.
                var maxActDefId = Math.Max(0, actDefList.Count > 0 ? actDefList.Max(def => def.defineId) : 0) + 1;
                var actDef = new TouhouCardEngine.GeneratedActionDefine(
                    new ActionGraph(),
                    maxActDefId,
                    type,
                    null,
                    name,
                    null,
                    null);
                actDef.cardPoolId = cardPoolId;
                // Node setup runs after cardPoolId is set.
                actDef.InitNodes();
                return actDef;
            }
            return null;
        }
        /// <summary>
        /// Deep-copies an action define by a JSON round trip and points the copy at the given pool.
        /// The copy is not added to any pool.
        /// </summary>
        public TouhouCardEngine.GeneratedActionDefine cloneActionDefine(
            long cardPoolId,
            TouhouCardEngine.GeneratedActionDefine define)
        {
            var defineJson = new SerializableActionDefine(define);
            var serialize = JsonHelper.toJson(defineJson, false);
            var deserialize = JsonHelper.fromJson<SerializableActionDefine>(serialize);
            var nodeDefiner = getLocalNodeDefiner();
            var newDefine = deserialize.toGeneratedActionDefine(GraphTypes.getTypeByName);
            newDefine.cardPoolId = cardPoolId;
            // The graph is tied to the new define before its nodes are defined.
            newDefine.graph.DefineGeneratedActionDefine(newDefine);
            newDefine.graph.DefineNodes(nodeDefiner);
            var graph = newDefine.graph;
            // Connections are rebuilt only after the nodes exist, because they are resolved
            // against the new graph.
            var conns = deserialize.graph.GetConnections(graph);
            graph.AddConnections(conns);
            return newDefine;
        }
        /// <summary>
        /// Appends the define to the local pool's list without checking ids or duplicates. Event
        /// actions also get a matching event define built by the event manager and registered in
        /// the same pool. Nothing happens if the pool cannot be found.
        /// </summary>
        public void addActionDefine(long cardPoolId, TouhouCardEngine.GeneratedActionDefine actionDefine)
        {
            var cardPoolRef = getLocalCardPoolReference(cardPoolId);
            if (tryGetCardPool(cardPoolRef, out var cardPool))
            {
                cardPool.actionDefineList.Add(actionDefine);
                if (actionDefine.type == NodeDefineType.Event)
                {
                    var eventDefine = this.game.eventManager.generateEventDefineForActionDefine(actionDefine);
                    addEventDefine(cardPoolId, eventDefine);
                }
            }
        }
        /// <summary>
        /// Removes by reference from the pool named by the define's own cardPoolId. For event
        /// actions the paired event define is removed by event name. Returns false for null, for a
        /// missing pool, or when the define is not in the list.
        /// </summary>
        public bool removeActionDefine(TouhouCardEngine.GeneratedActionDefine actionDefine)
        {
            if (actionDefine == null)
                return false;
            var cardPoolRef = getLocalCardPoolReference(actionDefine.cardPoolId);
            if (tryGetCardPool(cardPoolRef, out var cardPool) &&
                cardPool.actionDefineList.Remove((TouhouCardEngine.GeneratedActionDefine)actionDefine))
            {
                if (actionDefine.type == NodeDefineType.Event)
                {
                    removeEventDefine(actionDefine.cardPoolId, actionDefine.getEventName());
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Looks the define up by id first; built-in defines are not in a pool list, so removing
        /// them returns false.
        /// </summary>
        public bool removeActionDefine(long cardPoolId, int id)
        {
            if (!(getLocalActionDefine(cardPoolId, id) is TouhouCardEngine.GeneratedActionDefine actionDef))
                return false;
            return removeActionDefine(actionDef);
        }
        /// <summary>
        /// Returns null for a null reference. A loaded pool is searched by define id. If no pool is
        /// loaded but the reference names the built-in pool, the built-in defines are searched
        /// instead.
        /// </summary>
        public TouhouCardEngine.ActionDefine getActionDefine(ICardPoolReference poolRef, int id)
        {
            if (poolRef == null)
                return null;
            if (tryGetCardPool(poolRef, out var cardPool))
            {
                return cardPool.actionDefineList.Find(g => g.defineId == id);
            }
            else if (isBuiltinCardPool(poolRef))
            {
                var builtinActionDef = builtinActionDefines.FirstOrDefault(a => a.defineId == id);
                if (builtinActionDef != null)
                    return builtinActionDef;
                var actionDef = builtinActionDefines.FirstOrDefault(d => d.obsoleteNames.Contains(this.name));
                if (actionDef != null)
                    return actionDef;
            }
            return null;
        }
        public ActionDefine getLocalActionDefine(long poolId, int id)
        {
            var cardPoolRef = getLocalCardPoolReference(poolId);
            return getActionDefine(cardPoolRef, id);
        }
        public ActionDefine getLocalActionDefine(ActionReference actRef)
        {
            if (actRef == null)
                return null;
            return getLocalActionDefine(actRef.cardPoolId, actRef.defineId);
        }
        public ActionDefine getActionDefineInEnv(ActionReference actRef, IEnumerable<ICardPoolReference> env)
        {
            if (actRef == null)
                return null;
            var poolRef = getCardPoolReferenceInEnv(actRef.cardPoolId, env);
            return getActionDefine(poolRef, actRef.defineId);
        }
        /// <summary>
        /// Matches the name against each built-in define's obsolete names and returns a reference
        /// with pool id 0, or null when none match.
        /// </summary>
        public ActionReference getBuiltinActionReferenceFromName(string name)
        {
            var actDef = builtinActionDefines.FirstOrDefault(d => d.obsoleteNames.Contains(name));
            if (actDef != null)
                return new ActionReference(0, actDef.defineId);
            return null;
        }
        /// <summary>
        /// Returns a copy of the pool's list, so callers can change the array without touching the
        /// pool; a missing pool gives an empty array.
        /// </summary>
        public TouhouCardEngine.GeneratedActionDefine[] getActionDefines(ICardPoolReference cardPoolRef)
        {
            if (tryGetCardPool(cardPoolRef, out var cardPool))
            {
                return cardPool.actionDefineList.ToArray();
            }
            return new TouhouCardEngine.GeneratedActionDefine[0];
        }
        public TouhouCardEngine.GeneratedActionDefine[] getLocalActionDefines(long cardPoolId)
        {
            var cardPoolRef = getLocalCardPoolReference(cardPoolId);
            return getActionDefines(cardPoolRef);
        }
        public TouhouCardEngine.GeneratedActionDefine[] getActionDefinesInEnv(
            long cardPoolId,
            IEnumerable<ICardPoolReference> env)
        {
            var cardPoolRef = getCardPoolReferenceInEnv(cardPoolId, env);
            return getActionDefines(cardPoolRef);
        }
        /// <summary>
        /// Built-in defines come first, followed by each included pool's defines in argument order.
        /// A null array is allowed, and pools that cannot be found add nothing.
        /// </summary>
        public TouhouCardEngine.ActionDefine[] getAllActionDefines(params ICardPoolReference[] includedCardPools)
        {
            var results = new List<TouhouCardEngine.ActionDefine>();
            foreach (var actionDef in builtinActionDefines)
            {
                results.Add(actionDef);
            }
            if (includedCardPools != null)
            {
                foreach (var cardPoolRef in includedCardPools)
                {
                    results.AddRange(getActionDefines(cardPoolRef));
                }
            }
            return results.ToArray();
        }

        /// <summary>
        /// Built-in action defines are read from these three assemblies once, when the manager
        /// wakes.
        /// </summary>
        private void onAwake_Actions()
        {
            builtinActionDefines = ActionDefine.loadDefinesFromAssemblies(new Assembly[]
            {
                typeof(TouhouCardEngine.CardEngine).Assembly,
                typeof(TouhouHeartstone.HearthStoneRule).Assembly,
                typeof(EffectEditorLibrary).Assembly,
            });
        }

        public List<TouhouCardEngine.ActionDefine> builtinActionDefines { get; private set; }

        /// <summary>
        /// Makes a new buff define with the next free id but does not add it, so two calls before
        /// addBuffDefine return the same id. Ids 1 and 4 give 5; an empty list gives 1. Throws
        /// KeyNotFoundException when the pool is missing.
        /// </summary>
        public TouhouCardEngine.GeneratedBuffDefine createBuffDefine(long cardPoolId)
        {
            var cardPool = getLocalCardPool(cardPoolId);
            if (cardPool == null)
                throw new KeyNotFoundException($"不存在卡池{cardPoolId}");
            var maxId = cardPool.buffDefineList.Count > 0 ?
                cardPool.buffDefineList.Max(b => b.id) + 1 :
                1;
            var buffDefine = new TouhouCardEngine.GeneratedBuffDefine(cardPoolId, maxId, null, null);
            return buffDefine;
        }
        /// <summary>
        /// Deep-copies a buff define by a JSON round trip and keeps its pool id. Each effect is
        /// pointed back at the new define and cleared of any card link, so the copy's effects
        /// belong to the buff only. The copy is not added to a pool.
        /// </summary>
        public TouhouCardEngine.GeneratedBuffDefine cloneBuffDefine(TouhouCardEngine.GeneratedBuffDefine buffDefine)
        {
            var defineJson = new SerializableBuffDefine(buffDefine);
            var serialize = JsonHelper.toJson(defineJson, false);
            var deserialize = JsonHelper.fromJson<SerializableBuffDefine>(serialize);
            var nodeDefiner = this.getLocalNodeDefiner();
            var newDefine = deserialize.toGeneratedBuffDefine(nodeDefiner);
            newDefine.cardPoolId = buffDefine.cardPoolId;
            foreach (var effect in newDefine.effectList)
            {
                effect.buffDefineRef = newDefine.getDefineRef();
                effect.cardDefineRef = null;
            }
            return newDefine;
        }
        /// <summary>
        /// Copies a buff into another local pool under that pool's next free id and adds it right
        /// away. Each of the source buff's skins is copied too, with its name key run through the
        /// language table's copy format, and the localized strings for its description and image
        /// keys are copied from the source pool when the target lacks them.
        /// </summary>
        public TouhouCardEngine.BuffDefine pasteBuffDefine(long cardPoolId, TouhouCardEngine.BuffDefine buffDefine)
        {
            var newDefine = buffDefine.Clone();
            var defineCardPool = getLocalCardPool(buffDefine.cardPoolId);
            var cardPool = getLocalCardPool(cardPoolId);
            var maxId = cardPool.buffDefineList.Count > 0 ?
                cardPool.buffDefineList.Max(b => b.id) + 1 :
                1;
            newDefine.cardPoolId = cardPoolId;
            // The id is set after cloning, so the skin copies below must use maxId to stay linked
            // to the new buff.
            newDefine.id = maxId;
            addBuffDefine(cardPoolId, newDefine as GeneratedBuffDefine);
            var buffSkins = getBuffSkins(buffDefine);
            foreach (var skin in buffSkins)
            {
                var newSkin = skin.Clone();
                newSkin.buffId = maxId;
                newSkin.nameKey = string.Format(game.lang._("{0}（复制）"), newSkin.nameKey);
                // The formatted name key is added as a new localized string only once per target
                // pool.
                if (!cardPool.localizedStringList.Exists(s => s.value == newSkin.nameKey))
                {
                    cardPool.localizedStringList.Add(new LocalizedString(newSkin.nameKey));
                }
                if (!string.IsNullOrEmpty(skin.descKey))
                {
                    if (!cardPool.localizedStringList.Exists(s => s.value == skin.descKey))
                    {
                        var localizeStr = defineCardPool.localizedStringList.Find(s => s.value == skin.descKey);
                        if (localizeStr != null)
                            cardPool.localizedStringList.Add(localizeStr.Clone());
                    }
                }
                if (!string.IsNullOrEmpty(skin.imagePathKey))
                {
                    if (!cardPool.localizedStringList.Exists(s => s.value == skin.imagePathKey))
                    {
                        var localizeStr = defineCardPool.localizedStringList.Find(s => s.value == skin.imagePathKey);
                        if (localizeStr != null)
                            cardPool.localizedStringList.Add(localizeStr.Clone());
                    }
                }
                addBuffSkin(cardPoolId, newSkin);
            }
            return newDefine;
        }
        /// <summary>
        /// Throws KeyNotFoundException when the pool is missing. The define is appended without any
        /// id check.
        /// </summary>
        public void addBuffDefine(long cardPoolId, TouhouCardEngine.GeneratedBuffDefine define)
        {
            var cardPool = getLocalCardPool(cardPoolId);
            if (cardPool == null)
                throw new KeyNotFoundException($"不存在卡池{cardPoolId}");
            cardPool.buffDefineList.Add(define);
        }
        /// <summary>
        /// Returns false when the pool or the buff cannot be found.
        /// </summary>
        public bool removeBuffDefine(long cardPoolId, int buffId)
        {
            var cardPoolRef = getLocalCardPoolReference(cardPoolId);
            if (!tryGetBuffDefine(cardPoolRef, buffId, out var buffDef))
                return false;
            return removeBuffDefine(cardPoolId, buffDef);
        }
        /// <summary>
        /// Removing a buff also removes every skin with its id from the same pool; skins stay when
        /// the buff was not in the list.
        /// </summary>
        public bool removeBuffDefine(long cardPoolId, TouhouCardEngine.GeneratedBuffDefine buffDefine)
        {
            var cardPool = getLocalCardPool(cardPoolId);
            if (cardPool == null)
                throw new KeyNotFoundException($"不存在卡池{cardPoolId}");
            if (cardPool.buffDefineList.Remove(buffDefine))
            {
                cardPool.buffSkinList.RemoveAll(skin => skin.buffId == buffDefine.id);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Searches a loaded pool by buff id and gives the first match. Both a missing pool and an
        /// unknown id return false with a null define.
        /// </summary>
        public bool tryGetBuffDefine(
            ICardPoolReference cardPoolRef,
            int buffDefineId,
            out TouhouCardEngine.GeneratedBuffDefine buffDefine)
        {
            if (!tryGetCardPool(cardPoolRef, out var cardPool))
            {
                buffDefine = null;
                return false;
            }
            buffDefine = cardPool.buffDefineList.Find(b => b.id == buffDefineId);
            return buffDefine != null;
        }
        /// <summary>
        /// Unlike the array getters this returns null when the pool is missing. Two buffs with the
        /// same id make ToDictionary throw ArgumentException.
        /// </summary>
        public Dictionary<int, BuffDefine> getBuffDefines(ICardPoolReference cardPoolRef)
        {
            if (!tryGetCardPool(cardPoolRef, out var cardPool))
            {
                return null;
            }
            return cardPool.buffDefineList.ToDictionary(b => b.id, b => (BuffDefine)b);
        }
        /// <summary>
        /// Creates an unregistered skin for the buff. An existing skin only causes a warning; the
        /// new skin is still returned and has to be added with addBuffSkin.
        /// </summary>
        public BuffSkin createBuffSkin(long cardPoolId, int buffId)
        {
            var cardPool = getLocalCardPool(cardPoolId);
            if (cardPool == null)
                throw new KeyNotFoundException($"不存在卡池{cardPoolId}");
            var buffSkin = new BuffSkin();
            buffSkin.buffId = buffId;
            if (cardPool.buffSkinList.Find(s => s.buffId == buffId) != null)
            {
                Debug.LogWarning($"已经存在增益{buffId}的皮肤");
            }
            return buffSkin;
        }
        public BuffSkin[] cloneLocalBuffSkins(long cardPoolId, int buffId)
        {
            var cardPoolRef = getLocalCardPoolReference(cardPoolId);
            return cloneBuffSkins(cardPoolRef, buffId);
        }
        public BuffSkin[] cloneBuffSkins(TouhouCardEngine.BuffDefine buff)
        {
            var skins = getBuffSkins(buff);
            return cloneBuffSkins(skins);
        }
        public BuffSkin[] cloneBuffSkins(ICardPoolReference poolRef, int buffId)
        {
            var skins = getBuffSkins(poolRef, buffId);
            return cloneBuffSkins(skins);
        }
        /// <summary>
        /// Each skin is copied through its copy constructor.
        /// </summary>
        public BuffSkin[] cloneBuffSkins(BuffSkin[] skins)
        {
            return Array.ConvertAll(skins, s => new BuffSkin(s));
        }
        public void addBuffSkin(long cardPoolId, BuffSkin buffSkin)
        {
            var cardPool = getLocalCardPool(cardPoolId);
            if (cardPool == null)
                throw new KeyNotFoundException($"不存在卡池{cardPoolId}");
            cardPool.buffSkinList.Add(buffSkin);
        }
        /// <summary>
        /// A missing pool is ignored here, unlike addBuffSkin, which throws.
        /// </summary>
        public void removeAllBuffSkins(long cardPoolId, int buffId)
        {
            var cardPool = getLocalCardPool(cardPoolId);
            if (cardPool == null)
                return;
            cardPool.buffSkinList.RemoveAll(s => s.buffId == buffId);
        }
        /// <summary>
        /// Searches every local pool and stops at the first pool whose list removes the skin.
        /// </summary>
        public bool removeBuffSkin(BuffSkin buffSkin)
        {
            foreach (var cardPool in _localCardPoolDict.Values)
            {
                if (cardPool.buffSkinList.Remove(buffSkin))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// The default skin is the first one in the pool's list with the buff's id, or null when
        /// there are none.
        /// </summary>
        public BuffSkin getDefaultBuffSkin(TouhouCardEngine.BuffDefine buffDefine)
        {
            var cardPoolRef = getCardPoolReferenceOfBuff(buffDefine);
            return getDefaultBuffSkin(cardPoolRef, buffDefine.id);
        }
        public BuffSkin getDefaultBuffSkin(ICardPoolReference cardPoolRef, int buffId)
        {
            return getBuffSkins(cardPoolRef, buffId).FirstOrDefault();
        }
        public BuffSkin getBuffSkin(TouhouCardEngine.BuffDefine buffDefine)
        {
            return getDefaultBuffSkin(buffDefine);
        }
        public BuffSkin getBuffSkin(ICardPoolReference cardPoolRef, int buffId)
        {
            return getDefaultBuffSkin(cardPoolRef, buffId);
        }
        public BuffSkin[] getBuffSkins(TouhouCardEngine.BuffDefine buffDefine)
        {
            var cardPoolRef = getCardPoolReferenceOfBuff(buffDefine);
            return getBuffSkins(cardPoolRef, buffDefine.id);
        }
        /// <summary>
        /// A pool that cannot be found gives an empty array; otherwise the skins keep their list
        /// order.
        /// </summary>
        public BuffSkin[] getBuffSkins(ICardPoolReference cardPoolRef, int buffId)
        {
            if (!tryGetCardPool(cardPoolRef, out var cardPool))
            {
                return Array.Empty<BuffSkin>();
            }
            return cardPool.buffSkinList
                .Where(s => s.buffId == buffId)
                .ToArray();
        }
    }
}
