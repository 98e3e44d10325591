/*
 * Holds CardManager's card-pool constants, its translatable messages for errors, keywords and
 * sound checks, and the methods that create, clone, paste, remove and look up card definitions.
 * Lookups go through tryGetCardPool, getLocalCardPool and the _localCardPoolDict and
 * _cachedCardPoolDict dictionaries, so a pool must already be loaded before its cards can be
 * found. New and pasted cards take their ID from allocCardDefineID. Their skins carry that same
 * ID, which is why removing a card also removes the skins with its id from that pool. Node
 * definers built here resolve actions and events only against the card pool references they are
 * given.
 */
using BJSYGameCore;
using RestSharp.Extensions;
using TouhouCardEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Controllers;
using MukioI18n;
using UI;
using UnityEngine;

using TouhouCardEngine.Shared;

namespace Game
{
    /// <summary>
    /// 管理卡池、卡牌、卡牌关键词、函数定义等。
    /// </summary>
    public partial class CardManager : Manager
    {
        [SerializeField] MainManager _game;
        
        #region 卡池

        [TranslateMsg]
        public const string CARD_POOL_LOAD_ERROR_DESC = "卡池加载失败，卡池文件可能已损坏。";
        
        [TranslateMsg]
        public const string STANDARD_POOL_NAME = "经典卡池";
        
        /// <summary>
        /// getCardDefine handles this pool ID specially: when a reference uses it together with a
        /// negative card id, the lookup is redirected to another pool.
        /// </summary>
        public const long BUILTIN_POOL_ID = 0L;
        /// <summary>
        /// 标准卡池的ID
        /// </summary>
        public const long STANDARD_POOL_ID = 1L;
        /// <summary>
        /// PVE卡池的ID
        /// </summary>
        public const long PVE_POOL_ID = 2L;

        /// <summary>
        /// 正在创建的卡池信息
        /// </summary>
        private CardPoolInfo _creatingCardPoolInfo;
        /// <summary>
        /// 是否允许在编辑器模式下将流资产文件作为可编辑卡池读取（仅用于编辑卡池的部分功能调试）。
        /// </summary>
        [Header("卡池")]
        [SerializeField] private bool _enableStreamingAssetsInEditor;

        private string _persistentDataPath;
        
        /// <summary>
        /// Versions up to 0.3 are fractional floats and later ones are the integers 1 to 5;
        /// CURRENT_CARD_POOL_VERSION is the highest integer one.
        /// </summary>
        private const float CARD_POOL_VERSION_0_3 = 0.3f;
        private const float CARD_POOL_VERSION_0_2 = 0.2f;
        private const float CARD_POOL_VERSION_0_1 = 0.1f;
        private const int CARD_POOL_VERSION_1 = 1;
        private const int CARD_POOL_VERSION_2 = 2;
        private const int CARD_POOL_VERSION_3 = 3;
        private const int CARD_POOL_VERSION_4 = 4;
        private const int CARD_POOL_VERSION_5 = 5;
        public const byte CARD_POOL_VERSION_3_HEADER_BYTE_0 = 0x7a; //z
        public const byte CARD_POOL_VERSION_3_HEADER_BYTE_1 = 0x70; //p
        /// <summary>
        /// 当前卡池数据包支持的版本号
        /// </summary>
        public const int CURRENT_CARD_POOL_VERSION = CARD_POOL_VERSION_5;
       
        #endregion

        /// <summary>
        /// 主动效果在卡牌定义结构体中的下标
        /// </summary>
        public const int ACTIVE_EFFECT_IDX = 0;

        /// <summary>
        /// 被动效果在卡牌定义结构体中的下标
        /// </summary>
        public const int PASSIVE_EFFECT_IDX = 1;

        /// <summary>
        /// 事件效果在卡牌定义结构体中的下标
        /// </summary>
        public const int EVENT_EFFECT_IDX = 2;

        /// <summary>
        /// 光环效果在卡牌定义结构体中的下标
        /// </summary>
        public const int AURA_EFFECT_IDX = 3;

        [TranslateMsg]
        private const string ERROR_WRONG_FORMAT = "卡池格式错误或内部文件丢失";

        [TranslateMsg]
        private const string ERROR_WRONG_VERSION = "无法识别的卡池版本，请尝试更新客户端";

        /// <summary>
        /// <para>{0}是即将导入的卡池，{1}是已存在的卡池名称</para>
        /// </summary>
        [TranslateMsg("{0}是即将导入的卡池，{1}是已存在的卡池名称")]
        private const string ERROR_ALREADY_EXISTS = "导入的卡池{0}与{1}重复，请在导入前删除卡池{1}";

        [TranslateMsg]
        private const string ERROR_SIGNATURE_NOT_MATCH = "卡池签名错误";

        [TranslateMsg]
        private const string ERROR_BUILTIN_CARDPOOL = "无法导出经典卡池";

        /// <summary>
        /// <para>{0}是默认导入路径</para>
        /// </summary>
        [TranslateMsg("{0}是默认导入路径")]
        private const string ERROR_FILE_NOT_FOUND = "无法找到需要导入的卡池。请将需要导入的卡池放置于{0}";

        /// <summary>
        /// Package file extension, stored without a leading dot.
        /// </summary>
        private const string CardPoolPackExt = "dcpp";

        private const string CardPoolPackManifest = "manifest.json";

        #region Cards

        public const string cardNameContext = "卡牌名称";
        public const string cardSubnameContext = "卡牌副标题";
        public const string cardDescContext = "卡牌描述";
        public const string buffNameContext = "增益名称";
        public const string buffDescContext = "增益描述";

        /// <summary>
        /// Passed as the context argument of every keyword description's TranslateMsg, so all of
        /// those strings share a single translation context.
        /// </summary>
        public const string CONTEXT_KEYWORD_DESCRIPTION = "关键词描述";

        /// <summary>
        /// Matches a bold keyword that is bare or followed by a full-width colon and text, by
        /// full-width parentheses, or by "+" and digits. For example, with {0} set to 法术伤害 it
        /// matches both "&lt;b&gt;法术伤害&lt;/b&gt;" and "&lt;b&gt;法术伤害+1&lt;/b&gt;".
        /// </summary>
        [TranslateMsg("用于捕获描述内关键字的正则表达式，{0}为关键词名称。")]
        public const string KEYWORD_MATCH_PATTERN = "<b>{0}((：.*)?|（.*）?|\\+[0-9]+)<\\/b>";

        [TranslateMsg("关键词描述", CONTEXT_KEYWORD_DESCRIPTION)]
        public const string KEYWORD_DESC_UNKNOWN = "不知道这是干什么的……";

        [TranslateMsg("关键词描述-守卫", CONTEXT_KEYWORD_DESCRIPTION)]
        public const string KEYWORD_DESC_TAUNT = "敌人必须优先攻击具有<b>守卫</b>的角色。";

        [TranslateMsg("关键词描述-先攻", CONTEXT_KEYWORD_DESCRIPTION)]
        public const string KEYWORD_DESC_CHARGE = "可以立即发起攻击。";

        [TranslateMsg("关键词描述-速攻", CONTEXT_KEYWORD_DESCRIPTION)]
        public const string KEYWORD_DESC_RUSH = "可以立即对仆从发起攻击。";

        [TranslateMsg("关键词描述-护盾", CONTEXT_KEYWORD_DESCRIPTION)]
        public const string KEYWORD_DESC_SHIELD = "阻挡一次受到的伤害。";

        [TranslateMsg("关键词描述-隐匿", CONTEXT_KEYWORD_DESCRIPTION)]
        public const string KEYWORD_DESC_STEALTH = "直到发起一次攻击，无法成为敌人的目标。";

        [TranslateMsg("关键词描述-永久隐匿", CONTEXT_KEYWORD_DESCRIPTION)]
        public const string KEYWORD_DESC_PERMANENTSTEALTH = "无法成为敌人的目标。";

        [TranslateMsg("关键词描述-吸血", CONTEXT_KEYWORD_DESCRIPTION)]
        public const string KEYWORD_DESC_DRAIN = "造成伤害后，为你的英雄恢复等量生命值。";

        [TranslateMsg("关键词描述-致命", CONTEXT_KEYWORD_DESCRIPTION)]
        public const string KEYWORD_DESC_POISONOUS = "对仆从造成伤害后，直接将其消灭。";

        [TranslateMsg("关键词描述-魔免", CONTEXT_KEYWORD_DESCRIPTION)]
        public const string KEYWORD_DESC_ELUSIVE = "无法成为法术或英雄技能的目标。";

        [TranslateMsg("关键词描述-禁锢", CONTEXT_KEYWORD_DESCRIPTION)]
        public const string KEYWORD_DESC_FROZEN = "被<b>禁锢</b>的角色失去下一次攻击机会。";

        [TranslateMsg("关键词描述-唯一", CONTEXT_KEYWORD_DESCRIPTION)]
        public const string KEYWORD_DESC_UNIQUE = "只能在套牌中携带一张<b>唯一</b>卡牌。";

        [TranslateMsg("关键词描述-自动施放", CONTEXT_KEYWORD_DESCRIPTION)]
        public const string KEYWORD_DESC_AUTOCAST = "抽到该牌后立即施放，并抽一张牌。";

        [TranslateMsg("关键词描述-无法攻击", CONTEXT_KEYWORD_DESCRIPTION)]
        public const string KEYWORD_DESC_CANTATTACK = "无法发起攻击。";

        [TranslateMsg("关键词描述-双击", CONTEXT_KEYWORD_DESCRIPTION)]
        public const string KEYWORD_DESC_WINDFURY = "一回合内可以发起两次攻击。";

        [TranslateMsg("关键词描述-无敌", CONTEXT_KEYWORD_DESCRIPTION)]
        public const string KEYWORD_DESC_IMMUNITY = "无法受到伤害或成为敌人的目标。";

        [TranslateMsg("关键词描述-陷阱", CONTEXT_KEYWORD_DESCRIPTION)]
        public const string KEYWORD_DESC_TRAP = "在敌方回合内因某些条件触发后，产生某些效果。";

        [TranslateMsg("关键词描述-委托", CONTEXT_KEYWORD_DESCRIPTION)]
        public const string KEYWORD_DESC_MISSION = "必定出现在初始手牌中。完成某些条件后，产生某些效果。";

        [TranslateMsg("关键词描述-宣言", CONTEXT_KEYWORD_DESCRIPTION)]
        public const string KEYWORD_DESC_BATTLECRY = "使用该牌后，产生某些效果。";

        [TranslateMsg("关键词描述-遗言", CONTEXT_KEYWORD_DESCRIPTION)]
        public const string KEYWORD_DESC_DEATHRATTLE = "在仆从死亡或道具被摧毁后，产生某些效果。";

        [TranslateMsg("关键词描述-永久禁锢", CONTEXT_KEYWORD_DESCRIPTION)]
        public const string KEYWORD_DESC_PERMANENT_FROZEN = "失去所有攻击机会。";

        [TranslateMsg("关键词描述-无法使用", CONTEXT_KEYWORD_DESCRIPTION)]
        public const string KEYWORD_DESC_UNPLAYABLE = "无法从手牌中被主动使用。";

        [TranslateMsg("关键词描述-蓄力", CONTEXT_KEYWORD_DESCRIPTION)]
        public const string KEYWORD_DESC_CAN_BE_CHARGED = "你的回合结束后，为手牌中所有灵力值消耗小于或等于你灵力珠数量的<b>蓄力</b>牌进行蓄力。";

        [TranslateMsg("关键词描述-连击", CONTEXT_KEYWORD_DESCRIPTION)]
        public const string KEYWORD_DESC_COMBO = "如果你本回合已经使用过卡牌，则会触发<b>连击</b>的额外效果。";

        [TranslateMsg("关键词描述-时间停止", CONTEXT_KEYWORD_DESCRIPTION)]
        public const string KEYWORD_DESC_TIMESTOP = "处于<b>时间停止</b>状态时，你手牌中的所有法术的法力值消耗均为(0)，但是被打出后要等到<b>时间停止</b>结束后才会生效。";

        [TranslateMsg("关键词描述-法术伤害", CONTEXT_KEYWORD_DESCRIPTION)]
        public const string KEYWORD_DESC_SPELL_DAMAGE = "你的法术额外造成伤害。";

        [TranslateMsg("关键词描述-减伤", CONTEXT_KEYWORD_DESCRIPTION)]
        public const string KEYWORD_DESC_DAMAGE_REDUCE = "受到的伤害减少。";

        [TranslateMsg("关键词描述-封印", CONTEXT_KEYWORD_DESCRIPTION)]
        public const string KEYWORD_DESC_SEAL = "被<b>封印</b>的角色失去所有强化效果。";

        [TranslateMsg("关键词描述-信仰对决", CONTEXT_KEYWORD_DESCRIPTION)]
        public const string KEYWORD_DESC_FAITHDUEL = "揭示双方牌库里的一张牌，灵力值消耗更高的一方赢得<b>信仰对决</b>。";

        [TranslateMsg("关键词描述-元素法术", CONTEXT_KEYWORD_DESCRIPTION)]
        public const string KEYWORD_DESC_ELEMENTAL_SPELL = "使用后，将手牌中的另一<b>元素法术</b>变形为两者融合后的<b>元素法术</b>。\n" +
                                                            "<b>金：</b>对仆从伤害。\n" +
                                                            "<b>木：</b>对仆从增益。\n" +
                                                            "<b>水：</b>特殊类效果。\n" +
                                                            "<b>火：</b>进攻类效果。\n" +
                                                            "<b>土：</b>召唤与保护。\n";

        [TranslateMsg("关键词描述-寻觅", CONTEXT_KEYWORD_DESCRIPTION)]
        public const string KEYWORD_DESC_DOWSE = "使用后，随机将牌库中一张灵力值消耗相同的卡牌置于牌库顶。";

        [TranslateMsg("关键词描述-幻象", CONTEXT_KEYWORD_DESCRIPTION)]
        public const string KEYWORD_DESC_ILLUSIVE = "受到伤害后死亡。";

        [TranslateMsg("关键词描述-消失", CONTEXT_KEYWORD_DESCRIPTION)]
        public const string KEYWORD_DESC_VANISH = "将卡牌移出游戏。";

        #endregion

        #region Sounds

        [TranslateMsg("尝试选择不支持的音频格式的错误描述，{0}为文件扩展名")]
        public const string SOUND_NOT_SUPPORTED_EXTENSION = "音频格式{0}不受支持。";

        [TranslateMsg("尝试选择音频并压缩后，找不到压缩后的文件的错误描述")]
        public const string SOUND_COMPRESS_FAILED_FILE_NOT_FOUND = "压缩后的音频文件丢失。";

        /// <summary>
        /// The custom format ####.## prints up to two decimals and no leading zero, so 12.5 shows
        /// as "12.5" and 0.75 as ".75".
        /// </summary>
        [TranslateMsg("尝试选择时间过长的音频格式的错误描述，{0}为最大秒数，{1}为当前秒数")]
        public const string SOUND_DURATION_OUT_OF_LIMIT = "音频的长度不能超过{0:####.##}秒\n（选择的文件为{1:####.##}秒）。";

        [TranslateMsg("读取的音频没有任何采样的错误描述")]
        public const string SOUND_EMPTY = "音频读取失败，音频格式可能不正确。";

        [TranslateMsg("尝试选择压缩后大小过大的音频格式的错误描述，{0}为最大文件大小，{1}为选择的文件的大小")]
        public const string SOUND_COMPRESSED_SIZE_OUT_OF_LIMIT = "音频压缩后的大小长度不能超过{0}KB\n（当前文件为{1}KB）。";

        #endregion

        [SerializeField] private Sprite _defaultImage;

        /// <summary>
        /// Throws KeyNotFoundException when the pool cannot be resolved. Otherwise it builds a
        /// "Servant" definition with the next free ID in that pool and a skin keyed by the same
        /// pool and ID. It then adds one sound reference with a null target for each name in
        /// servantCardSkinSoundNames. Neither the definition nor the skin is added to the pool
        /// here.
        /// </summary>
        public void createCard(ICardPoolReference poolRef, out CardDefine cardDefine, out CardSkinData cardSkin)
        {
            CardPool cardPool;
            if (!tryGetCardPool(poolRef, out cardPool))
                throw new KeyNotFoundException($"不存在卡池{poolRef}");
            // If every ID in the pool is taken, this receives 0.
            int id = allocCardDefineID(cardPool);
            cardDefine = new CardDefine(id, "Servant");
            cardDefine.cardPoolId = poolRef.CardPoolID;
            cardSkin = createSkin(cardDefine.cardPoolId, cardDefine.id);
            foreach (var subtype in CardSkinData.servantCardSkinSoundNames)
                cardSkin.addSoundRef(new SkinSoundRef(subtype, null));
        }
    
        /// <summary>
        /// Returns the smallest id from 1 to 65534 that no definition in the pool uses. For
        /// example, with ids {1, 2, 4} it returns 3. If the whole range is used it returns 0. Each
        /// candidate scans the whole list, so the cost grows with the pool size times the first
        /// free id.
        /// </summary>
        public int allocCardDefineID(CardPool cardPool)
        {
            for (int i = 1; i < ushort.MaxValue; i++)
            {
                if (!cardPool.cardDefineList.Exists(c => c.id == i))
                    return i;
            }
            return 0;
        }
        /// <summary>
        /// 克隆一张卡定义
        /// </summary>
        /// <param name="define"></param>
        /// <returns></returns>
        public CardDefine cloneCardDefine(CardDefine define)
        {
            // Serializing to JSON and reading it back gives a copy that shares no objects with the
            // source definition.
            var jsonStr = JsonHelper.toJson(new SerializableCardDefine(define), false); 
            var serDefine = JsonHelper.fromJson<SerializableCardDefine>(jsonStr);
            // Nodes in the copy are resolved against all local card pools, not only the pool the
            // source card came from.
            var finder = getLocalNodeDefiner();
            var cloned = serDefine.toCardDefine(finder);
            // Set after deserialization so that the clone reports the same pool as its source.
            cloned.cardPoolId = define.cardPoolId;
            // Generated effects are pointed at the clone's own reference, and their buff link is
            // cleared, so they are no longer tied to the source card or buff.
            foreach (var effect in cloned.getGeneratedEffects())
            {
                effect.cardDefineRef = cloned.getDefineRef();
                effect.buffDefineRef = null;
            }
            return cloned;
        }

        /// <summary>
        /// 将一张卡定义及其皮肤复制到指定卡池
        /// </summary>
        /// <param name="cardPoolId"></param>
        /// <param name="define"></param>
        /// <returns></returns>
        public CardDefine pasteCardDefine(long cardPoolId, CardDefine define)
        {
            // Unlike cloneCardDefine, this uses the definition's own Clone and does not go through
            // JSON.
            var cloned = define.Clone();
            var srcPool = getLocalCardPool(define.cardPoolId);
            var pool = getLocalCardPool(cardPoolId);
            // The ID is taken from the target pool, so the copy may get a different id from the
            // source card. Every copied skin is re-keyed to this id.
            int newId = allocCardDefineID(pool);
            cloned.cardPoolId = cardPoolId;
            cloned.id = newId;
            // The definition is added before its skins are copied.
            addCard(cardPoolId, cloned);
            // Every skin of the source card is found through the source pool's local reference and
            // copied under the new id.
            foreach(var skin in getAllCardSkins(getLocalCardPoolReference(define.cardPoolId), define.id))
            {
                var newSkin = skin.Clone();
                newSkin.id= newId;
                // The name key becomes the translated "{0}（复制）" template filled with the old key.
                // The result is added to the target pool as a new localized string, not cloned
                // from the source pool.
                newSkin.nameKey = string.Format(game.lang._("{0}（复制）"), newSkin.nameKey);
                if (!pool.localizedStringList.Exists(s => s.value == newSkin.nameKey))
                    pool.localizedStringList.Add(new LocalizedString(newSkin.nameKey));
                // The description, subtitle and image-path keys are unchanged. When the target
                // pool lacks one, the localized entry for that key is cloned from the source pool;
                // if the source pool has no such entry, nothing is added.
                if (!string.IsNullOrEmpty(newSkin.descKey) && !pool.localizedStringList.Exists(s => s.value == newSkin.descKey))
                {
                    var targetLN = srcPool.localizedStringList.getLocalizedObject(skin.descKey);
                    if(targetLN != null)
                        pool.localizedStringList.Add(targetLN.Clone());
                }
                if (!string.IsNullOrEmpty(newSkin.subnameKey) && !pool.localizedStringList.Exists(s => s.value == newSkin.subnameKey))
                {
                    var targetLN = srcPool.localizedStringList.getLocalizedObject(skin.subnameKey);
                    if (targetLN != null)
                        pool.localizedStringList.Add(targetLN.Clone());
                }
                if (!string.IsNullOrEmpty(newSkin.imagePathKey) && !pool.localizedStringList.Exists(s => s.value == newSkin.imagePathKey))
                {
                    var targetLN = srcPool.localizedStringList.getLocalizedObject(skin.imagePathKey);
                    if (targetLN != null)
                        pool.localizedStringList.Add(targetLN.Clone());
                }
                addCardSkin(cardPoolId, newSkin);
            }
            return cloned;
        }

        public void addCard(long cardPoolId, CardDefine cardDefine)
        {
            CardPool cardPool = getLocalCardPool(cardPoolId);
            if (cardPool == null)
                throw new KeyNotFoundException($"不存在可编辑的卡池{cardPoolId}");
            cardPool.cardDefineList.Add(cardDefine);
        }

        /// <summary>
        /// Returns true only when the card's pool resolves and List.Remove takes the definition
        /// out. Only in that case are the pool's skins with the same id deleted. Otherwise it
        /// returns false and leaves the pool as it was.
        /// </summary>
        public bool removeCard(CardDefine card)
        {
            var reference = getCardPoolReferenceOfCard(card);
            if (tryGetCardPool(reference, out var cardPool))
            {
                if(cardPool.cardDefineList.Remove(card))
                {
                    cardPool.cardSkinList.RemoveAll(s => s.id == card.id);
                    return true;
                }                
            }
            return false;
        }

        /// <summary>
        /// Both overloads resolve the definition through the local pools and pass the result, which
        /// can be null, on to removeCard(CardDefine).
        /// </summary>
        public bool removeCard(DefineReference defineRef)
        {
            var card = getLocalCardDefine(defineRef);
            return removeCard(card);
        }
        public bool removeCard(long cardPoolId, int defineId)
        {
            var card = getLocalCardDefine(cardPoolId, defineId);
            return removeCard(card);
        }

        /// <summary>
        /// Returns null for a null reference, for a pool that cannot be resolved, or when no
        /// definition has the id. Otherwise it returns the first definition with that id.
        /// </summary>
        public CardDefine getCardDefine(ICardPoolReference cardPoolRef, int cardId)
        {
            if (cardPoolRef == null)
                return null;
            // A negative id in the built-in pool carries its pool ID in bits 16 to 30. Shifting
            // left by 1 drops the sign bit, and shifting right by 17 moves those bits down. For
            // example, with 0x80030005 the value becomes 0x0006000A after the left shift and 3
            // after the right shift, so the lookup goes to pool 3.
            if (cardPoolRef.CardPoolID == BUILTIN_POOL_ID && cardId < 0)
            {
                cardPoolRef = new CardPoolReference(cardId << 1 >> 17, cardId);
            }
            if (tryGetCardPool(cardPoolRef, out var pool))
            {
                // The original negative id is searched for in the redirected pool.
                return pool.cardDefineList.Find(d => d.id == cardId);
            }
            return null;
        }

        public CardDefine getLocalCardDefine(long cardPoolId, int id)
        {
            ICardPoolReference cardPoolRef = game.card.getLocalCardPoolReference(cardPoolId);
            return getCardDefine(cardPoolRef, id);
        }

        public CardDefine getLocalCardDefine(DefineReference defRef)
        {
            if (defRef == null)
                return null;
            return getLocalCardDefine(defRef.cardPoolId, defRef.defineId);
        }


        /// <summary>
        /// Only local pools are searched, and a null filter returns every definition. Results
        /// follow the dictionary's enumeration order.
        /// </summary>
        public CardDefine[] GetCardDefines(Func<CardDefine, bool> filter = null)
        {
            List<CardDefine> cards = new List<CardDefine>();
            foreach (var pool in _localCardPoolDict.Values)
            {
                cards.AddRange(filter == null ? pool.cardDefineList : pool.cardDefineList.Where(c => filter(c)));
            }
            return cards.ToArray();
        }

        /// <summary>
        /// Returns null when the pool cannot be resolved. ToDictionary throws ArgumentException if
        /// two definitions in the pool share an id.
        /// </summary>
        public Dictionary<int, CardDefine> getCardDefines(ICardPoolReference cardPoolRef)
        {
            if (tryGetCardPool(cardPoolRef, out var pool))
            {
                return pool.cardDefineList.ToDictionary(c => c.id);
            }
            return null;
        }


        /// <summary>
        /// Like GetCardDefines, but cached pools are searched as well, after the local ones. A card
        /// present in both sets of pools appears twice.
        /// </summary>
        public CardDefine[] findCardDefines(Predicate<CardDefine> filter = null)
        {
            List<CardDefine> cards = new List<CardDefine>();
            foreach (var pool in _localCardPoolDict.Values)
            {
                cards.AddRange(filter != null ? pool.cardDefineList.Where(c => filter(c)) : pool.cardDefineList);
            }
            foreach (var pool in _cachedCardPoolDict.Values)
            {
                cards.AddRange(filter != null ? pool.cardDefineList.Where(c => filter(c)) : pool.cardDefineList);
            }
            return cards.ToArray();
        }

        /// <summary>
        /// 尝试获取标签的翻译
        /// </summary>
        /// <param name="tag"></param>
        /// <param name="text"></param>
        /// <returns></returns>
        public bool tryGetTranslatedTag(string tag, out string text)
        {
            // _cardTagNames maps a tag to a translation key, and that key is translated on each
            // call. A null tag or an unmapped tag returns false with text set to null.
            if (tag != null && _cardTagNames.TryGetValue(tag, out string textKey))
            {
                text = game.lang._(textKey);
                return true;
            }
            text = null;
            return false;
        }

        /// <summary>
        /// 获取一个卡池标签的显示名称
        /// </summary>
        /// <returns></returns>
        public string getCardTagName(string cardTag)
        {
            // Falls back to the translated "未知标签" for unknown or null tags.
            return tryGetTranslatedTag(cardTag, out var text) ? text : game.lang._("未知标签");
        }
        
        public INodeDefiner getNodeDefiner(IEnumerable<ICardPoolReference> env)
        {
            // The lambdas capture env, so each action or event lookup is resolved lazily against
            // those pool references when the definer asks for it.
            return new THHNodeDefiner((a, n) => getActionDefineInEnv(a, env), eventRef => getEventDefineInEnv(eventRef, env, true));
        }
        public INodeDefiner getLocalNodeDefiner()
        {
            // Uses every local card pool reference as the lookup environment.
            return getNodeDefiner(getLocalCardPoolReferences());
        }
        

        /// <summary>
        /// Builds a reference to the given id in the standard pool, whose ID is STANDARD_POOL_ID
        /// (1).
        /// </summary>
        public static DefineReference getClassicCardRef(int id)
        {
            return new DefineReference(STANDARD_POOL_ID, id);
        }
    }
}
