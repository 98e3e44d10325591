/*
 * Serves a Unity card editor. It keeps a card-pool environment made of the current pool plus its
 * dependencies, caches the buff definitions found in those pools, and builds the flat lists and
 * the pool-grouped tree used to pick a buff. Node property values pass through
 * validatePropertyValue, which walks lists and Pairs and, for buff references, may swap in another
 * buff, create a new buff define and skin, and then refresh the cache. The class also loads the
 * node documentation XML and its translation catalog on first use, and it turns value types, card
 * types, piles, rules and sounds into display names. reloadCardPoolEnv or clearCardPoolEnv must
 * run before any buff accessor, and _game must be assigned before Awake.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TouhouCardEngine;
using TouhouCardEngine.Scripts;
using TouhouCardEngine.Interfaces;
using TouhouCardEngine.Shared;

using System.Xml.Serialization;
using MukioI18n;
using TouhouHeartstone;
using Controllers;
using BJSYGameCore;

namespace Game {
    public class EditorManager : Manager {
        #region 增益定义

        [TranslateMsg("增益下拉选框/新建增益项")]
        public const string DROPDOWN_NEW_BUFF = "新建增益";

        /// <summary>
        /// Filled only by updateBuffDefines and sorted by pool id, then define id. It is null until
        /// the first update, so getBuffNames, getBuffReferences and the validation fallback need an
        /// environment load or clear to have run first.
        /// </summary>
        private BuffDefine[] _currentBuffDefines;
        /// <summary>
        /// Resolves a value to a pool id and a define id. DefineReference and CardReference carry
        /// both, and a bare int is taken as a define id in curCardPoolId. Any other type returns
        /// false with a null define. Example: int 5 with curCardPoolId 3 looks up define 5 in pool
        /// 3, but only if pool 3 is part of the environment.
        /// </summary>
        public bool tryGetBuffDefine(long curCardPoolId,object value,out GeneratedBuffDefine buffDefine) {
            long cardPoolId;
            int defineId;
            if (value is DefineReference defineRef) {
                cardPoolId = defineRef.cardPoolId;
                defineId = defineRef.defineId;
            } else if (value is CardReference cardRef) {
                cardPoolId = cardRef.cardPoolId;
                defineId = cardRef.cardId;
            } else if (value is int intValue) {
                cardPoolId = curCardPoolId;
                defineId = intValue;
            } else {
                buffDefine = null;
                return false;
            }

            // The lookup is limited to the environment, so a pool outside it yields false even if
            // it exists elsewhere.
            var envRefs = getEnvCardPoolRefs();
            var poolRef = game.card.getCardPoolReferenceInEnv(cardPoolId,envRefs);
            if (poolRef != null) {
                return game.card.tryGetBuffDefine(poolRef,defineId,out buffDefine);
            }
            buffDefine = null;
            return false;
        }
        public void updateBuffDefines() {
            var refs = getEnvCardPoolRefs();
            // Pools whose buff dictionary comes back null are skipped. Example: environment [pool
            // 2, pool 1] still lists pool 1's defines first, because the result is sorted by pool
            // id.
            _currentBuffDefines = refs.Select(poolRef => game.card.getBuffDefines(poolRef)).Where(d => d!=null).SelectMany(d => d.Values).OrderBy(p => p.cardPoolId).ThenBy(p => p.id).ToArray();
        }
        public BuffDefine[] getCurrentBuffDefines() {
            return _currentBuffDefines;
        }
        /// <summary>
        /// Index 0 is the translated "new buff" entry, so name i+1 belongs to
        /// _currentBuffDefines[i]. getBuffReferences uses the same order, so both arrays line up by
        /// index.
        /// </summary>
        public string[] getBuffNames() {
            var newBuffOtionName = game.lang._(DROPDOWN_NEW_BUFF);
            return _currentBuffDefines.Select(b => game.card.getBuffName(getCardPoolReference(b.cardPoolId),b.id)).Prepend(newBuffOtionName).ToArray();
        }

        /// <summary>
        /// Sentinel for the "new buff" choice, with pool 0 and id -1.
        /// validateSingleBuffReferenceValue compares incoming values against it to decide whether
        /// to create a define.
        /// </summary>
        private static readonly BuffReference newBuffOptionRef = new BuffReference(0,-1);

        public BuffReference[] getBuffReferences() {
            return _currentBuffDefines.Select(b => new BuffReference(b.cardPoolId,b.id)).Prepend(newBuffOptionRef).ToArray();
        }
        /// <summary>
        /// Builds two levels: one node per pool, named after the pool with a null reference and
        /// buff children, plus one leaf per buff. Pools appear in ascending id order because
        /// grouping keeps the cache's sort. The sentinel leaf is placed first.
        /// </summary>
        public UI.BuffReferenceRecursion[] getBuffReferenceRecursions() {
            var envRefGroups = _currentBuffDefines.GroupBy(b => b.cardPoolId);

            var childrenRecursions = new List<UI.BuffReferenceRecursion>();
            foreach (var perPoolBuffRefGroup in envRefGroups) {
                var poolInfo = game.card.getLocalCardPoolInfo(perPoolBuffRefGroup.Key);
                var poolName = game.card.getCardPoolName(poolInfo);

                var buffRecursions = new List<UI.BuffReferenceRecursion>();
                buffRecursions.AddRange(perPoolBuffRefGroup.Select(b => {
                    var buffPoolRef = game.card.getLocalCardPoolReference(b.cardPoolId);
                    var buffName = game.card.getBuffName(buffPoolRef,b.id);
                    return new UI.BuffReferenceRecursion(buffName,new BuffReference(b.cardPoolId,b.id),null);
                }));

                var envRecursion = new UI.BuffReferenceRecursion(poolName,null,buffRecursions);
                childrenRecursions.Add(envRecursion);
            }

            var newBuffOtionName = game.lang._(DROPDOWN_NEW_BUFF);
            return childrenRecursions.Prepend(new UI.BuffReferenceRecursion(newBuffOtionName,newBuffOptionRef,null)).ToArray();
        }
        /// <summary>
        /// Wraps the tree from getBuffReferenceRecursions, with a translated "back" label, into
        /// properties for a buff-reference input field.
        /// </summary>
        public UI.ValueInputFieldProperties getBuffInputProperties() {

            var backToSelectionText = game.lang._("返回");
            var newBuffOtionName = game.lang._(DROPDOWN_NEW_BUFF);

            var b = getBuffReferenceRecursions();
            var props = UI.ValueInputFieldProperties.buffReference(backToSelectionText,b);
            return props;
        }
        /// <summary>
        /// There are three cases. The sentinel, or an empty cache, creates a new define. A
        /// resolvable value keeps its define and leaves newValue null. An unresolvable value falls
        /// back to the first cached define. Example: int 7 is not found and the cache starts with
        /// (1,3), so newValue becomes (1,3) and the method returns true.
        /// </summary>
        public bool validateSingleBuffReferenceValue(long curCardPoolId,object value,out BuffReference newValue,out bool needUpdateBuffs) {
            newValue = null;
            needUpdateBuffs = false;
            BuffDefine curValueBuffDefine = null;
            bool notFound = false;
            if (value is BuffReference valueBuffRef && valueBuffRef == newBuffOptionRef) {
                notFound = true;
            } else if (tryGetBuffDefine(curCardPoolId,value,out var buffDefine)) {
                curValueBuffDefine = buffDefine;
            } else {
                curValueBuffDefine = _currentBuffDefines.FirstOrDefault(b => b != null);
                if (curValueBuffDefine == null) {
                    notFound = true;
                } else {
                    newValue = new BuffReference(curValueBuffDefine.cardPoolId,curValueBuffDefine.id);
                }
            }

            // New defines always go into curCardPoolId, whatever pool the original value named.
            // needUpdateBuffs tells the caller that the cache no longer matches the pools.
            if (notFound) { // 创建新的增益定义
                var newBuffDefine = game.card.createBuffDefine(curCardPoolId);
                game.card.addBuffDefine(curCardPoolId,newBuffDefine);
                curValueBuffDefine = newBuffDefine;
                newValue = new BuffReference(curValueBuffDefine.cardPoolId,curValueBuffDefine.id);
                needUpdateBuffs = true;
            }

            // Every chosen define is given a skin if it has none. The skin's nameKey is the
            // define's ToString text, and the skin is added to curCardPoolId.
            var s = game.card.getBuffSkin(curValueBuffDefine);
            if (s == null) {
                s = game.card.createBuffSkin(curValueBuffDefine.cardPoolId,curValueBuffDefine.id);
                s.nameKey = curValueBuffDefine.ToString();
                game.card.addBuffSkin(curCardPoolId,s);
                needUpdateBuffs = true;
            }
            // True only when a replacement reference was produced. A value that already resolves
            // returns false, so the caller keeps it unchanged.
            return (DefineReference)newValue!=null;
        }

        /// <summary>
        /// Null passes through. Otherwise the target type comes from the value's own runtime type.
        /// </summary>
        public object validatePropertyValue(object value,Action updateBuffDefineAction) {
            if (value == null) {
                return value;
            }

            var valueType = UI.NodeValueTypeHelper.getNodeValueType(value.GetType());
            return validatePropertyValue(valueType,value,updateBuffDefineAction);
        }

        /// <summary>
        /// Lists are rewritten in place element by element, skipping nulls. Pair keys and values
        /// are validated using their own types. A leaf is checked as a buff reference when either
        /// the target type or its runtime type is buffReference. The cache is refreshed through the
        /// callback if one is given, otherwise through updateBuffDefines.
        /// </summary>
        public object validatePropertyValue(
            UI.NodeValueType targetValueType,
            object value,
            Action updateBuffDefineAction) {

            // Each element gets its own runtime type as target, so the caller's targetValueType
            // does not reach list items. An int inside a list is therefore not treated as a buff
            // reference.
            if (value is System.Collections.IList iList) {
                for (int i = 0;i < iList.Count;i++) {
                    var v = iList[i];
                    if (v != null) {
                        var vType = UI.NodeValueTypeHelper.getNodeValueType(v.GetType());
                        iList[i] = validatePropertyValue(vType,v,updateBuffDefineAction);
                    }
                }
                value = iList;
            } else if (value is Pair pair) {
                if (pair.key != null) {
                    pair.key = validatePropertyValue(pair.key,updateBuffDefineAction);
                }
                if (pair.value != null) {
                    pair.value = validatePropertyValue(pair.value,updateBuffDefineAction);
                }
                value = pair;
            } else {
                UI.ActionNodeValueType vType = UI.ActionNodeValueType.none;
                if (value != null) {
                    vType = UI.NodeValueTypeHelper.getNodeValueType(value.GetType()).type;
                }
                if (targetValueType.type == UI.ActionNodeValueType.buffReference ||
                        vType == UI.ActionNodeValueType.buffReference) {
                    // 增益定义
                    if (game.editor.validateSingleBuffReferenceValue(currentCardPoolId,value,out var newValue,out var needUpdateBuffs)) {
                        value = newValue;
                    }

                    if (needUpdateBuffs) {
                        if (updateBuffDefineAction != null) {
                            updateBuffDefineAction();
                        } else {
                            updateBuffDefines();
                        }
                    }
                }
            }
            return value;
        }
        #endregion

        #region 卡池依赖

        /// <summary>
        /// Index 0 is the pool passed to reloadCardPoolEnv, and its dependency references follow.
        /// </summary>
        private List<ICardPoolReference> cardPoolEnv = new List<ICardPoolReference>();
        /// <summary>
        /// Pools load one after another, in the order of the list. The buff cache is rebuilt only
        /// after every load has finished, so callers should await this before reading buff lists.
        /// </summary>
        public async Task reloadCardPoolEnv(CardPoolInfo info) {
            cardPoolEnv.Clear();
            cardPoolEnv.Add(info.ToReference());
            if (info.dependencyRefs!=null) {
                cardPoolEnv.AddRange(info.dependencyRefs);
            }
            foreach (var poolRef in cardPoolEnv) {
                await game.card.getOrLoadCardPool(poolRef,true);
            }
            updateBuffDefines();
        }
        /// <summary>
        /// After clearing, updateBuffDefines leaves an empty array rather than null, so the buff
        /// accessors return only the "new buff" entry.
        /// </summary>
        public void clearCardPoolEnv() {
            cardPoolEnv.Clear();
            updateBuffDefines();
        }
        /// <summary>
        /// Returns a copy, so callers cannot change the environment through it.
        /// </summary>
        public ICardPoolReference[] getEnvCardPoolRefs() {
            return cardPoolEnv.ToArray();
        }
        /// <summary>
        /// Resolves a pool id only among the environment's references.
        /// </summary>
        public ICardPoolReference getCardPoolReference(long poolId) {
            return game.card.getCardPoolReferenceInEnv(poolId,getEnvCardPoolRefs());
        }
        #endregion

        /// <summary>
        /// -1 until setCurrentCardPoolId is called. It is the pool that validatePropertyValue
        /// writes new buff defines and skins into.
        /// </summary>
        public long currentCardPoolId { get; private set; } = -1;
        public void setCurrentCardPoolId(long id) {
            currentCardPoolId = id;
        }
        public ICardPoolReference getCurrentCardPoolReference() {
            return getCardPoolReference(currentCardPoolId);
        }

        /// <summary>
        /// Subscribes to culture changes via Awake_Nodes, which reads game immediately, so _game
        /// has to be set in the inspector or before activation.
        /// </summary>
        private void Awake() {
            Awake_Nodes();
        }

        #region 节点翻译系统
        [SerializeField]
        private MainManager _game;
        public MainManager game {
            get { return _game; }
            set { _game = value; }
        }

        /// <summary>
        /// Catalog for node documentation, separate from game.lang. It is filled by the first
        /// LoadOrGetNodeDocument call, and its language follows culture change events.
        /// </summary>
        private I18n i18n = new I18n();
        private bool i18nLoaded = false;
        [SerializeField]
        private string nodeDocTranslationFilePath = "i18n/docs/node.{0}.mo";
        public const string nodeDocFileName = "NodeDoc.xml";


        private List<ActionComment> comments;
        /// <summary>
        /// Returns the first documentation entry with a matching defineId, or null if there is
        /// none. The first call triggers the lazy load.
        /// </summary>
        public ActionComment getNodeComment(int defineId) {
            return LoadOrGetNodeDocument().FirstOrDefault(d => defineId == d.defineId);
        }
        /// <summary>
        /// Translates through the node documentation catalog. Before any getNodeComment call that
        /// catalog has not been loaded through loadI18n.
        /// </summary>
        public string getNodeDocParticularString(string context,string keyId,params string[] parameters) {
            return i18n._p(context,keyId,parameters);
        }
        /// <summary>
        /// Reads NodeDoc.xml from streaming assets on every call. A result that is not an
        /// ActionComment array gives an empty list, and read or deserialize exceptions propagate.
        /// </summary>
        public static List<ActionComment> LoadNodeDocument() {
            var comments = new List<ActionComment>();
            var serializer = new XmlSerializer(typeof(ActionComment[]));
            using (var stream = FileLoader.ReadStreamingAsset(nodeDocFileName)) {
                var docComments = serializer.Deserialize(stream) as ActionComment[];
                if (docComments != null) {
                    comments.AddRange(docComments);
                }
            }
            return comments;
        }
        private void Awake_Nodes() {
            game.lang.OnCultureChange += onCultureChangedCallback;
        }

        private void onCultureChangedCallback(System.Globalization.CultureInfo culture) {
            i18n.SetLang(culture);
        }
        /// <summary>
        /// Comments are cached after the first successful read. i18nLoaded is set before loadI18n
        /// runs, so a load that throws is not retried.
        /// </summary>
        private List<ActionComment> LoadOrGetNodeDocument() {
            if (comments == null) {
                comments = LoadNodeDocument();
            }

            if (!i18nLoaded) {
                i18nLoaded = true;
                game.lang.loadI18n(i18n,nodeDocTranslationFilePath,"节点文档");
            }
            return comments;
        }

        public string[] getEditorPortTypeNames() {
            return GraphTypes.getAllPortTypeInfos().Select(i => game.lang._p("编辑器数据类型",i.typeName)).ToArray();
        }
        public Color getColorByType(Type type) {
            return GraphTypes.getColorByType(type);
        }
        public string getDefaultValueTypeName() {
            return game.lang._p("编辑器数据类型","未知类型");
        }
        /// <summary>
        /// Maps value types to translation ids. getNameByValueType looks them up with an empty
        /// context, while getValueTypeNameMaps uses the "编辑器数据类型" context, so the two can translate
        /// differently.
        /// </summary>
        private static readonly Dictionary<UI.ActionNodeValueType,string> valueTypeNames = new Dictionary<UI.ActionNodeValueType,string> {
            { UI.ActionNodeValueType.any,"任意类型" },
            { UI.ActionNodeValueType.pair,"映射" },
            { UI.ActionNodeValueType.boolean,"真值" },
            { UI.ActionNodeValueType.integer,"整数" },
            { UI.ActionNodeValueType.text,"文本" },
            { UI.ActionNodeValueType.keyword,"关键词"},
            { UI.ActionNodeValueType.cardTag,"卡牌标签"},
            { UI.ActionNodeValueType.cardReference,"卡牌定义引用"},
            { UI.ActionNodeValueType.cardPoolReference,"卡池引用"},
            { UI.ActionNodeValueType.buffReference,"增益定义引用"},
            { UI.ActionNodeValueType.pileNameCollection,"牌堆"},
            { UI.ActionNodeValueType.keywordCollection,"关键词集合"},
            { UI.ActionNodeValueType.cardTagCollection,"卡牌标签集合"},
        };
        /// <summary>
        /// Types missing from the map fall back to the translated "未知类型".
        /// </summary>
        public string getNameByValueType(UI.ActionNodeValueType type) {
            if (valueTypeNames.TryGetValue(type,out var name)) {
                return game.lang._p("",name);
            }
            return getDefaultValueTypeName();
        }
        public UI.ValueTypeNameMap[] getValueTypeNameMaps() {
            return valueTypeNames.Select(p => new UI.ValueTypeNameMap(p.Key,game.lang._p("编辑器数据类型",p.Value))).ToArray();
        }

        /// <summary>
        /// Keyword identifiers offered by the editor. The list is static and mutable, so any change
        /// is shared by every instance.
        /// </summary>
        public static readonly List<string> editorKeywords = new List<string>
        {
            "taunt",
            "charge",
            "rush",
            "shield",
            "stealth",
            "permanentStealth",
            "drain",
            "poisonous",
            "elusive",
            "frozen",
            "unique",
            "autocast",
            "cantattack",
            "windfury",
            "immunity",
            "mission",
            "permanentFrozen",
            "unplayable",
            "preheat"
        };

        public static readonly List<string> editorCardTags = new List<string>
        {
            "Fairy",
            "Machine",
            "Demon",
            "Element",
            "Beast",
            "God",
            "Ghost"
        };


        /// <summary>
        /// The order here sets the order of getCustomPropTypes and getCustomPropNames. any and pair
        /// are not listed, so isTypeCustomProp rejects them.
        /// </summary>
        private static readonly UI.ActionNodeValueType[] customPropTypes = new UI.ActionNodeValueType[]{
            UI.ActionNodeValueType.integer,
            UI.ActionNodeValueType.boolean,
            UI.ActionNodeValueType.text,
            UI.ActionNodeValueType.keyword,
            UI.ActionNodeValueType.cardTag,
            UI.ActionNodeValueType.cardReference,
            UI.ActionNodeValueType.cardPoolReference,
            UI.ActionNodeValueType.pileNameCollection,
            UI.ActionNodeValueType.keywordCollection,
            UI.ActionNodeValueType.cardTagCollection,
            UI.ActionNodeValueType.buffReference,
        };

        /// <summary>
        /// Keys and translated names are read from the same unmodified dictionary, so index i of
        /// getCardTypes matches index i of getCardTypeNames.
        /// </summary>
        public string[] getCardTypes() {
            return cardTypes.Keys.ToArray();
        }
        public string[] getCardTypeNames() {
            return cardTypes.Values.Select(v => game.lang._p("",v)).ToArray();
        }
        /// <summary>
        /// An unknown card type is returned as is, untranslated.
        /// </summary>
        public string getCardTypeName(string value) {
            if (cardTypes.TryGetValue(value,out var name)) {
                return game.lang._p("",name);
            }
            return value;
        }
        private static readonly Dictionary<string,string> cardTypes = new Dictionary<string,string>{
            { "Servant","仆从" },
            { "Spell","法术" },
            { "Item","道具" },
            { "Master","英雄" },
            { "Skill","技能" },
        };

        /// <summary>
        /// Pile identifiers mapped to display ids. Master, Skill and Item also appear as card
        /// types.
        /// </summary>
        private static readonly Dictionary<string,string> piles = new Dictionary<string,string> {
            { "Init","初始手牌" },
            { "Warp","暂存区" },
            { "Field","战场" },
            { "Hand","手牌" },
            { "Deck","牌库" },
            { "Grave","墓地" },
            { "Master","英雄" },
            { "Skill","技能" },
            { "Item","道具" },
            { "Head","延迟" },
        };
        [TranslateMsg(
            "游戏规则逻辑类型"
        )]
        public const string RULE_NAME_POST_GAME_START = "游戏开始后";
        [TranslateMsg(
            "游戏规则逻辑类型"
        )]
        public const string RULE_NAME_POST_PLAYER_ENTER = "玩家加入后";
        [TranslateMsg(
            "游戏规则逻辑类型"
        )]
        public const string RULE_NAME_POST_PLAYER_EXIT = "玩家离开后";
        [TranslateMsg(
            "游戏规则逻辑类型"
        )]
        public const string RULE_NAME_POST_GAME_END = "游戏结束后";
        [TranslateMsg(
            "游戏规则逻辑类型"
        )]
        public const string RULE_NAME_UNKNOWN = "未知规则";

        /// <summary>
        /// 获取规则逻辑类型的编辑器名称。
        /// </summary>
        public string getRuleLogicTypeEditorName(GameRuleLogicType type) {
            // Rule types without a case here, including any added later, are shown as the
            // translated unknown rule name.
            string text = null;
            switch (type) {
                case GameRuleLogicType.GameStart:
                    text = RULE_NAME_POST_GAME_START;
                    break;
                case GameRuleLogicType.PlayerEnter:
                    text = RULE_NAME_POST_PLAYER_ENTER;
                    break;
                case GameRuleLogicType.PlayerExit:
                    text = RULE_NAME_POST_PLAYER_EXIT;
                    break;
                case GameRuleLogicType.GameEnd:
                    text = RULE_NAME_POST_GAME_END;
                    break;
            }
            if (text!=null)
                return game.lang._(text);
            return game.lang._(RULE_NAME_UNKNOWN);
        }

        /// <summary>
        /// Static and shared list of card property identifiers with their translation ids and
        /// flags.
        /// </summary>
        public static readonly List<CardPropertyNameItem> cardProps = new List<CardPropertyNameItem>{
            new CardPropertyNameItem("isDead","濒死",true,true,false,false),
            new CardPropertyNameItem("currentLife","当前生命值",true,true,false,false),
            new CardPropertyNameItem("armor","护甲值",true,true,false,false),
            new CardPropertyNameItem("silence","被封印",true,true,false,false),
            new CardPropertyNameItem("isReady","已就绪",true,true,false,false),
            new CardPropertyNameItem("attackTimes","攻击次数",true,true,false,false),
            new CardPropertyNameItem("hasStealth","具有隐匿",true,true,false,false),
            new CardPropertyNameItem("hasShield","具有护盾",true,true,false,false),
            new CardPropertyNameItem("isFrozen","被禁锢",true,true,false,false),
            new CardPropertyNameItem("attack","攻击力",true,false,true,true),
            new CardPropertyNameItem("cost","灵力值消耗",true,false,true,true),
            new CardPropertyNameItem("life","生命值",true,false,true,true),
            new CardPropertyNameItem("damageReduce","减伤",true,false,true,true),
            new CardPropertyNameItem("spellDamage","法术伤害",true,false,true,true),
        };

        /// <summary>
        /// 编辑器里转换后的卡牌属性名
        /// </summary>
        public CardPropertyNameItem[] getTranslatedCardProperties() {
            // Assigns the translated name to each item before returning it. If
            // CardPropertyNameItem is a class, the static list's entries are changed too, and a
            // later call translates the already translated text again.
            return cardProps.Select(i => {
                i.name = game.lang._p("卡牌属性",i.name);
                return i;
            }).ToArray();
        }

        [TranslateMsg("未知牌堆名称")]
        public const string EDITOR_PILE_NAME_UNKNOWN = "未知牌堆";


        /// <summary>
        /// 获取显示用的“任意”标识符。
        /// </summary>
        public string getAnyPileName() {
            // The "任意" id is translated with "牌堆名" passed as an argument.
            return game.lang._("任意",new object[]{ "牌堆名" });
        }
        /// <summary>
        /// Names come from the same dictionary, in the same order as getAllPileValues, so the two
        /// arrays align by index.
        /// </summary>
        public string[] getAllPileNames() {
            return piles.Select(p => game.lang._p("牌堆名",p.Value)).ToArray();
        }
        public string[] getAllPileValues() {
            return piles.Select(p => p.Key).ToArray();
        }
        /// <summary>
        /// An unknown pile value maps to the translated unknown pile name instead of being echoed
        /// back.
        /// </summary>
        public string getPileNameByValue(string value) {
            if (piles.TryGetValue(value,out var name)) {
                return game.lang._p("",name);
            }
            return game.lang._p("",EDITOR_PILE_NAME_UNKNOWN);
        }
        /// <summary>
        /// Returns the static array itself, so a caller writing into it changes the set of custom
        /// property types.
        /// </summary>
        public static UI.ActionNodeValueType[] getCustomPropTypes()  {
            return customPropTypes;
        }
        public string[] getCustomPropNames()  {
            return customPropTypes.Select(t => getNameByValueType(t)).ToArray();
        }

        public static bool isTypeCustomProp(UI.ActionNodeValueType type) {
            return customPropTypes.Contains(type);
        }

        #endregion

        #region 卡牌皮肤

        [TranslateMsg("卡牌皮肤编辑器中卡牌的未知音效的名称")]
        public const string SKIN_SOUND_NAME_UNKNOWN = "未知音效";
        [TranslateMsg("卡牌皮肤编辑器中仆从牌的入场音效的名称")]
        public const string SKIN_SOUND_NAME_ON_ENTER = "入场音效";
        [TranslateMsg("卡牌皮肤编辑器中仆从牌的攻击音效的名称")]
        public const string SKIN_SOUND_NAME_ON_ATTACK = "攻击音效";
        [TranslateMsg("卡牌皮肤编辑器中仆从牌的死亡音效的名称")]
        public const string SKIN_SOUND_NAME_ON_DEATH = "死亡音效";
        [TranslateMsg("卡牌皮肤编辑器中卡牌的使用音效的名称")]
        public const string SKIN_SOUND_NAME_ON_USE = "使用音效";
        [TranslateMsg("卡牌皮肤编辑器中道具牌的装备音效的名称")]
        public const string SKIN_SOUND_NAME_ON_EQUIP = "装备音效";
        private static readonly Dictionary<string,string> _soundNameDict = new Dictionary<string,string> {
            { "OnUse",SKIN_SOUND_NAME_ON_USE },
            { "OnEquip",SKIN_SOUND_NAME_ON_EQUIP },
            { "OnEnter",SKIN_SOUND_NAME_ON_ENTER },
            { "OnAttack",SKIN_SOUND_NAME_ON_ATTACK },
            { "OnDeath",SKIN_SOUND_NAME_ON_DEATH },
        };
        /// <summary>
        /// Unknown sound keys get the unknown sound name, and both paths are translated through
        /// game.lang.
        /// </summary>
        public string translateCardSoundName(string soundName) {
            return game.lang._(_soundNameDict.TryGetValue(soundName,out var name) ? name : SKIN_SOUND_NAME_UNKNOWN);
        }

        public string categoryFilter { get; set; }
        public bool[] outputFilter { get; set; }
        public string searchFilter { get; set; }

        #endregion
    }
}
