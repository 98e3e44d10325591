/*
 * Turns a serialized card pool into a runtime CardPool by converting action defines first, then
 * card defines, buff defines and skins. Every effect becomes one or more GeneratedEffect objects,
 * and each of those gets an ActionGraph rebuilt from serialized node lists. Node positions come
 * from SerializableActionNodeGraphInfo entries, matched by card or buff id, effect index and entry
 * type. Graph building is recursive: ConvertActionNodeChain and ConvertActionValueRef share an
 * id-to-node dictionary carried in ActionNodeGraphParams, so each serialized node is built once
 * per sub-graph, and free nodes kept by the editor are added afterwards. getActionDefine resolves
 * node definitions against the defines already converted from this pool or against the
 * CardManager, so action defines must be converted before any card or buff graph.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Controllers;
using UI;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using TouhouCardEngine;
using TouhouCardEngine.Interfaces;
using TouhouCardEngine.Shared;
using TouhouHeartstone;
using Logger = UnityEngine.Debug;

namespace Game
{
    /// <summary>
    /// One instance holds the state for converting one pool: convertedActionDefines grows on each
    /// ConvertActionDefines call, and getActionDefine takes the first match from it with
    /// FirstOrDefault.
    /// </summary>
    public class CardPoolConvertor {
        SerializableCardPool _cardPool;
        long poolId;
        /// <summary>
        /// Snapshot of the pool's graph infos taken in the constructor; every getGraphInfo overload
        /// scans it linearly and returns the first match.
        /// </summary>
        SerializableActionNodeGraphInfo[] _graphInfos;
        TypeFinder typeFinder;
        MainManager mainManager;
        /// <summary>
        /// Lookup target for same-pool action references; ConvertActionDefines fills it before
        /// wiring any graph, so nodes can refer to defines from the same batch.
        /// </summary>
        List<GeneratedActionDefine> convertedActionDefines;
        CardManager cardManager => mainManager.card;
        /// <summary>
        /// Handed to each effect graph's DefineNodes; it is built with callbacks into this
        /// instance, so node definitions resolve against the pool being converted.
        /// </summary>
        INodeDefiner definer;
        /// <summary>
        /// Only stores inputs and builds the definer; no conversion happens until Convert is
        /// called.
        /// </summary>
        public CardPoolConvertor(long poolId,SerializableCardPool pool,MainManager mainManager,TypeFinder typeFinder){
            _cardPool = pool;
            this.poolId = poolId;
            // ToArray copies the list, so graph infos added to the serializable pool after
            // construction are not seen by getGraphInfo.
            this._graphInfos = _cardPool.actionNodeGraphInfoList.ToArray();
            this.typeFinder = typeFinder;
            this.mainManager = mainManager;
            this.definer = new THHNodeDefiner(
                new ActionDefineFinder(this.getActionDefine),
                new EventTriggerTimeFinder(this.getEventDefine)
            );
            convertedActionDefines = new List<GeneratedActionDefine>();
        }
        /// <summary>
        /// Action defines go first because ConvertCardDefine and ConvertBuffDefine build graphs
        /// whose nodes call getActionDefine, which searches convertedActionDefines. Any exception
        /// from an effect is not caught here, so one bad effect aborts the whole pool.
        /// </summary>
        public CardPool Convert(){
            GeneratedActionDefine[] actionDefines = ConvertActionDefines(_cardPool.actionDefineList);
            List<CardDefine> cardDefines = _cardPool.cardDefineList.ConvertAll<CardDefine>(c => ConvertCardDefine(c));
            List<GeneratedBuffDefine> buffDefines = _cardPool.buffDefineList.ConvertAll<GeneratedBuffDefine>(b => ConvertBuffDefine(b));
            // Skins need no graph work and are mapped directly through toSkin.
            List<CardSkinData> cardSkins = _cardPool.cardSkinList.ConvertAll(s => s.toSkin());
            List<BuffSkin> buffSkins = _cardPool.buffSkinList.ConvertAll(s => s.toSkin());
            return new CardPool{
                cardDefineList=cardDefines,
                buffDefineList=buffDefines,
                actionDefineList=new List<GeneratedActionDefine>(actionDefines),
                cardSkinList=cardSkins,
                buffSkinList=buffSkins
            };
        }

        /// <summary>
        /// With a reference, a define from this pool is searched by defineId in
        /// convertedActionDefines, and a define from another pool comes from the CardManager.
        /// Without a reference, the name is tried as a builtin first and then as an editorName
        /// among converted defines. So a builtin wins over a converted define with the same name.
        /// The result can be null when nothing matches.
        /// </summary>
        ActionDefine getActionDefine(ActionReference actRef,string name){
            ActionDefine result = null;
            if(actRef!=null){
                // poolId here is the id passed to the constructor, so references that carry this
                // pool's id never go to the CardManager.
                if(actRef.cardPoolId==poolId){
                    result=convertedActionDefines.FirstOrDefault(a=>a.defineId==actRef.defineId);
                }else{
                    result=cardManager.getLocalActionDefine(actRef);
                }
            }else{
                // The builtin lookup yields a reference only for known names; when it is null,
                // result stays null and the editorName fallback below runs.
                actRef=cardManager.getBuiltinActionReferenceFromName(name);
                if(actRef!=null){
                    result=cardManager.getLocalActionDefine(actRef);
                }
                if(result==null){
                    // Matches on editorName, not on define name, so a rename in the editor changes
                    // which nodes resolve by name.
                    result=convertedActionDefines.FirstOrDefault(a=>a.editorName==name);
                }
            }
            return result;
        }
        /// <summary>
        /// Turns a pool id into a local pool reference and then asks for the trigger time of the
        /// named event; ConvertTriggerToPassiveEntryNode calls it with pool id 0.
        /// </summary>
        EventTriggerTime getEventTriggerTime(long cardPoolId,string eventName){
            ICardPoolReference poolRef = mainManager.card.getLocalCardPoolReference(cardPoolId);
            return mainManager.card.getEventTriggerTime(poolRef,eventName,true);
        }
        /// <summary>
        /// Passed to the definer as its event trigger time finder.
        /// </summary>
        EventDefine getEventDefine(EventReference eventRef){
            return mainManager.card.getLocalEventDefine(eventRef,true);
        }
        #region convert card buff
        /// <summary>
        /// Props are copied into a fresh dictionary so the CardDefine does not hold the
        /// serializable object's own collection. A single serialized effect can yield zero, one or
        /// several runtime effects, so the position of an entry in convEffs does not equal its
        /// serialized index.
        /// </summary>
        CardDefine ConvertCardDefine(SerializableCardDefine seri){
            Dictionary<string,object> convP = new Dictionary<string, object>();
            foreach (var kv in seri.propDict)
            {
                convP.Add(kv.Key, kv.Value);
            }
            List<SerializableGeneratedEffect> seriEff = seri.effectList;
            List<GeneratedEffect> convEffs = new List<GeneratedEffect>();
            for (int i = 0; i < seriEff.Count; i++)
            {
                SerializableGeneratedEffect effect = seriEff[i];
                // i is the serialized effect index; it is passed down only so getGraphInfo can
                // find the editor layout of this effect. The buff argument is null, so every
                // reference made is a DefineReference with this pool id.
                ConvertEffect(convEffs, effect,seri,null,i);
            }
            return new CardDefine(
                seri.id,
                seri.type,
                convP,
                convEffs.ToArray()
            ){
                cardPoolId=poolId
            };
        }
        /// <summary>
        /// Mirrors ConvertCardDefine for buffs: the card argument is null, so effects get
        /// BuffReference owners and graph infos are matched by buffId. The prop modifiers are
        /// deserialized into a new array.
        /// </summary>
        public GeneratedBuffDefine ConvertBuffDefine(SerializableBuffDefine seri){
            List<SerializableGeneratedEffect> seriEff = seri.effectList;
            List<GeneratedEffect> convEffs = new List<GeneratedEffect>();
            for (int i = 0; i < seriEff.Count; i++)
            {
                SerializableGeneratedEffect effect = seriEff[i];
                // Same effect index rule as for cards; with a nonzero buff id, getGraphInfo
                // ignores the card id entirely.
                ConvertEffect(convEffs, effect,null,seri,i);
            }
            return new GeneratedBuffDefine(
                poolId,
                seri.id,
                seri.propModifierList.ConvertAll<PropModifier>(p=>p.deserialize()).ToArray(),
                convEffs
            );
        }
        /// <summary>
        /// Works in two passes. The first pass builds ports and an empty ActionGraph for every
        /// define and publishes them in convertedActionDefines. The second pass wires each graph,
        /// so a node can reference any define of the batch, including its own define or one listed
        /// later. Input ports and const ports are joined into one input array with inputs first.
        /// Example: 2 inputs and 1 const give ports [in0, in1, const0], and a calling node's
        /// consts[0] lands at input index 2.
        /// </summary>
        public GeneratedActionDefine[] ConvertActionDefines(IEnumerable<SerializableActionDefine> defines){
            // Keyed by the serializable instance; passing the same instance twice makes Add throw
            // ArgumentException.
            Dictionary<SerializableActionDefine,GeneratedActionDefine> convDict = new Dictionary<SerializableActionDefine, GeneratedActionDefine>();
            foreach(SerializableActionDefine define in defines){
                PortDefine[] inputPorts = null;
                PortDefine[] constPorts = null;
                PortDefine[] outputPorts = null;
                if(define.inputList!=null){
                    inputPorts=new PortDefine[define.inputList.Count];
                    for(int i=0;i<inputPorts.Length;i++){
                        SerializableValueDefine input = define.inputList[i];
                        // typeFinder turns the stored type name into a type; the value's name
                        // serves as both port name and display name.
                        inputPorts[i] = PortDefine.Value(typeFinder(input.typeName),input.name,input.name);
                    }
                }
                if(define.constList!=null){
                    constPorts=new PortDefine[define.constList.Count];
                    for(int i=0;i<constPorts.Length;i++){
                        SerializableValueDefine input = define.constList[i];
                        constPorts[i] = PortDefine.Value(typeFinder(input.typeName),input.name,input.name);
                    }
                }
                if(define.outputList!=null){
                    outputPorts=new PortDefine[define.outputList.Count];
                    for(int i=0;i<outputPorts.Length;i++){
                        SerializableValueDefine input = define.outputList[i];
                        outputPorts[i] = PortDefine.Value(typeFinder(input.typeName),input.name,input.name);
                    }
                }
                // A null inputList or constList becomes an empty array before the concat, while
                // outputPorts is passed as built and stays null when outputList is null.
                GeneratedActionDefine actDef = new GeneratedActionDefine(
                    new ActionGraph(),
                    define.id,
                    NodeDefineType.Action,
                    define.category,
                    define.name,
                    (inputPorts ?? new PortDefine[0]).Concat(constPorts ?? new PortDefine[0]).ToArray(),
                    outputPorts
                );
                // Same-pool references compare against this id in getActionDefine.
                actDef.cardPoolId = poolId;
                convDict.Add(define,actDef);
            }
            // Publishing before the wiring pass lets nested and recursive references resolve
            // through getActionDefine.
            convertedActionDefines.AddRange(convDict.Values);
            foreach (var kv in convDict)
            {
                SerializableActionDefine define = kv.Key;
                GeneratedActionDefine actDef = kv.Value;
                ActionGraph graph = actDef.graph;
                // InitNodes runs before the entry and return nodes are fetched below.
                actDef.InitNodes();
                graph.DefineGeneratedActionDefine(actDef);
                var entryNode = actDef.getEntryNode();
                var retNode = actDef.getReturnNode();
                // A fresh node dictionary per define keeps node ids scoped to one define's node
                // list; positions come from the graph info whose actionDefineId equals this
                // define's id.
                var param = new ActionNodeGraphParams{
                    graph=actDef.graph,
                    graphInfo=getGraphInfo(actDef.id),
                    actionNodeList=define.actionNodeList,
                    actionNodeDict=new Dictionary<int, ActionNode>(),
                };
                // rootActionId 0 or a null node list gives null, and the entry node is then left
                // without a control link.
                ActionNode rootAct = ConvertActionNodeChain(param,define.rootActionId);
                if(rootAct!=null)
                    graph.connect(entryNode.getExitPort(),rootAct.getEnterPort());

                // Each return is linked to the return node's input at returnIndex; ElementAt
                // throws when that index is past the last input. Null entries and entries without
                // a valueRef are skipped.
                foreach (var seriRet in define.seriReturnList)
                {
                    if(seriRet!=null && seriRet.valueRef!=null){
                        ActionValueRef valueRef = ConvertActionValueRef(seriRet.valueRef,param);
                        this.ConnectValueRef(
                            retNode.inputPorts.ElementAt(seriRet.returnIndex),
                            valueRef,
                            param
                        );
                    }
                }
            }

            // The returned objects are the same instances held in convertedActionDefines.
            return convDict.Values.ToArray();
        }

        /// <summary>
        /// Dispatches on the stored type name; "GeneratedAura" and "GeneratedHalo" both build an
        /// aura. Any other name throws InvalidCastException, which this class does not catch.
        /// Callers here pass exactly one of card and buff as non-null.
        /// </summary>
        void ConvertEffect(List<GeneratedEffect> list,SerializableGeneratedEffect effect,SerializableCardDefine card,SerializableBuffDefine buff,int effectIndex){
            string typeName = effect.typeName;
            if(typeName == "GeneratedBattlecry"){
                ConvertGeneratedBattlecry(list,effect,card,buff,effectIndex);
            }else if(typeName == "GeneratedDeathRattle"){
                ConvertGeneratedDeathRattle(list,effect,card,buff,effectIndex);
            }else if(typeName == "GeneratedAura" || typeName == "GeneratedHalo"){
                ConvertGeneratedAura(list,effect,card,buff,effectIndex);
            }else if(typeName == "GeneratedEffect"){
                ConvertCommonEffect(list,effect,card,buff,effectIndex);
            }else{
                throw new InvalidCastException("无法将\""+typeName+"\"类型的效果反序列化");
            }
        }
        /// <summary>
        /// Builds a single GeneratedActiveEffect from triggerList[0] and tags it "played". Its
        /// layout is the graph info with entry type "activeTrigger". Any failure is rethrown as
        /// FormatException with the original exception as the inner one.
        /// </summary>
        void ConvertGeneratedBattlecry(List<GeneratedEffect> list,SerializableGeneratedEffect effect,SerializableCardDefine card,SerializableBuffDefine buff,int effectIndex){
            try{
                // A missing owner gives id 0; getGraphInfo treats buffId 0 as "match by cardId".
                int cardId = card==null ? 0 : card.id;
                int buffId = buff==null ? 0 : buff.id;
                ActionGraph graph = new ActionGraph();
                GeneratedActiveEffect baEffect = new GeneratedActiveEffect(graph);
                if(card!=null){
                    baEffect.cardDefineRef = new DefineReference(poolId,card.id);
                }else if(buff!=null){
                    baEffect.buffDefineRef = new BuffReference(poolId,buff.id);
                }
                baEffect.name = effect.name;
                // Init and DefineNodes run before any node is added. The trigger conversion below
                // reuses an entry node already in this graph and only creates one when none is
                // found.
                baEffect.Init();
                graph.DefineNodes(definer);
                // A null triggerList yields null and skips the graph. An empty list throws on
                // index 0, and the catch below turns that into a FormatException.
                SerializableTrigger seriTri = effect.triggerList?[0];
                if(seriTri != null){
                    // This overload applies no position offset, and eventName is kept so event
                    // variables can be resolved against the event entry node.
                    var conParam = new ActionNodeGraphParams(graph:baEffect.graph,actionNodeList:seriTri.actionList,graphInfo:getGraphInfo(cardId,buffId,effectIndex,"activeTrigger"),eventName:seriTri.eventName);
                    ConvertTriggerToActiveEntryNode(seriTri,conParam);
                    CreateFreeNodesToGraph(conParam);
                }
                // Props are copied as they are, after the graph is built.
                foreach (var kv in effect.propDict)
                {
                    baEffect.propDict.Add(kv.Key,kv.Value);
                }
                baEffect.setTags("played");
                list.Add(baEffect);
            }catch(Exception e){
                throw new FormatException("反序列化宣言效果触发器失败",e);
            }
        }
        /// <summary>
        /// Same shape as the battlecry path, but it makes a GeneratedPassiveEffect, wires a passive
        /// or event entry node, and tags the result "lastword". It also reads the graph info stored
        /// under "activeTrigger".
        /// </summary>
        void ConvertGeneratedDeathRattle(List<GeneratedEffect> list,SerializableGeneratedEffect effect,SerializableCardDefine card,SerializableBuffDefine buff,int effectIndex){
            try{
                int cardId = card==null ? 0 : card.id;
                int buffId = buff==null ? 0 : buff.id;
                ActionGraph graph = new ActionGraph();
                GeneratedPassiveEffect bpEffect = new GeneratedPassiveEffect(graph);
                if(card!=null){
                    bpEffect.cardDefineRef = new DefineReference(poolId,card.id);
                }else if(buff!=null){
                    bpEffect.buffDefineRef = new BuffReference(poolId,buff.id);
                }
                bpEffect.name = effect.name;
                bpEffect.Init();
                graph.DefineNodes(definer);
                SerializableTrigger seriTri = effect.triggerList?[0];
                if(seriTri != null){
                    var conParam = new ActionNodeGraphParams(graph:bpEffect.graph,actionNodeList:seriTri.actionList,graphInfo:getGraphInfo(cardId,buffId,effectIndex,"activeTrigger"),eventName:seriTri.eventName);
                    ConvertTriggerToPassiveEntryNode(seriTri,conParam);
                    CreateFreeNodesToGraph(conParam);
                }
                foreach (var kv in effect.propDict)
                {
                    bpEffect.propDict.Add(kv.Key,kv.Value);
                }
                bpEffect.setTags("lastword");
                list.Add(bpEffect);
            }catch(Exception e){
                throw new FormatException("反序列化遗言效果触发器失败",e);
            }
        }
        /// <summary>
        /// One GeneratedAura graph holds up to three sub-graphs: the buff-define getter, the affect
        /// condition and the update action. Each has its own position offset and its own node
        /// dictionary, because the constructor creates a new one, so equal node ids in different
        /// sub-graphs do not collide. Props used to build structure are left out of the copied
        /// propDict.
        /// </summary>
        void ConvertGeneratedAura(List<GeneratedEffect> list,SerializableGeneratedEffect effect,SerializableCardDefine card,SerializableBuffDefine buff,int effectIndex){
            try{
                int cardId = card==null ? 0 : card.id;
                int buffId = buff==null ? 0 : buff.id;
                ActionGraph graph = new ActionGraph();
                GeneratedAura aura = new GeneratedAura(graph);
                aura.name = effect.name;
                if(card!=null){
                    aura.cardDefineRef = new DefineReference(poolId,card.id);
                }else if(buff!=null){
                    aura.buffDefineRef = new BuffReference(poolId,buff.id);
                }
                aura.Init();
                graph.DefineNodes(definer);
                AuraEntryNode auraEntry = aura.auraEntry;
                // Piles always come from pileList; ranges are applied only when "rangeList" holds
                // a PileNameCollection, and other values are ignored.
                auraEntry.setPiles(effect.pileList.ToArray());
                object ranges;
                if(effect.propDict.TryGetValue("rangeList",out ranges)){
                    if(ranges is PileNameCollection rna) auraEntry.setRanges(rna.ToArray());
                }

                SerializableActionNodeGraphInfo seriBuffActGraph = null;
                SerializableActionValueRef seriBuffAct = null;
                object seriBuffActObj;
                // "getAuraBuffDefine" takes priority; "getHaloBuffDefine" is checked only when the
                // first key is missing or not a SerializableActionValueRef. Example: when both
                // hold value refs, only the aura one is wired.
                if(effect.propDict.TryGetValue("getAuraBuffDefine",out seriBuffActObj) && seriBuffActObj is SerializableActionValueRef seriAura){
                    seriBuffAct = seriAura;
                    seriBuffActGraph = getGraphInfo(cardId,buffId,effectIndex,"getAuraBuffDefine");
                }
                object seriHaloBuffActObj;
                if(seriBuffAct == null && effect.propDict.TryGetValue("getHaloBuffDefine",out seriHaloBuffActObj) && seriHaloBuffActObj is SerializableActionValueRef seriHalo){
                    seriBuffAct = seriHalo;
                    seriBuffActGraph = getGraphInfo(cardId,buffId,effectIndex,"getHaloBuffDefine");
                }
                if(seriBuffAct != null){
                    // Offset (-300,200) is added to every stored node position of this sub-graph.
                    ActionNodeGraphParams param = new ActionNodeGraphParams(
                        new Vector2(-300,200),graph:graph,actionNodeList:seriBuffAct.actionNodeList,graphInfo:seriBuffActGraph);
                    ActionValueRef valueRef = ConvertActionValueRef(seriBuffAct,param);
                    ConnectValueRef(aura.getAuraBuffDefine,valueRef,param);
                    CreateFreeNodesToGraph(param);
                }

                // The condition may be a SerializableFunctionNode, whose first return value is
                // wired, or a bare SerializableActionValueRef; any other value makes no
                // connection.
                object affectCondtionObj;
                if(effect.propDict.TryGetValue("affectCondition",out affectCondtionObj)){
                    SerializableActionNodeGraphInfo seriAffectedGraph = getGraphInfo(cardId,buffId,effectIndex,"affectCondition");
                    var seriActRefObj = affectCondtionObj as SerializableFunctionNode;
                    if(seriActRefObj!=null){
                        var param = new ActionNodeGraphParams(
                            new Vector2(-1200,-300),graph:graph,actionNodeList:seriActRefObj.actionNodeList,graphInfo:seriAffectedGraph);
                        // A function node with no returns connects nothing, but its free nodes are
                        // still created.
                        if(seriActRefObj.returns.Length!=0){
                            ActionValueRef valueRef = ConvertActionValueRef(seriActRefObj.returns[0].valueRef,param);
                            ConnectValueRef(aura.affectCondition,valueRef,param);
                        }
                        CreateFreeNodesToGraph(param);
                    }else{
                        var seriCondition = affectCondtionObj as SerializableActionValueRef;
                        if(seriCondition!=null){
                            var param = new ActionNodeGraphParams(
                                new Vector2(-1200,-300),graph:graph,actionNodeList:seriCondition.actionNodeList,graphInfo:seriAffectedGraph);
                            ActionValueRef valueRef = ConvertActionValueRef(seriCondition,param);
                            ConnectValueRef(aura.affectCondition,valueRef,param);
                            CreateFreeNodesToGraph(param);
                        }
                    }
                }

                object updateActObj;
                if(effect.propDict.TryGetValue("updateAction",out updateActObj)){
                    var seriActRefObj = updateActObj as SerializableFunctionNode;
                    if(seriActRefObj != null){
                        SerializableActionNodeGraphInfo seriUpdateActGraph = getGraphInfo(cardId,buffId,effectIndex,"updateAction");
                        var param = new ActionNodeGraphParams(
                            new Vector2(300,0),graph:graph,actionNodeList:seriActRefObj.actionNodeList,graphInfo:seriUpdateActGraph);
                        // actionNodeId 0 means there is no update chain; otherwise the chain
                        // root's enter port is linked from the aura's updateAction output.
                        if(seriActRefObj.actionNodeId!=0){
                            var node = ConvertActionNodeChain(param,seriActRefObj.actionNodeId);
                            graph.connect(aura.updateAction,node.getEnterPort());
                        }
                        CreateFreeNodesToGraph(param);
                    }
                }

                // The four keys listed are handled structurally above and are not copied; every
                // other prop goes into aura.propDict.
                foreach (var kv in effect.propDict)
                {
                    if(kv.Key!="rangeList" && kv.Key!="getAuraBuffDefine" && kv.Key!="affectCondition" && kv.Key!="updateAction")
                        aura.propDict.Add(kv.Key,kv.Value);
                }
                list.Add(aura);
            }catch(Exception e){
                throw new FormatException("反序列化光环效果触发器失败",e);
            }
        }

        /// <summary>
        /// One serialized effect can give several runtime effects. If either enable or disable root
        /// id is nonzero, it adds one passive effect for those chains. It then adds one effect for
        /// each non-null trigger: active for an "ActiveEvent" trigger without the "deathRattle"
        /// tag, and passive or event otherwise. Every produced effect receives a copy of the
        /// effect's props.
        /// </summary>
        void ConvertCommonEffect(List<GeneratedEffect> list,SerializableGeneratedEffect effect,SerializableCardDefine card,SerializableBuffDefine buff,int effectIndex){
            try{
                if(effect.onEnableRootActionNodeId!=0 || effect.onDisableRootActionNodeId!=0){
                    GeneratedPassiveEffect pEffect = ConvertCommonToPassiveEnableDisableAction(effect,card,buff,effectIndex);
                    foreach (var kv in effect.propDict)
                    {
                        pEffect.propDict.Add(kv.Key,kv.Value);
                    }
                    list.Add(pEffect);
                }
                // A null triggerList adds nothing here. Null entries are skipped, but tIndex still
                // advances, so graph-info trigger indices stay aligned with the serialized
                // positions.
                if(effect.triggerList!=null) for (int tIndex = 0; tIndex < effect.triggerList.Count; tIndex++)
                {
                    SerializableTrigger seriTri = effect.triggerList[tIndex];
                    if(seriTri != null){
                        GeneratedEffect genEff;
                        if(seriTri.eventName=="ActiveEvent" && !effect.tagList.Contains("deathRattle")){
                            genEff = ConvertCommonToActive(effect,card,buff,effectIndex,tIndex);
                        }else{
                            // ConvertCommonToPassive also wires the onEnable and onDisable chains
                            // when their root ids are nonzero, so those chains appear in that
                            // effect's graph as well.
                            genEff = ConvertCommonToPassive(effect,card,buff,effectIndex,tIndex);
                        }
                        foreach (var kv in effect.propDict)
                        {
                            genEff.propDict.Add(kv.Key,kv.Value);
                        }
                        list.Add(genEff);
                    }
                }
            }catch(Exception e){
                throw new FormatException("反序列化效果的生效效果失败",e);
            }
        }
        /// <summary>
        /// Builds one active effect for the trigger at triggerIndex. Its layout comes from the
        /// graph info with entry type "triggerList" and the same trigger index. It is tagged
        /// "played" only when the effect carries the "battleCry" tag.
        /// </summary>
        GeneratedActiveEffect ConvertCommonToActive(SerializableGeneratedEffect effect,SerializableCardDefine card,SerializableBuffDefine buff,int effectIndex,int triggerIndex){
            int cardId = card==null ? 0 : card.id;
            int buffId = buff==null ? 0 : buff.id;
            SerializableTrigger seriTri = effect.triggerList[triggerIndex];
            ActionGraph graph = new ActionGraph();
            GeneratedActiveEffect genEff = new GeneratedActiveEffect(graph);
            if(card!=null){
                genEff.cardDefineRef = new DefineReference(poolId,card.id);
            }else if(buff!=null){
                genEff.buffDefineRef = new BuffReference(poolId,buff.id);
            }
            genEff.name = effect.name;
            genEff.Init();
            graph.DefineNodes(definer);
            // The caller only passes indices of non-null triggers, so this branch runs on every
            // call from ConvertCommonEffect.
            if(seriTri != null){
                var conParam = new ActionNodeGraphParams(graph:graph,actionNodeList:seriTri.actionList,graphInfo:getGraphInfo(cardId,buffId,effectIndex,triggerIndex),eventName:seriTri.eventName);
                ConvertTriggerToActiveEntryNode(seriTri,conParam);
                CreateFreeNodesToGraph(conParam);
            }
            if(effect.tagList.Contains("battleCry")){
                genEff.setTags("played");
            }
            return genEff;
        }
        /// <summary>
        /// A negative triggerIndex means no trigger. The effect type is GeneratedPassiveEffect when
        /// the effect is tagged "deathRattle" or the trigger event is "ActiveEvent", and
        /// GeneratedEventEffect otherwise. Example: triggerIndex -1 without a deathRattle tag gives
        /// an event effect, because null is not "ActiveEvent".
        /// </summary>
        GeneratedPassiveEffect ConvertCommonToPassive(SerializableGeneratedEffect effect,SerializableCardDefine card,SerializableBuffDefine buff,int effectIndex,int triggerIndex){
            int cardId = card==null ? 0 : card.id;
            int buffId = buff==null ? 0 : buff.id;
            SerializableTrigger seriTri = null;
            if(triggerIndex>=0){
                seriTri = effect.triggerList[triggerIndex];
            }
            ActionGraph graph = new ActionGraph();
            GeneratedPassiveEffect genEff;
            if(effect.tagList.Contains("deathRattle") || seriTri?.eventName == "ActiveEvent"){
                genEff = new GeneratedPassiveEffect(graph);
            }else{
                genEff = new GeneratedEventEffect(graph);
            }
            if(card!=null) {
                genEff.cardDefineRef = new DefineReference(poolId,card.id);
            } else if(buff!=null) {
                genEff.buffDefineRef = new BuffReference(poolId,buff.id);
            }
            genEff.Init();
            graph.DefineNodes(definer);
            genEff.name = effect.name;
            SerializableActionNodeGraphInfo info;
            // The onEnable chain sits at offset (1000,500) and the onDisable chain at
            // (-1000,-500). Each gets a new node dictionary, so ids repeated between the two lists
            // do not merge.
            if(effect.onEnableRootActionNodeId!=0){
                info = getGraphInfo(cardId,buffId,effectIndex,"onEnableAction");
                ActionNodeGraphParams param = new ActionNodeGraphParams(
                    new Vector2(1000,500),graph:graph,actionNodeList:effect.onEnableActionList,graphInfo:info);
                var rootAct = ConvertActionNodeChain(param,effect.onEnableRootActionNodeId);
                graph.connect(genEff.onEnableAction,rootAct.getEnterPort());
                CreateFreeNodesToGraph(param);
            }
            if(effect.onDisableRootActionNodeId!=0){
                info = getGraphInfo(cardId,buffId,effectIndex,"onDisableAction");
                ActionNodeGraphParams param = new ActionNodeGraphParams(
                    new Vector2(-1000,-500),graph:graph,actionNodeList:effect.onDisalbeActionList,graphInfo:info);
                var rootAct = ConvertActionNodeChain(param,effect.onDisableRootActionNodeId);
                graph.connect(genEff.onDisableAction,rootAct.getEnterPort());
                CreateFreeNodesToGraph(param);
            }
            // The trigger sub-graph uses offset zero and the graph info looked up by trigger
            // index.
            if(seriTri != null){
                info = getGraphInfo(cardId,buffId,effectIndex,triggerIndex);
                var conParam = new ActionNodeGraphParams(graph:graph,actionNodeList:seriTri.actionList,graphInfo:info,eventName:seriTri.eventName);
                ConvertTriggerToPassiveEntryNode(seriTri,conParam);
                CreateFreeNodesToGraph(conParam);
            }
            // Piles are set on every passive effect; "lastword" is added only for the
            // "deathRattle" tag.
            genEff.setPiles(effect.pileList.ToArray());
            if(effect.tagList.Contains("deathRattle")){
                genEff.setTags("lastword");
            }

            
            return genEff;
        }
        /// <summary>
        /// Builds the enable and disable chains without any trigger and always as a
        /// GeneratedPassiveEffect. Unlike ConvertCommonToPassive, the onDisable chain here is
        /// placed at (1000,-500).
        /// </summary>
        GeneratedPassiveEffect ConvertCommonToPassiveEnableDisableAction(SerializableGeneratedEffect effect,SerializableCardDefine card,SerializableBuffDefine buff,int effectIndex){
            int cardId = card==null ? 0 : card.id;
            int buffId = buff==null ? 0 : buff.id;
            ActionGraph graph = new ActionGraph();
            GeneratedPassiveEffect genEff = new GeneratedPassiveEffect(graph);
            if(card!=null) {
                genEff.cardDefineRef = new DefineReference(poolId,card.id);
            } else if(buff!=null) {
                genEff.buffDefineRef = new BuffReference(poolId,buff.id);
            }
            genEff.Init();
            graph.DefineNodes(definer);
            genEff.name = effect.name;
            SerializableActionNodeGraphInfo info;
            // Each chain is looked up under its own entry type, "onEnableAction" or
            // "onDisableAction", for the same effect index.
            if(effect.onEnableRootActionNodeId!=0){
                info = getGraphInfo(cardId,buffId,effectIndex,"onEnableAction");
                ActionNodeGraphParams param = new ActionNodeGraphParams(
                    new Vector2(1000,500),graph:graph,actionNodeList:effect.onEnableActionList,graphInfo:info);
                var rootAct = ConvertActionNodeChain(param,effect.onEnableRootActionNodeId);
                graph.connect(genEff.onEnableAction,rootAct.getEnterPort());
                CreateFreeNodesToGraph(param);
            }
            if(effect.onDisableRootActionNodeId!=0){
                info = getGraphInfo(cardId,buffId,effectIndex,"onDisableAction");
                ActionNodeGraphParams param = new ActionNodeGraphParams(
                    new Vector2(1000,-500),graph:graph,actionNodeList:effect.onDisalbeActionList,graphInfo:info);
                var rootAct = ConvertActionNodeChain(param,effect.onDisableRootActionNodeId);
                graph.connect(genEff.onDisableAction,rootAct.getEnterPort());
                CreateFreeNodesToGraph(param);
            }
            genEff.setPiles(effect.pileList.ToArray());
            if(effect.tagList.Contains("deathRattle")){
                genEff.setTags("lastword");
            }
            return genEff;
        }
        #endregion
        #region convert graph
        /// <summary>
        /// Recursive builder: it returns the node for rootActionId, creating it and everything it
        /// reaches through inputs and branches. The node is registered in the shared dictionary
        /// before recursing, so links back to an earlier node reuse it instead of looping. It
        /// returns null for id 0 or a null node list, and throws KeyNotFoundException when the id
        /// is absent from the list. Missing ports do not throw; they are recorded as
        /// InvalidNodeConnection entries.
        /// </summary>
        private ActionNode ConvertActionNodeChain(ActionNodeGraphParams param,int rootActionId){
            if(rootActionId == 0)
                return null;
            if(param.actionNodeList==null)
                return null;
            // ActionNodeGraphParams is a struct passed by value, so a dictionary created here is
            // seen by this call and its recursive calls, not by the caller. An existing dictionary
            // is a shared reference, and nodes added to it are visible everywhere.
            if(param.actionNodeDict==null)
                param.actionNodeDict = new Dictionary<int, ActionNode>();
            ActionGraph graph = param.graph;
            List<SerializableActionNode> seriActNodes = param.actionNodeList;
            Dictionary<int,ActionNode> actNodes = param.actionNodeDict;
            SerializableActionNodeGraphInfo seriGraph = param.graphInfo;
            Vector2 posOffset = param.posOffset;
            ActionNode result;
            if(actNodes.TryGetValue(rootActionId,out result)){
                return result;
            }
            SerializableActionNode node = seriActNodes.Find(s=>s.id==rootActionId);
            if(node==null){
                throw new KeyNotFoundException($"不存在id为{rootActionId}的动作节点");
            }
            float posX = 0, posY = 0;
            Controllers.ActionNodeGraphNodeInfo nodeInfo;
            // Positions are keyed by the node id as a string; a node without an entry is placed at
            // (0,0) plus the sub-graph offset.
            if(seriGraph!=null && seriGraph.actionInfoDict.TryGetValue(rootActionId.ToString(),out nodeInfo)){
                posX = nodeInfo.posX;
                posY = nodeInfo.posY;
            }
            var actDef = getActionDefine(node.defineRef,node.defineName);
            result = graph.createActionNode(actDef,posX+posOffset.x,posY+posOffset.y);
            // Registering before wiring is what makes the TryGetValue at the top stop recursion
            // into this node.
            actNodes.Add(rootActionId,result);
            if(node.inputs!=null) for (int i = 0; i < node.inputs.Length; i++)
            {
                SerializableActionValueRef input = node.inputs[i];
                if(input!=null){
                    // A value ref naming another node builds that node first, so upstream chains
                    // are created on demand.
                    ActionValueRef valueRef = ConvertActionValueRef(input,param);
                    IPort inputPort = getActionNodeValueInput(result,i);
                    ConnectValueRef(inputPort,valueRef,param);
                }
            }
            if(node.consts!=null) for (int i = 0; i < node.consts.Length; i++)
            {
                object obj = node.consts[i];
                // Consts fill the ports after the inputs. Example: with 2 inputs, consts[0] goes
                // to value input index 2, before getActionNodeValueInput skips the enter port. A
                // const is set as the port's default value rather than as a connection.
                IPort inputPort = getActionNodeValueInput(result,(node.inputs?.Length ?? 0)+i);
                result.setInputDefaultValue(inputPort.name,obj);
            }
            if(node.branches!=null) for (int i = 0; i < node.branches.Length; i++)
            {
                int branch = node.branches[i];
                if(branch!=0){
                    ActionNode child;
                    if(!actNodes.TryGetValue(branch,out child)){
                        // Branch targets are built on demand; a target already in the dictionary
                        // is only linked, not rebuilt.
                        child = ConvertActionNodeChain(param,branch);
                    }
                    ControlOutput output = getActionNodeControlOutput(result,i);
                    ControlInput input = child?.getEnterPort();
                    // A link with a missing end is kept in the graph as an InvalidNodeConnection
                    // that records port names and node ids.
                    if(input==null || output==null){
                        graph.addConnection(new InvalidNodeConnection(output,output?.name,result.id,input,"enter",child.id,-1));
                    }else
                        graph.connect(output,input);
                }
            }
            return result;
        }
        /// <summary>
        /// Per-sub-graph state: target graph, trigger event name used to find the event entry node,
        /// position offset, serialized node list, layout info and the id-to-node map. Copies of the
        /// struct share the same dictionary reference, so nodes made in recursive calls are visible
        /// to the caller.
        /// </summary>
        struct ActionNodeGraphParams{
            public ActionNodeGraphParams(Vector2 posOffset,
                ActionGraph graph=null,List<SerializableActionNode> actionNodeList=null,
                SerializableActionNodeGraphInfo graphInfo=null,
                Dictionary<int,ActionNode> actionNodeDict=null,
                string eventName = null
            ){
                this.graph=graph;
                this.eventName=eventName;
                this.posOffset=posOffset;
                this.actionNodeList=actionNodeList;
                this.graphInfo=graphInfo;
                this.graph=graph;
                // Replacing a null dictionary gives every instance built through a constructor its
                // own map; default(ActionNodeGraphParams) still has null.
                if(actionNodeDict==null) actionNodeDict = new Dictionary<int,ActionNode>();
                this.actionNodeDict=actionNodeDict;
            }
            /// <summary>
            /// Calls that use only named arguments bind here, because the other constructor has no
            /// default for posOffset, so they get a zero offset.
            /// </summary>
            public ActionNodeGraphParams(
                ActionGraph graph=null,List<SerializableActionNode> actionNodeList=null,
                SerializableActionNodeGraphInfo graphInfo=null,
                Dictionary<int,ActionNode> actionNodeDict=null,
                string eventName = null
            ):this(Vector2.zero,graph,actionNodeList,graphInfo,actionNodeDict,eventName){
            }
            public ActionGraph graph;
            public string eventName;
            public Vector2 posOffset;
            public List<SerializableActionNode> actionNodeList;
            public SerializableActionNodeGraphInfo graphInfo;
            public Dictionary<int,ActionNode> actionNodeDict;
        }
        /// <summary>
        /// Reuses an existing active entry node or creates one at the sub-graph offset, then wires
        /// the trigger condition, the target checkers and the action chain. Each stage rethrows
        /// failures as a FormatException with its own message.
        /// </summary>
        private ActiveEntryNode ConvertTriggerToActiveEntryNode(SerializableTrigger seriTrigger,ActionNodeGraphParams param){
            ActionGraph graph = param.graph;
            Vector2 posOffset=param.posOffset;
            var entryNode = THHActionGraph.findActiveEntryNode(graph);
            if(entryNode == null){
                float posX=0,posY=0;
                posX+=posOffset.x;
                posY+=posOffset.y;
                entryNode = THHActionGraph.createActiveEntryNode(graph,posX,posY);
            }
            if(seriTrigger.condition!=null){
                try{
                    ActionValueRef valueRef = ConvertActionValueRef(seriTrigger.condition,param);
                    ConnectValueRef(entryNode.getTriggerCondtionValuePort(),valueRef,param);
                }catch(Exception e){
                    throw new FormatException("反序列化触发器条件失败",e);
                }
            }
            // A checker and its condition port are added only for non-null entries, while the port
            // index is the position in the serialized list.
            for (int checkerIndex = 0; checkerIndex < seriTrigger.targetCheckerList.Count; checkerIndex++)
            {
                SerializableTargetChecker seriChecker = seriTrigger.targetCheckerList[checkerIndex];
                if(seriChecker!=null){
                    try{
                        TargetChecker checker = new TargetChecker(seriChecker.targetType,seriChecker.errorTip);
                        entryNode.AddTargetChecker(checker);
                        if(seriChecker.condition!=null){
                            ActionValueRef valueRef = ConvertActionValueRef(seriChecker.condition,param);
                            ConnectValueRef(entryNode.getTargetConditionPort(checkerIndex),valueRef,param);
                        }
                    }catch(Exception e){
                        throw new FormatException($"反序列化触发器目标条件{checkerIndex}失败",e);
                    }
                }
            }
            // actionId 0 leaves the entry's action output unconnected.
            if(seriTrigger.actionId!=0){
                try{
                    ActionNode act = ConvertActionNodeChain(param,seriTrigger.actionId);
                    ControlInput actIn = act.getEnterPort();
                    ControlOutput actOut = entryNode.getActionOutputPort();
                    graph.connect(actOut,actIn);
                }catch(Exception e){
                    throw new FormatException("反序列化触发器动作失败",e);
                }
            }
            return entryNode;
        }
        /// <summary>
        /// Reuses an existing passive entry node or creates one. A named event other than
        /// "ActiveEvent" gives an event entry node built from the event's trigger time and define;
        /// otherwise it creates a plain passive entry node and calls Define on it. It then wires
        /// the condition and the action chain like the active version, without target checkers.
        /// </summary>
        private PassiveEntryNode ConvertTriggerToPassiveEntryNode(SerializableTrigger seriTrigger,ActionNodeGraphParams param){
            ActionGraph graph = param.graph;
            Vector2 posOffset=param.posOffset;
            var entryNode = THHActionGraph.findPassiveEntryNode(graph);
            if(entryNode == null){
                float posX=0,posY=0;
                posX+=posOffset.x;
                posY+=posOffset.y;
                if(seriTrigger.eventName != null && seriTrigger.eventName != "ActiveEvent"){
                    // The trigger time is looked up with pool id 0, and its defineRef then gives
                    // the event define.
                    EventTriggerTime timer = getEventTriggerTime(0,seriTrigger.eventName);
                    EventDefine define = cardManager.getLocalEventDefine(timer.defineRef,true);
                    entryNode = THHActionGraph.createEventEntryNode(graph,define,timer.type,posX,posY);
                }else{
                    entryNode=THHActionGraph.createPassiveEntryNode(graph,posX,posY);
                    entryNode.Define();
                }
            }
            if(seriTrigger.condition!=null){
                try{
                    ActionValueRef valueRef = ConvertActionValueRef(seriTrigger.condition,param);
                    ConnectValueRef(entryNode.getTriggerCondtionValuePort(),valueRef,param);
                }catch(Exception e){
                    throw new FormatException("反序列化触发器条件失败",e);
                }
            }
            if(seriTrigger.actionId!=0){
                try{
                    ActionNode act = ConvertActionNodeChain(param,seriTrigger.actionId);
                    ControlInput actIn = act.getEnterPort();
                    ControlOutput actOut = entryNode.getActionOutputPort();
                    graph.connect(actOut,actIn);
                }catch(Exception e){
                    throw new FormatException("反序列化触发器动作失败",e);
                }
            }
            return entryNode;
        }
        /// <summary>
        /// Adds the editor's free nodes, those not reached from any entry, to the graph.
        /// freeNodeList is used when present; nested SerializableFreeNode objects are read only
        /// when freeNodeList is null and freeActionNodeList is not. Every caller here runs it after
        /// the main chain, so shared ids find the chain nodes already in actionNodeDict.
        /// </summary>
        private void CreateFreeNodesToGraph(ActionNodeGraphParams param){
            if(param.graphInfo==null) return;
            if(param.graphInfo.freeNodeList==null && param.graphInfo.freeActionNodeList!=null){
                foreach (var node in param.graphInfo.freeActionNodeList)
                {
                    CreateFreeNodeToGraphOld(node,param.graphInfo,param);
                }
            }
            else if(param.graphInfo.freeNodeList!=null){
                foreach (var node in param.graphInfo.freeNodeList)
                {
                    CreateFreeNodeToGraph(node.id,param.graphInfo,param);
                }
            }
        }
        /// <summary>
        /// Id-based builder over freeNodeList. It reuses nodes already in the dictionary and
        /// returns null for an id not in that list. Inputs are linked straight from output port
        /// input.index of the referenced node, without going through ActionValueRef, so only
        /// node-to-node value links are made here.
        /// </summary>
        private ActionNode CreateFreeNodeToGraph(int nodeId,SerializableActionNodeGraphInfo graphInfo,ActionNodeGraphParams param){
            ActionGraph graph = param.graph;
            Dictionary<int,ActionNode> actNodes = param.actionNodeDict;
            Dictionary<string,Controllers.ActionNodeGraphNodeInfo> actNodeInfos = graphInfo.actionInfoDict;
            ActionNode result;
            if(actNodes.TryGetValue(nodeId,out result)){
                return result;
            }
            float posX = 0, posY = 0;
            // The FirstOrDefault scan over the dictionary gives a null Value when no entry has
            // this id string.
            Controllers.ActionNodeGraphNodeInfo nodeInfo = actNodeInfos.FirstOrDefault(p=>p.Key==nodeId.ToString()).Value;
            if(nodeInfo!=null) {
                posX = nodeInfo.posX;
                posY = nodeInfo.posY;
            }
            
            SerializableActionNode seriNode = graphInfo.freeNodeList.FirstOrDefault(p=>p.id==nodeId);
            if(seriNode == null) return null;
            var actDef = getActionDefine(seriNode.defineRef,seriNode.defineName);
            result = graph.createActionNode(actDef,posX+param.posOffset.x,posY+param.posOffset.y);
            // Registered before recursing, for the same reason as in ConvertActionNodeChain.
            actNodes.Add(nodeId,result);
            for (int i = 0; i < seriNode.inputs.Length; i++)
            {
                var input = seriNode.inputs[i];
                if(input!=null){
                    int actId = input.actionNodeId;
                    if(actId!=0){
                        ActionNode inputNode;
                        if(!actNodes.TryGetValue(actId,out inputNode)){
                            inputNode = CreateFreeNodeToGraph(actId,graphInfo,param);
                        }
                        ValueOutput outputPort = getActionNodeValueOutput(inputNode,input.index);
                        ValueInput inputPort = getActionNodeValueInput(result,i);
                        // An input node that could not be built gives a null output port, and the
                        // link is kept as an InvalidNodeConnection.
                        if(outputPort==null || inputPort==null){
                            graph.addConnection(new InvalidNodeConnection(outputPort,outputPort?.name,inputNode.id,inputPort,inputPort?.name,result.id,inputPort?.paramIndex??-1));
                        }
                        else
                            graph.connect(outputPort,inputPort);
                    }
                }
            }
            for (int i = 0; i < seriNode.branches.Length; i++)
            {
                int branch = seriNode.branches[i];
                if(branch!=0){
                    ActionNode child;
                    if(!actNodes.TryGetValue(branch,out child)){
                        child = CreateFreeNodeToGraph(branch,graphInfo,param);
                    }
                    ControlOutput output = getActionNodeControlOutput(result,i);
                    ControlInput input = child.getEnterPort();

                    if(input==null || output==null){
                        graph.addConnection(new InvalidNodeConnection(output,output?.name,result.id,input,"enter",child.id,-1));
                    }else
                        graph.connect(output,input);
                }
            }
            return result;
        }
        /// <summary>
        /// Builder for graph infos that carry nested SerializableFreeNode objects. Inputs and
        /// branches point to node objects instead of ids, the id comes from _id, and the define is
        /// resolved by name only.
        /// </summary>
        private ActionNode CreateFreeNodeToGraphOld(SerializableFreeNode seriNode,SerializableActionNodeGraphInfo graphInfo,ActionNodeGraphParams param){
            ActionGraph graph = param.graph;
            Dictionary<int,ActionNode> actNodes = param.actionNodeDict;
            Dictionary<string,Controllers.ActionNodeGraphNodeInfo> actNodeInfos = graphInfo.actionInfoDict;
            int nodeId = seriNode._id;
            ActionNode result;
            if(actNodes.TryGetValue(nodeId,out result)){
                return result;
            }
            float posX = 0, posY = 0;
            var nodeInfo = actNodeInfos.FirstOrDefault(p=>p.Key==nodeId.ToString()).Value;
            if(nodeInfo!=null) {
                posX = nodeInfo.posX;
                posY = nodeInfo.posY;
            }
            
            // A null reference sends getActionDefine down the builtin-name path, with the
            // editorName match as fallback.
            var actDef = getActionDefine(null,seriNode.defineName);
            result = graph.createActionNode(actDef,posX+param.posOffset.x,posY+param.posOffset.y);
            actNodes.Add(nodeId,result);
            for (int i = 0; i < seriNode.inputs.Length; i++)
            {
                var input = seriNode.inputs[i];
                if(input.action!=null){
                    ActionNode inputNode;
                    if(!actNodes.TryGetValue(input.action._id,out inputNode)){
                        inputNode = CreateFreeNodeToGraphOld(input.action,graphInfo,param);
                    }
                    ValueOutput outputPort = getActionNodeValueOutput(inputNode,input.index);
                    ValueInput inputPort = getActionNodeValueInput(result,i);
                    if(outputPort==null || inputPort==null){
                        graph.addConnection(new InvalidNodeConnection(outputPort,outputPort?.name,inputNode.id,inputPort,inputPort?.name,result.id,inputPort?.paramIndex??-1));
                    }
                    else
                        graph.connect(outputPort,inputPort);
                }
            }
            for (int i = 0; i < seriNode.branches.Length; i++)
            {
                SerializableFreeNode branch = seriNode.branches[i];
                if(branch!=null){
                    ActionNode child;
                    if(!actNodes.TryGetValue(branch._id,out child)){
                        child = CreateFreeNodeToGraphOld(branch,graphInfo,param);
                    }
                    ControlOutput output = getActionNodeControlOutput(result,i);
                    ControlInput input = child.getEnterPort();

                    if(input==null || output==null){
                        graph.addConnection(new InvalidNodeConnection(output,output?.name,result.id,input,"enter",child.id,-1));
                    }else
                        graph.connect(output,input);
                }
            }
            return result;
        }

        #region valueRef helper method
        /// <summary>
        /// Maps a serialized value-input index to the node's port. One is added when the node has
        /// an enter port, so serialized index 0 maps to inputPorts[1]. When the index is past the
        /// defined inputs and the last input is a params input, extendParamsPort is called until
        /// inputPorts has more than index entries, and the port from the last call is returned.
        /// Example: with an enter port, serialized index 3 becomes 4, so extension continues until
        /// inputPorts.Count() exceeds 4. It returns null when the define is unknown or the port is
        /// not a ValueInput.
        /// </summary>
        ValueInput getActionNodeValueInput(ActionNode node,int index){
            if(node==null) return null;
            var def = getActionDefine(node.defineRef,node.defineName);
            if(def==null) return null;
            if(node.getEnterPort()!=null)
                index+=1;

            var input = node.inputPorts.ElementAtOrDefault(index);
            var lastPortDef = def.inputDefines.LastOrDefault();
            if(input==null && lastPortDef!=null && lastPortDef.isParams && index>=def.inputDefines.Count()){
                //获得params参数，再获得一个多余的参数值
                do{
                    input=node.extendParamsPort(def.inputDefines.Last().name);
                }while(index>=node.inputPorts.Count());
            }
            return input as ValueInput;
        }
        /// <summary>
        /// Counts only ValueOutput ports, so index 0 is the first value output even if control
        /// outputs come first; an out-of-range index gives null.
        /// </summary>
        ValueOutput getActionNodeValueOutput(ActionNode node,int index){
            if(node==null) return null;
            var output = node.getOutputPorts<ValueOutput>().ElementAtOrDefault(index);
            if(output!=null){
                return output;
            }
            return null;
        }
        /// <summary>
        /// Counts only ControlOutput ports. For an Operate node, a missing index of 1 or more falls
        /// back to the output just before it. Example: an Operate node with one control output
        /// asked for branch 1 gets output 0.
        /// </summary>
        ControlOutput getActionNodeControlOutput(ActionNode node,int index){
            if(node==null) return null;
            var output = node.getOutputPorts<ControlOutput>().ElementAtOrDefault(index);
            if(output!=null){
                return output;
            }
            var def = getActionDefine(node.defineRef,node.defineName);
            if(def!=null && def.type==NodeDefineType.Operate && index>=1){
                var defaultOutput = node.getOutputPorts<ControlOutput>().ElementAtOrDefault(index-1);
                if(defaultOutput!=null){
                    return defaultOutput;
                }
            }
            return null;
        }
        /// <summary>
        /// Resolution order: a node already set on the ref, then a node id found in the dictionary,
        /// then an event variable, then an argument index. Event variables are read from the active
        /// entry node, else the event entry node for param.eventName, else the passive entry node.
        /// Arguments come from the first aura entry or generated action entry node in graph.nodes,
        /// at output argIndex + 1, so argIndex 0 reads output port 1.
        /// </summary>
        IPort GetValueRefOutputPort(ActionValueRef valueRef, ActionNodeGraphParams param){
            var graph = param.graph;
            IPort outputPort=null;
            if(valueRef.action!=null){
                outputPort = getActionNodeValueOutput(valueRef.action,valueRef.index);
            }else if(valueRef.actionNodeId!=0 && param.actionNodeDict.TryGetValue(valueRef.actionNodeId,out var node)){
                outputPort = getActionNodeValueOutput(node,valueRef.index);
            }else if(!String.IsNullOrEmpty(valueRef.eventVarName)){
                var eventEntryNode = graph==null ? null :
                    (Node)THHActionGraph.findActiveEntryNode(graph) ??
                    (Node)THHActionGraph.findEventEntryNode(graph,param.eventName) ??
                    (Node)THHActionGraph.findPassiveEntryNode(graph);
                if(eventEntryNode!=null){
                    outputPort = eventEntryNode.getOutputPort<ValueOutput>(valueRef.eventVarName);
                }
            }else{
                outputPort = graph?.nodes?.Select(n=>{
                    if(n is AuraEntryNode aura){
                        return aura.getOutputPortAt(valueRef.argIndex + 1);
                    }else if(n is GeneratedActionEntryNode composite){
                        return composite.getOutputPortAt(valueRef.argIndex + 1);
                    }else{
                        return null;
                    }
                }).Where(p=>p!=null).FirstOrDefault();
            }
            return outputPort;
        }
        /// <summary>
        /// Connects the resolved output to input. When either end is missing, it records an
        /// InvalidNodeConnection with node id 0 for unknown nodes and paramIndex -1 when input is
        /// not a ValueInput.
        /// </summary>
        void ConnectValueRef(IPort input,ActionValueRef valueRef, ActionNodeGraphParams param){
            var graph = param.graph;
            IPort outputPort=GetValueRefOutputPort(valueRef,param);
            if(input==null || outputPort==null){
                graph.addConnection(new InvalidNodeConnection(outputPort,outputPort?.name,outputPort?.node?.id??0,input,input?.name,input?.node?.id??0,(input as ValueInput)?.paramIndex ?? -1));
            }else{
                graph.connect(outputPort,input);
            }
        }
            
        /// <summary>
        /// Builds a reference without connecting anything. A nonzero node id yields a node, built
        /// through ConvertActionNodeChain if needed; otherwise a non-empty event variable name;
        /// otherwise argIndex, so a ref with nothing set reads argument 0.
        /// </summary>
        private ActionValueRef ConvertActionValueRef(SerializableActionValueRef seri,ActionNodeGraphParams param){
            var actNodes=param.actionNodeDict;
            if(seri.actionNodeId!=0){
                if(actNodes.TryGetValue(seri.actionNodeId,out var node)){
                    return new ActionValueRef(node,seri.index);
                }else{
                    return new ActionValueRef(ConvertActionNodeChain(param,seri.actionNodeId),seri.index);
                }
            }else if(!String.IsNullOrEmpty(seri.eventVarName)){
                return new ActionValueRef(seri.eventVarName);
            }else{
                return new ActionValueRef(seri.argIndex);
            }
        }
        #endregion
        #region GraphInfo helper method
        /// <summary>
        /// Trigger layouts are stored with entry type "triggerList". A nonzero buffId matches by
        /// buff, otherwise by card. It returns null when nothing matches; callers then use zero
        /// positions and create no free nodes.
        /// </summary>
        SerializableActionNodeGraphInfo getGraphInfo(int cardId,int buffId,int effectIndex,int triggerIndex){
            if(buffId!=0){
                return _graphInfos.FirstOrDefault(i=>
                    i.buffId==buffId && i.effectIndex==effectIndex && i.entryType=="triggerList" && i.triggerIndex==triggerIndex
                );
            }else{
                return _graphInfos.FirstOrDefault(i=>
                    i.cardId==cardId && i.effectIndex==effectIndex && i.entryType=="triggerList" && i.triggerIndex==triggerIndex
                );
            }
        }
        /// <summary>
        /// Same owner rule with an explicit entry type such as "activeTrigger",
        /// "getAuraBuffDefine", "affectCondition", "updateAction", "onEnableAction" or
        /// "onDisableAction".
        /// </summary>
        SerializableActionNodeGraphInfo getGraphInfo(int cardId,int buffId,int effectIndex,string entryType){
            if(buffId!=0){
                return _graphInfos.FirstOrDefault(i=>
                    i.buffId==buffId && i.effectIndex==effectIndex && i.entryType==entryType
                );
            }else{
                return _graphInfos.FirstOrDefault(i=>
                    i.cardId==cardId && i.effectIndex==effectIndex && i.entryType==entryType
                );
            }
        }
        /// <summary>
        /// Id 0 returns null without scanning.
        /// </summary>
        SerializableActionNodeGraphInfo getGraphInfo(int actionId){
            if(actionId==0) return null;
            return _graphInfos.FirstOrDefault(i=>
                i.actionDefineId==actionId
            );
        }
        /// <summary>
        /// Finds the serialized node list that a graph info describes: first a card with its
        /// cardId, then a buff with its buffId, then an action define with its actionDefineId. An
        /// owner whose effect lookup fails moves on to the next kind. It returns a new empty list
        /// when no owner matches.
        /// </summary>
        private List<SerializableActionNode> getActionNodeList(SerializableActionNodeGraphInfo graphInfo){
            var seriCard = _cardPool.cardDefineList.Find(c=>c.id==graphInfo.cardId);
            if(seriCard != null){
                var effs = seriCard.effectList;
                if(tryGetEffectsActionNodeList(graphInfo,effs,out var nodeList))
                    return nodeList;
            }
            var seriBuff = _cardPool.buffDefineList.Find(c=>c.id==graphInfo.buffId);
            if(seriBuff != null){
                var effs = seriBuff.effectList;
                if(tryGetEffectsActionNodeList(graphInfo,effs,out var nodeList))
                    return nodeList;
            }
            var seriAction = _cardPool.actionDefineList.Find(c=>c.id==graphInfo.actionDefineId);
            if(seriAction!=null){
                return seriAction.actionNodeList;
            }
            return new List<SerializableActionNode>();
        }
        /// <summary>
        /// Picks the list by entry type: "onEnableAction" and "onDisableAction" read those lists,
        /// and any other type is treated as a trigger index into triggerList. Example: entry type
        /// "activeTrigger" with triggerIndex 0 returns triggerList[0].actionList. Out-of-range
        /// indices or null entries give false.
        /// </summary>
        private bool tryGetEffectsActionNodeList(SerializableActionNodeGraphInfo graphInfo,List<SerializableGeneratedEffect> effects,out List<SerializableActionNode> nodeList){
            int effIndex = graphInfo.effectIndex;
            if(0<=effIndex && effIndex<effects.Count){
                var eff = effects[effIndex];
                if(eff!=null){
                    if(graphInfo.entryType=="onEnableAction"){
                        // Returns true even when the list itself is null, so the caller can get a
                        // null list from an owner that matched.
                        nodeList = eff.onEnableActionList;
                        return true;
                    }else if(graphInfo.entryType=="onDisableAction"){
                        nodeList = eff.onDisalbeActionList;
                        return true;
                    }else{
                        int triIndex = graphInfo.triggerIndex;
                        if(eff.triggerList!=null && 0<=triIndex && triIndex<eff.triggerList.Count){
                            var tri = eff.triggerList[graphInfo.triggerIndex];
                            if(tri!=null){
                                nodeList = tri.actionList;
                                return true;
                            }
                        }
                    }
                }
            }
            nodeList = null;
            return false;
        }
        #endregion
        #endregion
    }
}
