/*
 * Manages a single-player run mode: it creates, saves, loads and deletes named save slots under
 * the persistent data folder, each pairing a run save with an optional generated card pool. A new
 * run gets a random seed; SaveData turns it into one stage seed per stage, and generateStageData
 * splits each stage seed into a boss, card rewards, gem rewards and a fight seed. Card defines are
 * read through named properties (slots, gem tags, boss stage, boss deck, inserted gems), and the
 * static helpers match slot tags to generated effects and track which gems sit in which slots.
 * SaveData is the in-memory run state, and SerializableSaveData is the flat form written to disk
 * and read back.
 */
using BJSYGameCore;
using MessagePack;
using MukioI18n;
using NGettext;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using TouhouCardEngine;
using TouhouCardEngine.Shared;
using TouhouHeartstone;
using UnityEngine;

namespace Game.PVE
{
    using Controllers;

    /// <summary>
    /// Holds the per-slot registry of generated pool infos in _pvePoolDict, which
    /// createGeneratedCardPool and loadGeneratedCardPool fill and deleteData clears.
    /// </summary>
    public class PVEManager : Manager
    {
        #region record
        /// <summary>
        /// Translated at runtime through main.lang._ when the starting character is built.
        /// </summary>
        [TranslateMsg("PVE模式人物描述-帕秋莉")]
        private const string PVE_PATCHOULI_DESC = "操纵元素之力的魔法使，使用大量的法术向敌人倾泻火力或进行防御。\n通过元素融合还可将法术进行升级，产生更加强大的力量。";

        /// <summary>
        /// Used as the "SOURCE" pool name and as the lookup key into each language's catalog in
        /// createGeneratedCardPool.
        /// </summary>
        [TranslateMsg("PVE生成卡池的默认名称")]
        public const string DEFAULT_GEN_POOL_NAME = "PVE生成卡池";
        #endregion
        #region inspector
        #endregion

        #region private
        private MainManager _main;
        /// <summary>
        /// Written into every save made by generateNewSaveData.
        /// </summary>
        private const int VERSION_NUMBER = 0;
        #endregion

        #region public
        public const string SAVE_FILE_EXTENSION = "dds";
        public const string DEFAULT_PVE_DATA_NAME = "default";

        /// <summary>
        /// Property keys read from and written to card defines through getProp and setProp.
        /// </summary>
        public const string CARD_PROP_SLOTS = "插槽";
        public const string CARD_PROP_GEM = "插件";
        public const string CARD_PROP_BOSS_STAGE = "Boss层数";
        public const string CARD_PROP_BOSS_DECK = "Boss套牌";
        public const string CARD_PROP_TEMPLATE_DEFINE = "模板卡牌";
        public const string CARD_PROP_INSERTED_GEMS = "插入的插件";

        #endregion

        #region Accessor  
        public MainManager main
        {
            get
            {
                // Looks the MainManager up in this object's scene on first use and caches it.
                if (!_main)
                    _main = TransformHelper.findComponentInScene<MainManager>(this.gameObject.scene);
                return _main;
            }
        }
        #endregion

        #region Unity
        #endregion

        #region Coroutine
        #endregion

        #region ReferencedByInspector
        #endregion

        #region API

        [SerializeField] private string _directory = "pve";
        [SerializeField] private string _saveFileName = "main";
        [SerializeField] private string _cardPoolFileName = "cardpool";
        [SerializeField] private string _generatedTexturesPath = "Textures";
        [SerializeField] private string _generatedSoundsPath = "Sounds";

        public string directory => _directory;

        public string getCardPoolFileDirectory()
        {
            // Root folder under persistentDataPath that holds one subfolder per save slot.
            return Path.Combine(UnityEngine.Application.persistentDataPath, _directory);
        }

        private string getSaveDataDirectory(string dataName)
        {
            return Path.Combine(UnityEngine.Application.persistentDataPath, _directory, dataName);
        }

        private string getPersistentSavePath(string dataName)
        {
            // Relative path (no persistentDataPath prefix) handed to main.fileManager, e.g.
            // dataName "default" gives pve/default/main.dds.
            return Path.Combine(_directory, dataName, _saveFileName + '.' + SAVE_FILE_EXTENSION);
        }

        private string getCardPoolFilePath(string dataName)
        {
            // Absolute path of the slot's card pool file, placed in the same slot folder as the
            // save file.
            return Path.Combine(getCardPoolFileDirectory(), dataName, _cardPoolFileName + "." + main.card.cardPoolFilePostfix);
        }

        /// <summary>
        /// 删除存档
        /// </summary>
        /// <param name="dataName"></param>
        public void deleteData(string dataName)
        {
            // Nothing is removed when the slot folder does not exist, even if a pool for that name
            // is registered in memory.
            if (!hasData(dataName))
                return;

            // The pool is unregistered from the card manager and the local registry before its
            // files are removed.
            if(_pvePoolDict.TryGetValue(dataName, out var info))
            {
                main.card.removeCardPool(info);
                _pvePoolDict.Remove(dataName);
            }
            // Recursive delete: the save file, pool file and the generated texture and sound
            // folders all go.
            Directory.Delete(getSaveDataDirectory(dataName), true);
        }

        /// <summary>
        /// 存档是否已存在
        /// </summary>
        /// <param name="dataName"></param>
        /// <returns></returns>
        public bool hasData(string dataName)
        {
            // A slot counts as present when its folder exists, whether or not the save file inside
            // it does.
            return Directory.Exists(getSaveDataDirectory(dataName));
        }

        /// <summary>
        /// 生成存档
        /// </summary>
        /// <param name="character"></param>
        /// <returns></returns>
        public async Task<SaveData> generateNewSaveData(PVECharacter character)
        {
            byte[] buffer = new byte[4];
            // Four bytes from a cryptographic generator give the run's seed, which can be any int,
            // negative included.
            RandomNumberGenerator.Create().GetBytes(buffer);
            int seed = BitConverter.ToInt32(buffer, 0);

            var character_define = character.getCharacter();
            // 确保卡池是存在的
            var cur_card_pool = main.card.getLocalCardPoolReference(character_define.cardPoolId);
            // Loads the character's card pool before the save is built, so its cards can be
            // resolved afterwards.
            await main.card.getOrLoadCardPool(cur_card_pool);

            var character_deck = character.deck;

            var save_data = new SaveData()
            {
                initSeed = seed,
                deck = character_deck,
                plugins = new List<CardGem>(),
                currentStage = 1,
                version = VERSION_NUMBER
            };
            // Required: init creates runRNG and draws the first stageSeed; without it advanceStage
            // and serialization would meet a null runRNG.
            save_data.init();

            return save_data;
        }

        /// <summary>
        /// 保存存档
        /// </summary>
        /// <param name="dataName"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public async Task saveData(string dataName, SaveData data)
        {
            var serialize_data = new SerializableSaveData(data);

            var path = getPersistentSavePath(dataName);
            // The save is written as JSON bytes via JsonHelper, replacing any earlier file at the
            // same path.
            await main.fileManager.savePersistentFile(path, JsonHelper.toBytes(serialize_data));
        }

        /// <summary>
        /// 加载存档
        /// </summary>
        /// <param name="dataName"></param>
        /// <returns></returns>
        public async Task<SaveData> loadData(string dataName)
        {
            // Returns null for a missing slot instead of trying to read the file.
            if (!hasData(dataName))
                return null;

            var path = getPersistentSavePath(dataName);
            // Reads the bytes, deserializes them and converts them back into a SaveData.
            return JsonHelper.fromBytes<SerializableSaveData>(await main.fileManager.readPersistentBinaryFile(path)).ToSaveData();
        }

        /// <summary>
        /// 创建生成的卡池
        /// </summary>
        /// <param name="dataName"></param>
        /// <param name="info"></param>
        /// <param name="pool"></param>
        public void createGeneratedCardPool(string dataName, out CardPoolInfo info, out CardPool pool)
        {
            // The new pool depends on local pools 1 and 2 as templates, so their cards can be
            // referenced from it.
            main.card.createCardPool(out info, out pool);

            // 设定模板卡池
            info.dependencyRefs = new CardPoolReference[]
            {
                main.card.getLocalCardPoolInfo(1L).ToReference(),
                main.card.getLocalCardPoolInfo(2L).ToReference()
            };

            info.texturesDir = _generatedTexturesPath;
            info.soundsDir = _generatedSoundsPath;

            // The "SOURCE" entry keeps the untranslated name; the loop below adds one translated
            // name per language the language manager lists.
            main.card.setCardPoolName(info, "SOURCE", DEFAULT_GEN_POOL_NAME);

            foreach (var lang_name in main.lang.getLanguages())
            {
                var catalog = main.lang.i18n.GetCatalog(new CultureInfo(lang_name));
                main.card.setCardPoolName(info, lang_name, catalog.GetString(DEFAULT_GEN_POOL_NAME));
            }

            // Dictionary.Add throws if dataName is already registered, so a slot gets a pool only
            // once unless deleteData runs first.
            _pvePoolDict.Add(dataName, info);
        }


        /// <summary>
        /// 保存已生成的卡池
        /// </summary>
        /// <param name="dataName"></param>
        /// <returns></returns>
        public async Task<bool> saveGeneratedCardPool(string dataName)
        {
            // Gets the info from the registry or, failing that, from disk, and then saves it.
            var info = (await loadGeneratedCardPool(dataName)).info;
            return await saveGeneratedCardPool(dataName, info);
        }

        /// <summary>
        /// 保存已生成的卡池
        /// </summary>
        /// <param name="dataName"></param>
        /// <param name="info"></param>
        /// <returns></returns>
        public async Task<bool> saveGeneratedCardPool(string dataName, CardPoolInfo info)
        {
            var cm = main.card;
            var path = getCardPoolFilePath(dataName);
            return await cm.saveCardPool(info, path);
        }


        /// <summary>
        /// 保存已生成的卡池（刚创建时使用）
        /// </summary>
        /// <param name="dataName"></param>
        /// <param name="pool"></param>
        /// <returns></returns>
        public async Task<bool> saveGeneratedCardPool(string dataName, CardPoolInfo info, CardPool pool)
        {
            var cm = main.card;
            var path = getCardPoolFilePath(dataName);

            var dir = Path.GetDirectoryName(path);
            // Creates the texture and sound folders next to the pool file before saving, matching
            // the texturesDir and soundsDir set in createGeneratedCardPool.
            Directory.CreateDirectory(Path.Combine(dir, _generatedTexturesPath));
            Directory.CreateDirectory(Path.Combine(dir, _generatedSoundsPath));

            return await cm.saveCardPool(info, pool, path);
        }

        /// <summary>
        /// 加载已生成的卡池
        /// </summary>
        /// <param name="dataName"></param>
        /// <returns></returns>
        public async Task<(CardPoolInfo info, CardPool pool)> loadGeneratedCardPool(string dataName)
        {
            // A registered slot is resolved through the card manager's cache; otherwise the pool
            // file is read from disk and registered.
            if(_pvePoolDict.TryGetValue(dataName, out var info))
            {
                return await main.card.getOrLoadCardPool(info);
            } 
            else
            {
                var path = getCardPoolFilePath(dataName);
                var (loaded_info, pool) = await main.card.loadLocalCardPool(path, false);
                // Caches the loaded info, so later calls and getGeneratedCardPool find it without
                // reading the file again.
                _pvePoolDict.Add(dataName, loaded_info);

                return (loaded_info, pool);
            }
        }

        /// <summary>
        /// 获取已生成的卡池
        /// </summary>
        /// <param name="dataName"></param>
        /// <returns></returns>
        public async Task<(CardPoolInfo info, CardPool pool)> getGeneratedCardPool(string dataName)
        {
            // Looks only at pools already registered; it never reads disk and gives (null, null)
            // for an unknown slot.
            if (_pvePoolDict.TryGetValue(dataName, out var info))
            {
                return await main.card.getOrLoadCardPool(info);
            } 
            else
            {
                return (null, null);
            }
        }

        /// <summary>
        /// 获取或加载PVE卡池
        /// </summary>
        /// <returns></returns>
        public async Task<(CardPoolInfo info, CardPool pool)> getOrLoadPVECardPool()
        {
            // The mode's own card pool is local pool 2, the same one createGeneratedCardPool uses
            // as a template.
            var cardPoolRef = main.card.getLocalCardPoolReference(2L);
            return await main.card.getOrLoadCardPool(cardPoolRef);
        }

        /// <summary>
        /// Maps save slot names to their generated pool info; kept only in memory for the lifetime
        /// of this manager.
        /// </summary>
        private Dictionary<string, CardPoolInfo> _pvePoolDict = new Dictionary<string, CardPoolInfo>();

        /// <summary>
        /// 获取角色列表
        /// </summary>
        /// <returns></returns>
        public async Task<PVECharacter[]> getStartingCharacterList()
        {
            List<PVECharacter> characterList = new List<PVECharacter>();

            // Builds the single starting character's deck from fixed classic card references.
            var deck1 = new Deck();
            deck1.masterCardRef = CardManager.getClassicCardRef(139);
            deck1.addCard(CardManager.getClassicCardRef(-2147418104));
            deck1.addCard(CardManager.getClassicCardRef(-2147418101));
            deck1.addCard(CardManager.getClassicCardRef(-2147418109));
            deck1.addCard(CardManager.getClassicCardRef(-2147418090));
            deck1.addCard(CardManager.getClassicCardRef(-2147418111));
            deck1.addCard(CardManager.getClassicCardRef(-2147418110));
            deck1.addCard(CardManager.getClassicCardRef(-2147418107));
            deck1.addCard(CardManager.getClassicCardRef(-2147418108));
            deck1.addCard(CardManager.getClassicCardRef(-2147418096));
            deck1.addCard(CardManager.getClassicCardRef(-2147418091));

            var (info, pool) = await getOrLoadPVECardPool();
            if(pool != null)
            {
                // Adds the first slot-bearing define found in the pool, if any, so the starting
                // deck holds one card that can take gems.
                var slot_template = pool.cardDefineList.FirstOrDefault(d => cardDefineHasSlots(d));
                if(slot_template != null)
                    deck1.addCard(new DefineReference(slot_template.cardPoolId, slot_template.id));
            }

            characterList.Add(new PVECharacter()
            {
                deck = deck1,
                description = main.lang._(PVE_PATCHOULI_DESC)
            });

            // Always returns an array of exactly one character.
            return characterList.ToArray();
        }

        /// <summary>
        /// 生成阶段数据（Boss人物，卡牌奖励，插件奖励）
        /// </summary>
        /// <param name="stage"></param>
        /// <param name="stageSeed"></param>
        /// <returns></returns>
        public async Task<StageData> generateStageData(int stage, int stageSeed)
        {
            // The four rng.next() calls are made in property order, so each part always receives
            // the same draw position; reordering them changes which seed each part gets.
            var rng = new RNG(stageSeed);

            var stage_data = new StageData()
            {
                boss = await generateNextBoss(stage, rng.next()),
                cardRewards = generateCardRewards(rng.next()),
                pluginRewards = await generatePluginRewards(rng.next()),
                fightSeed = rng.next()
            };
            return stage_data;
        }

        private async Task<PVECharacter> generateNextBoss(int stage, int seed)
        {
            var cardPool = (await getOrLoadPVECardPool()).pool;
            var rng = new RNG(seed);

            // Candidates are defines whose boss-stage property equals the requested stage.
            var charaters = cardPool.cardDefineList.Where(d => d.getProp<int>(CARD_PROP_BOSS_STAGE) == stage);

            var define = charaters.random(rng);
            // When no define matches, a fallback boss with a fixed master card and an empty deck
            // is returned, so a stage always has a boss.
            if(define == null)
            {
                return new PVECharacter()
                {
                    description = "占位符",
                    deck = new Deck(CardManager.getClassicCardRef(142), new DefineReference[] { }),
                };
            }

            // The chosen define becomes the boss's master card, and its boss-deck property
            // supplies the cards.
            var boss_deck = new Deck(
                        define.getDefineRef(),
                        define.getProp<DefineReference[]>(CARD_PROP_BOSS_DECK)
                   );
            return new PVECharacter()
            {
                description = "占位符",
                deck = boss_deck,
            };
        }

        private async Task<DefineReference[]> generatePluginRewards(int seed)
        {
            var cardPool = (await getOrLoadPVECardPool()).pool;

            if (cardPool != null)
            {
                var rng = new RNG(seed);
                // Asks randomTake for two defines from those carrying the gem property and returns
                // them as references.
                return cardPool.cardDefineList.Where(d => cardDefineIsGem(d)).randomTake(rng, 2).Select(d => new DefineReference(d.cardPoolId, d.id)).ToArray();
            }
            else
                return Array.Empty<DefineReference>();
        }

        private DefineReference[][] generateCardRewards(int seed)
        {
            // Fixed list of seventeen classic card references that card rewards are drawn from.
            var pool = new List<DefineReference>()
            {
                    CardManager.getClassicCardRef(-2147418104),
                    CardManager.getClassicCardRef(-2147418101),
                    CardManager.getClassicCardRef(-2147418109),
                    CardManager.getClassicCardRef(-2147418090),
                    CardManager.getClassicCardRef(-2147418111),
                    CardManager.getClassicCardRef(-2147418096),
                    CardManager.getClassicCardRef(-2147418077),
                    CardManager.getClassicCardRef(-2147418081),
                    CardManager.getClassicCardRef(-2147418110),
                    CardManager.getClassicCardRef(-2147418106),
                    CardManager.getClassicCardRef(-2147418108),
                    CardManager.getClassicCardRef(-2147418107),
                    CardManager.getClassicCardRef(-2147418105),
                    CardManager.getClassicCardRef(-2147418094),
                    CardManager.getClassicCardRef(-2147418091),
                    CardManager.getClassicCardRef(-2147418093),
                    CardManager.getClassicCardRef(-2147418092),
            };

            var rng = new RNG(seed);
            // Wraps one draw of three cards in an outer array, so the caller receives a single
            // reward group.
            var reward = new[] { pool.randomTake(rng, 3).ToArray() };
            return reward;
        }

        #endregion

        #region conditions

        public static GeneratedEffect getSlotEffect(CardDefine define, string slotTagStr)
        {
            // Slot tag strings are comma separated, e.g. "servant,active,target" gives three tags.
            var slotTags = slotTagStr.Split(",");
            return getSlotEffect(define, slotTags);
        }

        public static GeneratedEffect getSlotEffect(CardDefine define, string[] tags)
        {
            // 此方法目的是从生成效果实例列表中找到第一个满足插孔标签条件的效果

            var generatedeEffects = define.getGeneratedEffects();

            // Returns null when no generated effect of the define passes the slot check.
            var effect = generatedeEffects.FirstOrDefault(e => isValidEffectForSlot(define, tags, e));

            return effect;
        }

        public static bool isValidEffectForSlot(CardDefine define, string[] slotTags, GeneratedEffect effect)
        {
            // 检查效果能否用于对应的插孔
            // 插孔的类型由插孔标签（插槽属性值）决定


            // 标签列表中有“servant”就表示插孔要求仆从卡
            // “spell”表示要求法术卡
            if (slotTags.Contains("servant"))
            {
                // "servant" is checked before "spell", so a slot listing both only requires a
                // servant define.
                if (!define.isServant())
                    return false;
            }
            else if (slotTags.Contains("spell"))
            {
                if (!define.isSpell())
                    return false;
            }

            // The effect kinds are checked in the order active, passive, aura, and only the first
            // one listed applies; a slot with none of them accepts any effect kind.
            if (slotTags.Contains("active"))
            {
                // 标签列表中有“active”就表示要求主动效果
                if (!(effect is GeneratedActiveEffect))
                    return false;

                // Example: tags ["active","condition"] accept only active effects that carry the
                // "played" tag.
                if (slotTags.Contains("condition") && !effect.hasTag("played"))
                    return false;

                if (slotTags.Contains("target_servant"))
                {
                    // 目标都是仆从
                    if ((effect as GeneratedActiveEffect).targetCheckers == null || 
                        !(effect as GeneratedActiveEffect).targetCheckers.All(tc => tc.targetType == "Servant"))
                        return false;
                }
                else if (slotTags.Contains("target"))
                {
                    if ((effect as GeneratedActiveEffect).targetCheckers == null)
                        return false;
                }
            }
            else if (slotTags.Contains("passive"))
            {
                // 标签列表中有“passive”就表示要求被动效果
                if (!(effect is GeneratedPassiveEffect))
                    return false;

                // "action" requires the passive effect to carry the "lastword" tag.
                if (slotTags.Contains("action") && !effect.hasTag("lastword"))
                    return false;
            }
            else if (slotTags.Contains("aura"))
            {
                // 标签列表中有“aura”就表示要求光环效果
                if (!(effect is GeneratedAura))
                    return false;
            }

            // Reached when every requirement in the tags is met, or when the tags impose none.
            return true;
        }

        #endregion

        #region plugin
        public static CardGemSlotGroup[] getCardDefineSlots(SaveData saveData, CardDefine define)
        {
            // Slot tags are one string per slot, in slot order; the slot's index in this array is
            // its identity.
            var slotTags = define.getProp<string[]>(CARD_PROP_SLOTS);

            if (slotTags == null)
                return null;

            // 按插孔对应的效果分组
            var slotGroupsByEffect = slotTags.Select((tagStr, index) => (index, tagStr)).GroupBy(p => getSlotEffect(define, p.tagStr));
            var effects = define.getGeneratedEffects();

            var slotGroups = new List<CardGemSlotGroup>();
            var insertedGems = getCardDefineInsertedGems(saveData, define);

            foreach (var group in slotGroupsByEffect)
            {
                var slotCount = group.Count();
                var effect = group.Key;
                // Stores the effect's index in the define's effect list; a group whose slots
                // matched no effect has a null key and gets -1.
                var slotGroup = new CardGemSlotGroup(Array.IndexOf(effects, effect), slotCount);

                for (int i = 0; i < slotCount; i++)
                {
                    // index is the slot's position in the whole slot list, while i is its position
                    // inside this group.
                    var (index, tagStr) = group.ElementAt(i);

                    var tags = tagStr.Split(',');
                    var slot = new CardGemSlot(index, tags);

                    // 已镶嵌的插件
                    var gem = insertedGems[index];
                    if(gem != null)
                    {
                        slot.setGem(gem);
                    }

                    slotGroup.setSlotAt(i, slot);
                }

                slotGroups.Add(slotGroup);
            }

            return slotGroups.ToArray();
        }

        public static CardGem[] getCardDefineInsertedGems(SaveData data, CardDefine define)
        {
            // May also write the inserted-gem property to the define when it is missing or the
            // wrong length.
            var ids = getOrCreateCardDefineInsertedGemProp(define);
            if (ids == null)
                return null;

            // Each stored id is resolved against the save's gems; an id of 0 or an id with no gem
            // gives null at that position.
            return ids.Select(id => data.plugins.FirstOrDefault(p => p.id == id)).ToArray();
        }

        public static void setCardDefineInsertedGem(CardDefine define, int index, CardGem gem)
        {
            var ids = getOrCreateCardDefineInsertedGemProp(define);
            if (ids == null)
                return;

            // A null gem clears the slot by storing 0; index must be below the slot count or the
            // array write throws.
            ids[index] = gem?.id ?? 0;
        }

        public CardGem createGemByDefineReference(SaveData saveData, DefineReference defRef)
        {
            // Resolves the reference through the local pool with the given id, then creates a gem
            // from that define.
            var cardPoolRef = main.card.getLocalCardPoolReference(defRef.cardPoolId);
            return createGemByCardDefine(saveData, main.card.getCardDefine(cardPoolRef, defRef.defineId));
        }

        public static CardGem createGemByCardDefine(SaveData saveData, CardDefine define)
        {
            // Defines without the gem property make no gem and leave the id counter untouched.
            var gemProp = define.getProp<string>(CARD_PROP_GEM);
            if (gemProp == null)
                return null;

            // Post-increment: with gemId at 1 the gem gets id 1 and the counter moves to 2; the
            // gem is not added to saveData.plugins here.
            var plugin = new CardGem(saveData.gemId++, define.getDefineRef());
            // The comma-separated gem property becomes the gem's tags.
            var tags = gemProp.Split(',');
            plugin.setTags(tags);

            return plugin;
        }

        public static bool cardDefineIsGem(CardDefine define)
        {
            var property = define.getProp<string>(CARD_PROP_GEM);
            return property != null;
        }

        public static bool cardDefineHasSlots(CardDefine define)
        {
            var property = define.getProp<string[]>(CARD_PROP_SLOTS);
            return property != null;
        }

        private static int[] getOrCreateCardDefineInsertedGemProp(CardDefine define)
        {
            var slotTags = define.getProp<string[]>(CARD_PROP_SLOTS);
            // Defines without slots have no inserted-gem array, and the callers above then return
            // null or do nothing.
            if (slotTags == null)
                return null;

            var property = define.getProp<int[]>(CARD_PROP_INSERTED_GEMS);
            if (property == null)
            {
                // The inserted-gem array is kept as long as the slot list; a shorter one is
                // extended with zeros, and a longer one is truncated.
                property = new int[slotTags.Length];
                define.setProp(CARD_PROP_INSERTED_GEMS, property);
            } 
            else if(property.Length !=  slotTags.Length)
            {
                // Example: three slots with a stored [5, 0] becomes [5, 0, 0].
                var new_ids = new int[slotTags.Length];
                Array.Copy(property, new_ids, Math.Min(property.Length, new_ids.Length));
                property = new_ids;

                define.setProp(CARD_PROP_INSERTED_GEMS, property);
            }

            return property;
        }

        #endregion

    }

    /// <summary>
    /// In-memory run state: seeds, current stage, deck, owned gems and which of them are in use.
    /// </summary>
    public class SaveData
    {
        public int version;

        public int initSeed;
        /// <summary>
        /// Produces one stage seed per stage, in order, starting from initSeed.
        /// </summary>
        public RNG runRNG;

        public int stageSeed;
        public int currentStage;

        /// <summary>
        /// Next id handed out by createGemByCardDefine; starting at 1 keeps 0 free to mean an empty
        /// slot.
        /// </summary>
        public int gemId = 1;
        public List<CardGem> plugins;
        /// <summary>
        /// Ids of gems currently placed in slots; getInventoryGems leaves these out.
        /// </summary>
        public List<int> usedGems = new List<int>();

        public PVEStageState stageState;
        public Deck deck;

        public void init()
        {
            // Must run before advanceStage, which draws from runRNG.
            runRNG = new RNG(initSeed);
            newStageSeed();
        }

        public void advanceStage()
        {
            currentStage++;
            // The stage number and the next seed move forward together, so stage n always uses the
            // n-th draw of runRNG.
            newStageSeed();
        }

        public CardGem getGem(int gemId)
        {
            // Returns null when no owned gem has this id.
            return plugins.FirstOrDefault(p => p.id == gemId);
        }

        public CardGem[] getInventoryGems()
        {
            return plugins.Where(p => !usedGems.Contains(p.id)).ToArray();
        }

        /// <summary>
        /// No duplicate check; adding an id twice needs two removals to free it.
        /// </summary>
        public void addUsedGem(int id)
        {
            usedGems.Add(id);
        }

        public bool removeUsedGem(int id)
        {
            // List.Remove drops only the first match and returns false if the id is absent.
            return usedGems.Remove(id);
        }

        private void newStageSeed()
        {
            stageSeed = runRNG.next();
        }
    }

    /// <summary>
    /// Flat save form with fixed MessagePack keys 0–9; the enum stage state is stored as an int.
    /// </summary>
    [Serializable]
    [MessagePackObject]
    public class SerializableSaveData
    {
        [Key(0)] public int version;
        [Key(1)] public int initSeed;
        [Key(2)] public SerializableRNG runRNG;
        [Key(3)] public int stageSeed;
        [Key(4)] public int currentStage;
        [Key(5)] public int stageState;
        [Key(6)] public int gemId;

        [Key(7)] public DefineReference[] deck;
        [Key(8)] public SerializableCardGem[] plugins;
        [Key(9)] public int[] usedGems;

        /// <summary>
        /// Lets a deserializer create an empty instance before it fills the fields.
        /// </summary>
        public SerializableSaveData()
        {
        }

        public SerializableSaveData(SaveData data)
        {
            this.version = data.version;
            this.initSeed = data.initSeed;
            this.runRNG = new SerializableRNG(data.runRNG);
            this.stageSeed = data.stageSeed;
            this.currentStage = data.currentStage;
            this.stageState = (int)data.stageState;
            this.gemId = data.gemId;
            this.deck = data.deck.toDefRefArray(true);
            // A null gem list is saved as an empty array.
            this.plugins = data.plugins?.Select(p => new SerializableCardGem(p))?.ToArray() ?? new SerializableCardGem[] { };
            this.usedGems = data.usedGems.ToArray();
        }

        public SaveData ToSaveData()
        {
            return new SaveData()
            {
                version = version,
                initSeed = initSeed,
                runRNG = runRNG.toRNG(),
                stageSeed = stageSeed,
                currentStage = currentStage,
                stageState = (PVEStageState)stageState,
                deck = new Deck(deck),
                gemId = gemId,
                plugins = plugins.Select(p => p.toGem()).ToList(),
                usedGems = usedGems.ToList()
            };
        }
    }

    /// <summary>
    /// Everything generateStageData draws for one stage, including the seed for the stage's fight.
    /// </summary>
    public class StageData
    {
        public int fightSeed;

        public DefineReference[][] cardRewards;
        public DefineReference[] pluginRewards;

        public PVECharacter boss;
    }
}
