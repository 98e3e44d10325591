/*
 * Handles a card pool's external resources: registering built-in keywords, keeping a path-keyed
 * cache of loaded Sprites and AudioClips, resolving a pool-relative path to a full path, loading
 * and parsing bytes, and importing sounds. loadResource and the sound picker fill
 * _externalResourcesCacheDict, and saveExternalResources later writes the cached items used by the
 * pool into the pool's resource directory under hash-based file names, then re-keys the cache by
 * the new paths. Resolution picks one of three sources: a streaming-assets path marked with the
 * "sa:" prefix, a Resources path loaded through Resources.Load, or a file on disk. Rule-logic
 * helpers create, add and look up the pool's generated rule logics by integer id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BJSYGameCore;
using Controllers;
using SFB;
using TouhouCardEngine;
using TouhouCardEngine.Shared;
using TouhouHeartstone;
using UI;
using UI.MessageBoxPage;
using UI.PageControllers;
using UI.WorkshopPage;
using UnityEngine;
using UnityEngine.Networking;
using Button = UnityEngine.UI.Button;
using Object = UnityEngine.Object;

namespace Game
{
    public partial class CardManager
    {
        private void loadBuiltinKeywords()
        {
            // Registers each built-in keyword with its id, display name and description key. Only
            // spellDamage and damageReduce pass typeof(int), so they are the keywords that carry a
            // number.
            addKeywordInfo("taunt", "守卫", KEYWORD_DESC_TAUNT);
            addKeywordInfo("charge", "先攻", KEYWORD_DESC_CHARGE);
            addKeywordInfo("rush", "速攻", KEYWORD_DESC_RUSH);
            addKeywordInfo("shield", "护盾", KEYWORD_DESC_SHIELD);
            addKeywordInfo("stealth", "隐匿", KEYWORD_DESC_STEALTH);
            addKeywordInfo("permanentStealth", "永久隐匿", KEYWORD_DESC_PERMANENTSTEALTH);
            addKeywordInfo("drain", "吸血", KEYWORD_DESC_DRAIN);
            addKeywordInfo("poisonous", "致命", KEYWORD_DESC_POISONOUS);
            addKeywordInfo("elusive", "魔免", KEYWORD_DESC_ELUSIVE);
            addKeywordInfo("unique", "唯一", KEYWORD_DESC_UNIQUE);
            addKeywordInfo("autocast", "自动施放", KEYWORD_DESC_AUTOCAST);
            addKeywordInfo("cantattack", "无法攻击", KEYWORD_DESC_CANTATTACK);
            addKeywordInfo("windfury", "双击", KEYWORD_DESC_WINDFURY);
            addKeywordInfo("immunity", "无敌", KEYWORD_DESC_IMMUNITY);
            addKeywordInfo("mission", "委托", KEYWORD_DESC_MISSION);
            addKeywordInfo("permanentFrozen", "永久禁锢", KEYWORD_DESC_PERMANENT_FROZEN);
            addKeywordInfo("unplayable", "无法使用", KEYWORD_DESC_UNPLAYABLE);
            addKeywordInfo("illusive", "幻象", KEYWORD_DESC_ILLUSIVE);
            addKeywordInfo("elementalSpell", "元素法术", KEYWORD_DESC_ELEMENTAL_SPELL);
            addKeywordInfo("dowse", "寻觅", KEYWORD_DESC_DOWSE);
            addKeywordInfo("spellDamage", "法术伤害", KEYWORD_DESC_SPELL_DAMAGE, typeof(int));
            addKeywordInfo("damageReduce", "减伤", KEYWORD_DESC_DAMAGE_REDUCE, typeof(int));
            addKeywordInfo("battleCry", "宣言", KEYWORD_DESC_BATTLECRY);
            addKeywordInfo("deathRattle", "遗言", KEYWORD_DESC_DEATHRATTLE);
            addKeywordInfo("trap", "陷阱", KEYWORD_DESC_TRAP);
            // charged/preheat share one description, and shackle/frozen share another.
            addKeywordInfo("charged", "蓄力", KEYWORD_DESC_CAN_BE_CHARGED);
            addKeywordInfo("combo", "连击", KEYWORD_DESC_COMBO);
            addKeywordInfo("timestop", "时间停止", KEYWORD_DESC_TIMESTOP);
            addKeywordInfo("shackle", "禁锢", KEYWORD_DESC_FROZEN);
            addKeywordInfo("seal", "封印", KEYWORD_DESC_SEAL);
            addKeywordInfo("faithduel", "信仰对决", KEYWORD_DESC_FAITHDUEL);
            addKeywordInfo("vanish", "消失", KEYWORD_DESC_VANISH);
            addKeywordInfo("frozen", "被禁锢", KEYWORD_DESC_FROZEN);
            addKeywordInfo("preheat", "可蓄力", KEYWORD_DESC_CAN_BE_CHARGED);
            
        }
        
        public void addResourceToCache<T>(string path, T t) where T : UnityEngine.Object
        {
            // The indexer overwrites any entry already stored under the same path, and it also
            // stores null values.
            _externalResourcesCacheDict[path] = t;
        }

        public T getResourceFromCache<T>(string path) where T : UnityEngine.Object
        {
            // Returns null both when the path is missing and when the cached object is not a T,
            // including a cached null.
            if (_externalResourcesCacheDict.TryGetValue(path, out var loadedRes))
            {
                if (loadedRes is T t)
                {
                    return t;
                }
            }

            return null;
        }

        public string getResourcePath<T>(T res) where T : UnityEngine.Object
        {
            // Reverse lookup that scans the whole cache and returns the first key whose object is
            // the same reference; it returns null if the object was never cached.
            foreach (var (cachePath, r) in _externalResourcesCacheDict)
            {
                if (ReferenceEquals(r, res))
                {
                    return cachePath;
                }
            }

            return null;
        }

        public static bool isHashNamedResource(string imagePath)
        {
            // 获取imagePath中的图片文件名，判断其是不是md5String，因为加载自定义图片的时候，
            // 会先将其进行压缩然后保存，然后将其md5callback加载进来。因此可以通过此方式来判断，资源图片路径是否已用md5名字保存过了。
            if (Path.GetFileNameWithoutExtension(imagePath).Length == 64)
            {
                // The length test is on the file name without extension. The hex test is on the
                // first 32 characters of imagePath as passed. For a bare name made of 64 hex
                // characters plus ".png", both tests pass.
                var md5 = imagePath.Substring(0, 32);
                return md5.All(Uri.IsHexDigit);
            }

            return false;
        }

        public bool isResourceExists(ICardPoolReference poolRef, ResourceType type, string relativePath)
        {
            // An empty path means no resource rather than the pool's resource directory itself.
            if (string.IsNullOrEmpty(relativePath))
                return false;
            var path = getFullResourcePath(poolRef, type, relativePath);
            // Streaming-assets paths are checked through the streaming file API with the prefix
            // stripped; all other paths go to the plain file check.
            if (PathExtensions.isStreamingAssetsPath(path, out var relativeSAPath))
            {
                return game.fileManager.isStreamingBinaryFileExist(relativeSAPath);
            }
            else
            {
                return game.fileManager.isFileExist(path);
            }
        }

        public T parseResource<T>(ResourceType resourceType, byte[] data) where T : UnityEngine.Object
        {
            // Empty or missing data gives null before any decoding is tried.
            if (data == null || data.Length == 0) return null;
            switch (resourceType)
            {
                case ResourceType.Texture:
                    // The `as T` cast gives null when T does not match the type created, for
                    // example a texture asked for as an AudioClip.
                    return createSprite(data) as T;
                case ResourceType.Sound:
                    return game.seManager.Decompress(data, null) as T;
                default:
                    return null;
            }
            
        }
        
        public async Task<T> loadResource<T>(ICardPoolReference cardPoolRef, ResourceType resourceType, string relativePath, T defaultValue = null) where T : UnityEngine.Object
        {
            // A missing pool ref or an empty path returns defaultValue. A failed load later on
            // returns whatever res holds, which may be null.
            if (cardPoolRef == null)
                return defaultValue;
            if (string.IsNullOrEmpty(relativePath))
                return defaultValue;
            // 如果外部资源中有缓存，那么直接使用就行了
            var res = getResourceFromCache<T>(relativePath);
            if (res != null)
            {
                return res;
            }

            // The cache is keyed by the relative path alone, so a hit above is shared across pools
            // and skips this resolution.
            var path = getFullResourcePath(cardPoolRef, resourceType, relativePath);
            if (path == null)
            {
                return defaultValue;
            }

            // Resources paths are loaded synchronously from built-in assets. Everything else goes
            // through byte loading and parsing.
            if (PathExtensions.isResourcesPath(path, out var relativeResourcePath))
            {
                // 内置资源
                res = loadResourceAsset<T>(relativeResourcePath);
            }
            else
            {
                var data = await loadResourceBytes(resourceType, path);
                if (data != null)
                {
                    res = parseResource<T>(resourceType, data);
                }
            }

            // 缓存资源，注：这里使用原始路径进行缓存
            addResourceToCache(relativePath, res);

            return res;
        }

        // 完整路径，请使用传递进来的相对于卡池资源文件夹的相对路径后缀
        public async Task<byte[]> loadResourceBytes(ResourceType resourceType, string fullPath)
        {
            // Order of sources: the downloaded workshop cache for non-local pools, then streaming
            // assets, then disk.
            if (string.IsNullOrEmpty(fullPath))
                return null;
            
            // 优先使用之前下载到本地的创意工坊资源
            if (!isLocalCardPoolPath(fullPath))
            {
                // The workshop cache is looked up by the file name without extension. So
                // "tex/abc.png" checks the entry "abc" of that resource type.
                var fileName = Path.GetFileNameWithoutExtension(fullPath);
                if (game.cache.FileExists(resourceType, fileName))
                    return await loadCacheBytes(resourceType, fileName);
            }
            
            if (PathExtensions.isStreamingAssetsPath(fullPath, out var relativeSAPath))
            {
                // 外置资源
                return await loadStreamingAssetBytes(relativeSAPath);
            }
            
            // 外置资源
            return await loadExternalBytes(fullPath);
        }

        public async Task saveExternalResources(CardPoolInfo cardPoolInfo, CardPool cardPool)
        {
            // Cache entries that already have hash-style names count as saved and are skipped, so
            // calling this again does not save them twice.
            var cardPoolId = cardPoolInfo.cardPoolId;
            // 将卡池中使用了外部资源的图片另存到资源目录中，并修正路径，使卡池可以永久引用外部资源
            var removeResourcesPathList = new List<string>();
            // Removals and additions are collected here and applied after the loop, because
            // changing the dictionary while enumerating it would throw.
            var savedPathSpritePairList = new List<KeyValuePair<string, UnityEngine.Object>>();
            foreach (var (cachePath, resource) in _externalResourcesCacheDict)
            {
                if (isHashNamedResource(cachePath))
                    continue;
                var saveResource = resource;
                if (saveResource is null)
                {
                    Debug.LogWarning("资源" + cachePath + "为空");
                    continue;
                }

                if (saveResource is Sprite sprite)
                {
                    // 找到使用了此图片资源的地方，进行修正
                    // 1. 先在info.localResources中看
                    var infoResourcesUsedThis =
                        cardPoolInfo.localizedResources.Where(
                            res => res.getAllTranslations(true).Contains(cachePath));
                    // These LINQ queries are lazy and are re-evaluated by Count() and by the
                    // foreach loops below.
                    var resourcesUsedThis =
                        cardPool.localizedResourceList.Where(res => res.getAllTranslations(true).Contains(cachePath));
                    // 2. 再看直接使用它的卡池封面和皮肤（源语言的图片不经本地化资源）
                    var cardSkins = cardPool.cardSkinList.Where(s => s.imagePathKey == cachePath).ToArray();
                    var buffSkins = cardPool.buffSkinList.Where(s => s.imagePathKey == cachePath).ToArray();
                    // An image used by nothing of the info or the pool is left untouched in the
                    // cache and is not saved.
                    if (infoResourcesUsedThis.Count() + resourcesUsedThis.Count() + cardSkins.Length + buffSkins.Length > 0 ||
                        cardPoolInfo.imageResPathKey == cachePath)
                    {
                        // 另存图片
                        var savedPath = await saveImage(cardPoolId, sprite.texture, true, 90);
                        // The old path is dropped from the cache and the sprite is re-added under
                        // the saved file name, so later loads of the new key hit the cache.
                        removeResourcesPathList.Add(cachePath);
                        savedPathSpritePairList.Add(new KeyValuePair<string, UnityEngine.Object>(savedPath, sprite));
                        // 修正路径
                        if (cardPoolInfo.imageResPathKey == cachePath)
                        {
                            cardPoolInfo.imageResPathKey = savedPath;
                        }
                        foreach (var skin in cardSkins)
                        {
                            skin.imagePathKey = savedPath;
                        }
                        foreach (var skin in buffSkins)
                        {
                            skin.imagePathKey = savedPath;
                        }
                        // info
                        foreach (var localRes in infoResourcesUsedThis)
                        {
                            // Both the default value and every language's translation are checked,
                            // because the same image can sit in any of them.
                            if (localRes.value == cachePath)
                            {
                                localRes.value = savedPath;
                            }

                            foreach (var language in localRes.getAllLanguages())
                            {
                                if (localRes.getTranslation(language) == cachePath)
                                {
                                    localRes.setTranslation(language, savedPath);
                                }
                            }
                        }

                        // resources
                        foreach (var localRes in resourcesUsedThis)
                        {
                            if (localRes.value == cachePath)
                            {
                                localRes.value = savedPath;
                            }

                            foreach (var language in localRes.getAllLanguages())
                            {
                                if (localRes.getTranslation(language) == cachePath)
                                {
                                    localRes.setTranslation(language, savedPath);
                                }
                            }
                        }
                    }
                }else if (saveResource is AudioClip audio)
                {
                    // Sounds are only matched against card skin sound refs; localized resources
                    // and buff skins are not checked.
                    var cardSkins = cardPool.cardSkinList.Where(s=>s.getAllSoundRefs().Any(r=>r.path == cachePath));
                    if (cardSkins.Count() > 0)
                    {
                        // saveSound compresses the clip before storing it, so the saved file is
                        // the compressed form and not the file originally picked.
                        var savedPath = await saveSound(cardPoolId, audio);
                        removeResourcesPathList.Add(cachePath);
                        savedPathSpritePairList.Add(new KeyValuePair<string, UnityEngine.Object>(savedPath, audio));
                        foreach (var skin in cardSkins)
                        {
                            foreach (var soundRef in skin.getAllSoundRefs())
                            {
                                if (soundRef.path == cachePath)
                                {
                                    soundRef.path = savedPath;
                                }
                            }
                        }
                    }
                }
            }

            // The new keys are added only when missing. If a saved file name was already cached,
            // the existing entry is kept.
            foreach (var path in removeResourcesPathList)
            {
                _externalResourcesCacheDict.Remove(path);
            }

            foreach (var pair in savedPathSpritePairList)
            {
                var path = pair.Key;
                var res = pair.Value;
                if (!_externalResourcesCacheDict.ContainsKey(path))
                {
                    _externalResourcesCacheDict.Add(path, res);
                }
            }

        }

        public Task<string> saveResourceBytes(long cardPoolId, byte[] bytes, ResourceType type, string extension)
        {
            // Names the file after a hash of its content, so identical bytes map to the same file
            // name.
            var hash = calcHashString(bytes);
            return saveResourceBytes(cardPoolId, bytes, type, hash, extension);
        }
        
        /// <summary>
        /// Returns just "hash.extension", relative to the pool's resource directory, which is the
        /// form stored in pool data. The write is skipped when that file already exists, so
        /// repeated saves of the same content do not rewrite it.
        /// </summary>
        public async Task<string> saveResourceBytes(long cardPoolId, byte[] bytes, ResourceType type, string hash, string extension)
        {
            var fileName = $"{hash}.{extension}";
            var cardPoolRef = getLocalCardPoolReference(cardPoolId);
            var cardPoolInfo = getCardPoolInfo(cardPoolRef);
            var dir = getCardPoolResourceDirectory(cardPoolInfo, type);
            // The pool's resource directory comes from the local reference for cardPoolId.
            var savePath = Path.Combine(dir, fileName);
            var fileManager = game.fileManager;
            // 外部文件是否存在
            if (!fileManager.isFileExist(savePath))
            {
                await fileManager.saveFile(savePath, bytes);
                Debug.Log("另存为资源" + fileName + "成功");
            }

            return fileName;
        }

        public string getExternalResourceDirectory(ResourceType resourceType)
        {
            // Unlike pool resources, these live directly under the persistent data path, in the
            // folder named for the resource type.
            return Path.Combine(_persistentDataPath, getResourceDirectoryName(resourceType));
        }

        public string getExternalResourcePath(ResourceType resourceType, string path)
        {
            return Path.Combine(_persistentDataPath, getResourceDirectoryName(resourceType), path);
        }

        public string getFullResourcePath(ICardPoolReference cardPoolRef, ResourceType resourceType, string relativePath)
        {
            CardPoolInfo cardPoolInfo;
            // A pool still being created is not registered yet, so its info comes from
            // _creatingCardPoolInfo.
            if (isCreatingCardPool(cardPoolRef))
            {
                cardPoolInfo = _creatingCardPoolInfo;
            }
            else
            {
                cardPoolInfo = getCardPoolInfo(cardPoolRef);
            }

            if (cardPoolInfo == null)
                return null;
            
            var cardPoolPath = game.card.getCardPoolPath(cardPoolInfo);
            // Pools shipped in streaming assets get an "sa:" path under the type folder. For
            // Texture and "a.png" the result is "sa:" + Path.Combine(textureDirName, "a.png").
            // Paths that already name streaming assets or Resources are left for the plain combine
            // below.
            if (cardPoolPath != null && PathExtensions.isStreamingAssetsPath(cardPoolPath, out _) &&
                !PathExtensions.isStreamingAssetsPath(relativePath, out _) && !PathExtensions.isResourcesPath(relativePath, out _))
            {
                return "sa:" + Path.Combine(getResourceDirectoryName(resourceType), relativePath);
            }
            
            return Path.Combine(getCardPoolResourceDirectory(cardPoolInfo, resourceType), relativePath);
        }

        public string getCardPoolResourceDirectory(CardPoolInfo cardPoolInfo, ResourceType resourceType)
        {
            var dir = getCardPoolDirectory(cardPoolInfo);
            var specifiedSpecifiedDir = getCardPoolSpecifiedResourceDir(cardPoolInfo, resourceType);
            // A directory the pool names for this type is resolved inside the pool directory.
            if (!string.IsNullOrEmpty(specifiedSpecifiedDir))
                return Path.Combine(dir, specifiedSpecifiedDir);

            // Otherwise the type's default folder sits next to the pool directory, under its
            // parent.
            return Path.Combine(Path.GetDirectoryName(dir), getResourceDirectoryName(resourceType));

        }
        
        private T loadResourceAsset<T>(string path) where T:UnityEngine.Object
        {
            return Resources.Load<T>(path);
        }
        
        private async Task<byte[]> loadStreamingAssetBytes(string path)
        {
            try
            {
                // The inner try handles only a missing file. Any other failure, including a failed
                // retry, reaches the outer catch, which logs it and returns null.
                try
                {
                    return await game.fileManager.readStreamingBinaryFile(path);
                }
                catch (FileNotFoundException)
                {
                    // 如果jpg/png格式搞混了，则自动矫正
                    if (path.EndsWith(".png"))
                    {
                        // Replace swaps every occurrence in the path, not only the extension. Only
                        // one retry with the other extension is made.
                        var newPath = path.Replace(".png", ".jpg");
                        return await game.fileManager.readStreamingBinaryFile(newPath);
                    }
                    if (path.EndsWith(".jpg"))
                    {
                        var newPath = path.Replace(".jpg", ".png");
                        return await game.fileManager.readStreamingBinaryFile(newPath);
                    }

                    throw;
                }
            }
            catch (Exception e)
            {
                Debug.LogError($"加载流文件中的资源{path}失败：{e}");
            }

            return null;
        }
        
        private async Task<byte[]> loadExternalBytes(string path)
        {
            var fileManager = game.fileManager;
            // Only a path that is already absolute and exists is read directly; anything else is
            // tried as a persistent-data path.
            if (Path.GetFullPath(path) == path && fileManager.isFileExist(path))
            {
                return await fileManager.readBinaryFile(path);
            }

            if (game.fileManager.isPersistentFileExist(path))
            {
                return await fileManager.readPersistentBinaryFile(path);
            }
            // A missing file gives null with a warning rather than an exception.
            Debug.LogWarning("未找到路径为" + path + "的资源。");
            return null;
        }

        private async Task<byte[]> loadCacheBytes(ResourceType type, string picId)
        {
            return await game.cache.ReadCache(type, picId);
        }
        
        
        private string getResourceDirectoryName(ResourceType resourceType)
        {
            switch (resourceType)
            {
                case ResourceType.CardPool:
                    return cardPoolDirName;
                case ResourceType.Sound:
                    return soundDirName;
                case ResourceType.Texture:
                    return textureDirName;
                default:
                    return null;
            }
        }
        
        private string getCardPoolSpecifiedResourceDir(CardPoolInfo cardPoolInfo, ResourceType resourceType)
        {
            // Only Texture and Sound can have a pool-specific folder; other types fall back to the
            // default layout.
            switch (resourceType)
            {
                case ResourceType.Texture:
                    return cardPoolInfo.texturesDir;
                case ResourceType.Sound:
                    return cardPoolInfo.soundsDir;
            }
            return null;
        }
        
        public GeneratedRuleGameLogic createRuleGameLogic(long cardPoolId, GameRuleLogicType type)
        {
            var ref0 = getLocalCardPoolReference(cardPoolId);
            // The new logic is not added to the pool here, so a caller must pass it to
            // addRuleLogic. Two creates without an add in between get the same id.
            if (tryGetCardPool(ref0, out var pool))
            {
                var defines = pool.ruleLogicList;
                // The id is the largest existing id plus one, and Math.Max makes it at least 1.
                // Ids 3 and 7 give 8, an empty list gives 1, and all-negative ids also give 1.
                var newId = Math.Max(0, defines.Count > 0 ? 
                    defines.Max(def => def.id) : 0) + 1;
                var newDefine = new GeneratedRuleGameLogic(type);
                newDefine.id = newId;
                return newDefine;
            }

            return null;
        }
        
        public GeneratedRuleEventLogic createRuleEventLogic(long cardPoolId, EventTriggerTime time)
        {
            var ref0 = getLocalCardPoolReference(cardPoolId);
            if (tryGetCardPool(ref0, out var pool))
            {
                var defines = pool.ruleLogicList;
                // Shares the id scheme of createRuleGameLogic because both kinds are kept in the
                // same ruleLogicList.
                var newId = Math.Max(0, defines.Count > 0 ? 
                    defines.Max(def => def.id) : 0) + 1;
                var newDefine = new GeneratedRuleEventLogic(time);
                newDefine.id = newId;
                return newDefine;
            }

            return null;
        }

        public void addRuleLogic(long cardPoolId, GeneratedRuleLogic ruleLogic)
        {
            var ref0 = getLocalCardPoolReference(cardPoolId);
            if (tryGetCardPool(ref0, out var pool))
            {
                // Nothing happens if the pool is not found, and the id is not checked for
                // duplicates.
                pool.ruleLogicList.Add(ruleLogic);
            }
        }

        public GeneratedRuleLogic getRuleLogic(ICardPoolReference poolRef, int id)
        {
            if (tryGetCardPool(poolRef, out var pool))
            {
                // Find returns the first match, or null when no logic has that id.
                return pool.ruleLogicList.Find(g => g.id == id);
            }

            return null;
        }

        public GeneratedRuleLogic getLocalRuleLogic(long poolId, int id)
        {
            var localCardPoolReference = getLocalCardPoolReference(poolId);
            return getRuleLogic(localCardPoolReference, id);
        }

        public GeneratedRuleLogic getLocalRuleLogic(DefineReference actRef)
        {
            if (actRef == null)
                return null;
            return getLocalRuleLogic(actRef.cardPoolId, actRef.defineId);
        }

        public GeneratedRuleLogic[] getRuleLogics(ICardPoolReference cardPoolRef)
        {
            if (tryGetCardPool(cardPoolRef, out var cardPool))
            {
                // Returns a copy of the list, so changes to the array do not affect the pool.
                return cardPool.ruleLogicList.ToArray();
            }

            // An unknown pool gives an empty array rather than null.
            return new GeneratedRuleLogic[0];
        }

        public GeneratedRuleLogic[] getLocalRuleLogics(long cardPoolId)
        {
            var localCardPoolReference = getLocalCardPoolReference(cardPoolId);
            return getRuleLogics(localCardPoolReference);
        }

        public GeneratedRuleLogic[] getAllRuleLogics(params ICardPoolReference[] includedCardPools)
        {
            var ret = new List<GeneratedRuleLogic>();
            // Pools that are not found add nothing, so the result may be shorter than the list of
            // pools.
            if (includedCardPools != null)
            {
                foreach (var cardPoolReference in includedCardPools)
                {
                    ret.AddRange(getRuleLogics(cardPoolReference));
                }
            }

            return ret.ToArray();
        }

        public GeneratedRuleLogic[] getAllLocalRuleLogics(params long[] includedCardPools)
        {
            // Each id is converted to a local pool reference before being collected.
            return getAllRuleLogics(includedCardPools.Select(id=>getLocalCardPoolReference(id)).ToArray());
        }
        #region 音频资源导入

        public async Task<AudioClip> selectExternalSound()
        {
            AudioClip clip = null;
            {
                clip = await selectExternalSoundForPC();
            }

            // Cancelling the picker returns null without any checks. A selected clip that fails a
            // check throws a FormatException with a localized message.
            if (clip != null)
            {
                // 检查音频时长是否小于等于限制的bgm的长度、是否空
                if (clip.length > _maxSoundDuration)
                {
                    // Durations are compared in seconds against _maxSoundDuration.
                    throw new FormatException(game.lang._(SOUND_DURATION_OUT_OF_LIMIT, _maxSoundDuration, clip.length));
                }

                if (clip.samples == 0)
                {
                    throw new FormatException(game.lang._(SOUND_EMPTY));
                }
            }

            return clip;
        }

        public Task<string> saveSound(long cardPoolId, AudioClip audio)
        {
            var bytes = game.seManager.Compress(audio);
            return saveResourceBytes(cardPoolId, bytes, ResourceType.Sound, _opusExtension);
        }

        public Task<AudioClip> loadSound(ICardPoolReference cardPoolRef, string soundPath)
        {
            return loadResource<AudioClip>(cardPoolRef, ResourceType.Sound, soundPath);
        }
        
        public bool isExternalSoundExists(string path)
        {
            return game.fileManager.isFileExist(getExternalSoundPath(path));
        }

        public string getExternalSoundDirectory()
        {
            return getExternalResourceDirectory(ResourceType.Sound);
        }

        public string getExternalSoundPath(string path)
        {
            return getExternalResourcePath(ResourceType.Sound, path);
        }

        /// <summary>
        /// 获取指定音频路径的波形图
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public async Task<UnityEngine.Sprite> getSoundWaveSprite(TouhouCardEngine.Shared.ICardPoolReference cardPoolRef, string path)
        {
            if (cardPoolRef == null)
                return null;
            
            if (string.IsNullOrEmpty(path))
                return null;
            
            // The wave sprite cache is keyed by path alone, so the same path under another pool
            // reuses the first sprite built.
            if (_soundSpriteDict.TryGetValue(path, out var waveSprite))
                return waveSprite;

            var clip = await loadSound(cardPoolRef, path);
            // Unity's bool conversion of a UnityEngine.Object is false for null and for destroyed
            // objects.
            if (!clip)
                return null;

            // The waveform texture is drawn from the loaded clip and wrapped in a Sprite of the
            // same size.
            var tx = SEManager.GenerateWaveTexture(clip, 1024, 256, lineWeight:24);
            waveSprite = Sprite.Create(tx, new Rect(0, 0, tx.width, tx.height), new Vector2(0.5f, 0.5f));
            waveSprite.name = clip.name;
            _soundSpriteDict.Add(path, waveSprite);
            return waveSprite;
        }

        private async Task<AudioClip> selectExternalSoundForPC()
        {
            var extensions = new[]
            {
                new ExtensionFilter("Sound Files", "wav", "mp3", "ogg"),
            };

            var selectedPaths = StandaloneFileBrowser.OpenFilePanel("", "",
                extensions, false);
            // An empty or null selection means the user cancelled.
            if (selectedPaths == null || selectedPaths.Length < 1)
            {
                Debug.Log("没有选择文件");
                //取消选择
                return null;
            }

            var path = selectedPaths[0];
            if (!File.Exists(path))
            {
                Debug.Log("选择的文件 " + path + " 不存在");
                return null;
            }

            // 先检查缓存中有没有
            AudioClip clip = getResourceFromCache<AudioClip>(path);
            if (clip == null)
            {
                try
                {
                    clip = await loadSoundFile(path);
                    addResourceToCache(path, clip);
                }
                catch (Exception e)
                {
                    // Load errors are logged and then rethrown, so selectExternalSound fails
                    // instead of returning null.
                    Debug.LogError(e);
                    throw;
                }
            }

            return clip;
        }

        private Task<AudioClip> loadSoundFile(string path)
        {
            // Matching is case-insensitive on the extension, so ".WAV" maps to WAV.
            var ext = Path.GetExtension(path).ToLower();
            var type = AudioType.UNKNOWN;
            switch (ext)
            {
                case ".wav":
                    type = AudioType.WAV;
                    break;
                case ".mp3":
                    type = AudioType.MPEG;
                    break;
                case ".ogg":
                    type = AudioType.OGGVORBIS;
                    break;
            }

            if (type == AudioType.UNKNOWN)
            {
                // 扩展名不支持
                return Task.FromException<AudioClip>(new FormatException(game.lang._(SOUND_NOT_SUPPORTED_EXTENSION, ext)));
            }

            return loadSoundFile(path, type);
        }

        private Task<AudioClip> loadSoundFile(string path, AudioType audioType)
        {
            // TaskCompletionSource turns the web request's completed callback into an awaitable
            // task. The local path becomes a file URI through Uri.
            var tcs = new TaskCompletionSource<AudioClip>();
            var uri = new Uri(path);
            var request = UnityWebRequestMultimedia.GetAudioClip(uri, audioType);
            request.SendWebRequest().completed += a => {
                // Any non-success result faults the task with the request's error text.
                if (request.result == UnityWebRequest.Result.Success)
                {
                    tcs.SetResult(DownloadHandlerAudioClip.GetContent(request));
                } else {
                    tcs.SetException(new InvalidOperationException(request.error));
                }
            };

            return tcs.Task;
        }

        #endregion
        

        /// <summary>
        /// Exposes the sound folder name that getResourceDirectoryName uses for Sound.
        /// </summary>
        public string soundDirName => _soundDirName;
        public long maxSoundSize => _maxSoundSize;
    }
}
