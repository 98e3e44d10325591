/*
 * Keeps card pools in two tiers and handles creating, saving, loading, looking up and removing
 * them. The local tier holds editable pools and the cached tier holds pools fetched into the game
 * cache. Each tier has an info dictionary keyed by file path and a pool dictionary keyed by card
 * pool reference. A pool made by createCardPool stays in the "creating" slot until it is saved or
 * deleted. Saving re-keys the pool, cleans it and writes it as JSON or bytes. Loads pick a tier
 * from the path, lookups try memory before disk and cache, and static helpers collect the images,
 * sounds and localization keys a pool uses.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using BJSYGameCore;
using MessagePack;
using MessagePack.Resolvers;
using TouhouCardEngine;
using TouhouCardEngine.Shared;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Image = UnityEngine.UI.Image;
using Object = UnityEngine.Object;

namespace Game{
    public partial class CardManager : Manager{
        
        #region CardPool
        
        /// <summary>
        /// 创建卡池
        /// </summary>
        public void createCardPool(out Controllers.CardPoolInfo cardPoolInfo, out CardPool cardPool){
            // The id comes from the snowflake generator. versionNumber 5 is the same format number
            // that saveCardPool writes on every save.
            var id = game.NewSnowflakeId();
            cardPoolInfo = new Controllers.CardPoolInfo(){
                cardPoolId = id,
                cardPoolNameKey = game.lang._("新建卡池"),
                imageResPathKey = null,
                versionNumber = 5
            };
            cardPool = new CardPool();
            var cardPoolRef = new CardPoolReference(id, 0);
            // The pool is registered under a version-0 reference. The info is not added to
            // _localCardPoolInfoDict because that dictionary is keyed by file path and the new
            // pool has none yet; lookups find it through _creatingCardPoolInfo instead.
            _localCardPoolDict[cardPoolRef] = cardPool;
            _creatingCardPoolInfo = cardPoolInfo;
        }

        /// <summary>
        /// Returns false when nothing is being created or the reference is null; otherwise matches
        /// through CompareCardPool.
        /// </summary>
        public bool isCreatingCardPool(ICardPoolReference cardPoolRef){
            if(_creatingCardPoolInfo == null || cardPoolRef == null)
                return false;
            return _creatingCardPoolInfo.CompareCardPool(cardPoolRef);
        }
        
        /// <summary>
        /// This overload compares only the id, so it ignores version.
        /// </summary>
        public bool isCreatingCardPool(long cardPoolId){
            if(_creatingCardPoolInfo == null)
                return false;
            return _creatingCardPoolInfo.cardPoolId == cardPoolId;
        }

        /// <summary>
        /// This only clears the marker. The pool stays in _localCardPoolDict, unlike in
        /// deleteCreatingCardPool.
        /// </summary>
        public void finishCreatingCardPool(){
            if(_creatingCardPoolInfo == null)
                return;
            _creatingCardPoolInfo = null;
        }
        
        public void deleteCreatingCardPool(){
            if(_creatingCardPoolInfo == null)
                return;
            // The matching keys are copied with ToArray before removing them, because removing
            // from a Dictionary while enumerating its Keys throws InvalidOperationException.
            var kv = _localCardPoolDict.Keys
                .Where(p => p.CompareCardPool(_creatingCardPoolInfo))
                .ToArray();
            foreach(var c in kv){
                _localCardPoolDict.Remove(c);
            }
            _creatingCardPoolInfo = null;
        }
        
        /// <summary>
        /// 保存卡池
        /// </summary>
        public async Task<(bool success, Controllers.CardPoolInfo cardPoolInfo)> saveCardPool(Controllers.CardPoolInfo cardPoolInfo){
            // Resolves the stored path for this info and maps it through getLocalCardPoolPath. The
            // pool itself must already be in memory, because getCardPool only returns loaded pools
            // and otherwise passes null on.
            var path = getCardPoolPath(cardPoolInfo);
            path = getLocalCardPoolPath(path);
            var cardPool = getCardPool(cardPoolInfo);
            var success = await saveCardPool(cardPoolInfo, cardPool, path);
            return (success, cardPoolInfo);
        }
        
        /// <summary>
        /// 保存卡池
        /// </summary>
        public Task<bool> saveCardPool(Controllers.CardPoolInfo cardPoolInfo, string path){
            // The indexer throws KeyNotFoundException if no local pool is registered under this
            // info's reference.
            var cardPoolRef = cardPoolInfo.ToReference();
            var cardPool = _localCardPoolDict[cardPoolRef];
            return saveCardPool(cardPoolInfo, cardPool, path);
        }
        
        /// <summary>
        /// 保存卡池
        /// </summary>
        public async Task<bool> saveCardPool(Controllers.CardPoolInfo cardPoolInfo, CardPool cardPool, string path){
            // The reference is taken before the fields below are reset, so the key removed at the
            // re-register step is the one the pool was stored under before this save.
            var cardPoolRef = cardPoolInfo.ToReference();
            // Saving the pool being created ends creation mode, so afterwards it is found through
            // the ordinary local dictionaries.
            if(_creatingCardPoolInfo.CompareCardPool(cardPoolInfo)){
                finishCreatingCardPool();
            }
            // A StreamingAssets path is redirected into the persistent data folder with the same
            // relative part. For example, the relative path cardpools/x becomes
            // _persistentDataPath/cardpools/x, so saving a shipped pool writes a copy there.
            if(PathExtensions.isStreamingAssetsPath(path, out var relativePath)){
                path = Path.Combine(_persistentDataPath, relativePath);
            }

            // Each save raises editTime by one, resets version to 0 and stamps format number 5.
            cardPoolInfo.editTime++;
            cardPoolInfo.version = 0f;
            cardPoolInfo.versionNumber = 5;
            // This runs before the info is stored under path, so the entry added on the next line
            // is not caught by the conflict removal.
            removeConflictCardPoolInfo(_localCardPoolInfoDict, cardPoolInfo.cardPoolId, true);
            _localCardPoolInfoDict[path] = cardPoolInfo;
            // Remove followed by Add re-keys the pool under the reference built from the updated
            // info. Add throws if a different pool already sits under that reference.
            _localCardPoolDict.Remove(cardPoolRef);
            _localCardPoolDict.Add(CardPoolReferenceHelper.ToReference(cardPoolInfo), cardPool);
            // The cleanup and resource steps are awaited one after another on the same info and
            // pool before the final write, so the file reflects their combined changes.
            removeInvalidSkins(cardPool);
            await fixIncorrectPathImages(cardPoolInfo, cardPool);
            await fixLargeImage(cardPoolInfo, cardPool);
            await saveExternalResources(cardPoolInfo, cardPool);
            removeInfoInvalidLocalizations(cardPoolInfo);
            removeInvalidLocalizations(cardPool);
            return await saveCardPoolFileOnly(cardPoolInfo, cardPool, path);
        }

        /// <summary>
        /// 只保存卡池文件到硬盘上，不包括卡池使用的图片资源等
        /// </summary>
        public async Task<bool> saveCardPoolFileOnly(Controllers.CardPoolInfo cardPoolInfo, CardPool cardPool, string path){
            // Both objects are wrapped in serializable forms. Innate pools are written as JSON and
            // all others in the byte format. The method returns true once the awaited write
            // finishes; a failed write surfaces as an exception, not as false.
            var serializableCardPoolInfo = new SerializableCardPoolInfo(cardPoolInfo);
            var serializableCardPool = new SerializableCardPool(cardPool);
            if(isInnateCardPool(cardPoolInfo)){
                await saveSerializableCardPoolToJson(path, serializableCardPoolInfo, serializableCardPool);
            }
            else{
                await saveSerializableCardPoolToBytes(path, serializableCardPoolInfo, serializableCardPool);
            }

            Debug.Log($"保存卡池{cardPoolInfo}成功，路径：{path}");
            return true;
        }
        #endregion
        #region CardPoolInfo

        /// <summary>
        /// Local infos are loaded before cached ones, each set into its own dictionary, with the
        /// awaits running one after the other.
        /// </summary>
        public async Task loadAllCardPoolInfosAsync(){
            await loadCardPoolInfosToDict(_localCardPoolInfoDict, getLocalCardPoolsPath());
            await loadCardPoolInfosToDict(_cachedCardPoolInfoDict, getCachedCardPoolsPath());
        }

        /// <summary>
        /// 异步加载本地卡池信息
        /// </summary>
        public Task<Controllers.CardPoolInfo> loadLocalCardPoolInfoAsync(string path){
            // No existence check is made here, unlike in the cached path overload.
            return loadCardPoolInfoToDict(_localCardPoolInfoDict, path);
        }

        /// <summary>
        /// 异步加载缓存的卡池信息
        /// </summary>
        public async Task<Controllers.CardPoolInfo> loadCachedCardPoolInfoAsync(ICardPoolReference poolRef){
            // A null reference gives null. Otherwise the info is looked up by id and version in
            // the game cache.
            if(poolRef == null){
                return null;
            }
            return await loadCachedCardPoolInfoAsync(poolRef.CardPoolID, poolRef.CardPoolVersion);
        }
        
        /// <summary>
        /// 异步加载缓存的卡池信息
        /// </summary>
        public async Task<Controllers.CardPoolInfo> loadCachedCardPoolInfoAsync(long cardPoolId, int version){
            // The resource id combines id and version. The file is loaded only when the cache
            // reports it present; otherwise this returns null.
            var resID = CardPoolReference.GetResourceID(cardPoolId, version);
            if(game.cache.FileExists(ResourceType.CardPool, resID)){
                var cachePath = game.cache.GetCachePath(ResourceType.CardPool, resID);
                return await loadCachedCardPoolInfoAsync(cachePath);
            }

            return null;
        }

        /// <summary>
        /// 异步加载缓存的卡池信息
        /// </summary>
        public async Task<Controllers.CardPoolInfo> loadCachedCardPoolInfoAsync(string path){
            // A missing file returns null instead of attempting a load.
            if(!game.fileManager.isFileExist(path)){
                return null;
            }
            return await loadCardPoolInfoToDict(_cachedCardPoolInfoDict, path);
        }
        #endregion
        #region CardPool

        /// <summary>
        /// 异步加载卡池信息和具体信息
        /// </summary>
        public Task<(Controllers.CardPoolInfo cardPooInfo, CardPool cardPool)> loadCardPool(string path, bool handleException = false){
            // The path decides the tier, so the loaded info and pool go into the dictionaries that
            // later lookups of that path will search.
            var isLocal = isLocalCardPoolPath(path);
            var cardPoolInfoDict = isLocal ? _localCardPoolInfoDict : _cachedCardPoolInfoDict;
            var cardPoolDict = isLocal ? _localCardPoolDict : _cachedCardPoolDict;
            return loadCardPoolToDict(cardPoolInfoDict, cardPoolDict, path, handleException);
        }

        /// <summary>
        /// 异步加载本地卡池信息和具体信息
        /// </summary>
        public Task<(Controllers.CardPoolInfo cardPooInfo, CardPool cardPool)> loadLocalCardPool(string path, bool handleException = false){
            // This always uses the local dictionaries, whatever the path.
            return loadCardPoolToDict(_localCardPoolInfoDict, _localCardPoolDict, path, handleException);
        }

        /// <summary>
        /// 异步加载缓存的卡池信息和具体信息
        /// </summary>
        public async Task<(Controllers.CardPoolInfo cardPooInfo, CardPool cardPool)> loadCachedCardPool(ICardPoolReference poolRef, bool handleException = true){
            // Cached loads default handleException to true, while the local loads default it to
            // false. A null reference gives a pair of nulls, not a null tuple.
            if(poolRef == null){
                return (null, null);
            }
            return await loadCachedCardPool(poolRef.CardPoolID, poolRef.CardPoolVersion, handleException);
        }

        /// <summary>
        /// 异步加载缓存的卡池信息和具体信息
        /// </summary>
        public async Task<(Controllers.CardPoolInfo cardPooInfo, CardPool cardPool)> loadCachedCardPool(long cardPoolId, int version ,bool handleException = true){
            // If the cache has no file for this id and version, this returns (null, null) without
            // touching the dictionaries.
            var resID = CardPoolReference.GetResourceID(cardPoolId, version);
            if(game.cache.FileExists(ResourceType.CardPool, resID)){
                var cachePath = game.cache.GetCachePath(ResourceType.CardPool, resID);
                return await loadCachedCardPool(cachePath, handleException);
            }

            return (null, null);
        }

        /// <summary>
        /// 异步加载缓存的卡池信息和具体信息
        /// </summary>
        public async Task<(Controllers.CardPoolInfo cardPooInfo, CardPool cardPool)> loadCachedCardPool(string path, bool handleException = true){
            // A missing file gives (null, null) before any load is attempted.
            if(!game.fileManager.isFileExist(path)){
                return (null, null);
            }

            return await loadCardPoolToDict(_cachedCardPoolInfoDict, _cachedCardPoolDict, path, handleException);
        }

        /// <summary>
        /// 清空所有卡池缓存。
        /// </summary>
        public void clearCachedCardPools(){
            // Only the in-memory cached tier is emptied. Local pools and the creating marker stay
            // untouched.
            _cachedCardPoolDict.Clear();
            _cachedCardPoolInfoDict.Clear();
        }
        #endregion
        #region 卡池获取路径

        
        /// <summary>
        /// 是否移除卡池
        /// 将同时移除哈希表中的CardPoolInfo和CardPool
        /// </summary>
        public bool removeCardPool(ICardPoolReference cardPoolRef){
            // When no local info matches, FirstOrDefault yields a default pair whose Key is null,
            // so the method returns false. Only the local tier is searched. On a match, the pool,
            // the info entry and the file on disk are all removed.
            var path = _localCardPoolInfoDict.FirstOrDefault(p => p.Value.CompareCardPool(cardPoolRef)).Key;
            if(path != null){
                _localCardPoolDict.Remove(cardPoolRef);
                _localCardPoolInfoDict.Remove(path);
                game.fileManager.deleteFile(path);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 获取本地所有的卡池路径
        /// </summary>
        public string[] getLocalCardPoolsPath(){
            // The search pattern is "*." plus the file postfix. Persistent files come first, then
            // the editor folder (editor only), then StreamingAssets. StreamingAssets is read
            // outside the editor, or inside it only when _enableStreamingAssetsInEditor is set.
            string exPattern = string.Intern("*." + _cardPoolFilePostfix);
            var paths = new List<string>(game.fileManager.getPersistentFiles(_cardPoolDirName, exPattern, true));
            if(UnityEngine.Application.isEditor){
                var editorPaths = game.fileManager.getFiles(Path.GetFullPath(_editorCardPoolDirName), exPattern);
                paths.AddRange(editorPaths);
                Debug.Log($"获取编辑器卡池：\r\n{string.Join(",\r\n", editorPaths)}");
            }
            if(!UnityEngine.Application.isEditor || _enableStreamingAssetsInEditor){
                var streamingPaths = game.fileManager.getStreamingFiles(_cardPoolDirName, exPattern);
                paths.AddRange(streamingPaths);
                Debug.Log($"获取官方卡池：\r\n{string.Join(",\r\n", streamingPaths)}");
            }
            return paths.ToArray();
        }
        
        /// <summary>
        /// 获取本地所有缓存的卡池
        /// </summary>
        public string[] getCachedCardPoolsPath(){
            // The list comes from the game cache for the CardPool resource type.
            var paths = game.cache.GetCachePaths(ResourceType.CardPool);
            Debug.Log($"获取缓存卡池：\r\n{string.Join(",\r\n", paths)}");
            return paths;
        }

        /// <summary>
        /// 获取卡池文件所在的文件夹。
        /// </summary>
        public string getCardPoolDirectory(ICardPoolReference cardPoolRef){
            // A pool still being created has no file, so its directory is reported as the card
            // pool folder under the persistent data path.
            if(cardPoolRef == null){
                return null;
            }

            if(isCreatingCardPool(cardPoolRef)){
                return Path.Combine(_persistentDataPath, _cardPoolDirName);
            }
            var path = getCardPoolPath(cardPoolRef);
            if(path == null){
                return null;
            }
            return Path.GetDirectoryName(path);
        }

        /// <summary>
        /// 获取卡池文件的路径
        /// </summary>
        public string getCardPoolPath(ICardPoolReference cardPoolRef){
            // Local infos are searched before cached ones, and the first match wins. The key
            // returned is the file path the info was loaded from or saved to.
            if(cardPoolRef == null){
                return null;
            }
            else{
                foreach(var kv in _localCardPoolInfoDict){
                    if(kv.Value.CompareCardPool(cardPoolRef)){
                        return kv.Key;
                    }
                }
                foreach(var kv in _cachedCardPoolInfoDict){
                    if(kv.Value.CompareCardPool(cardPoolRef)){
                        return kv.Key;
                    }
                }
                return null;
            }
        }


        #endregion
        #region 检测并获取CardPoolInfo

        /// <summary>
        /// 判断指定卡池引用的卡池信息是否已加载
        /// </summary>
        public bool isCardPoolInfoLoaded(ICardPoolReference poolRef, bool includingCache = false){
            // Builtin and innate pools count as loaded without any lookup. Any other non-local
            // pool counts only when includingCache is true and its info is found.
            if(poolRef == null){
                return false;
            }
            if(isBuiltinCardPool(poolRef) || isInnateCardPool(poolRef)){
                return true;
            }
            if(!includingCache && !isLocalCardPool(poolRef)){
                return false;
            }
            return getCardPoolInfo(poolRef) != null;
        }

        /// <summary>
        /// 根据路径获取卡池信息。
        /// 只从指定文件夹的缓存获取，不会从文件夹加载。
        /// </summary>
        public Controllers.CardPoolInfo getCardPoolInfo(string path){
            // A path is checked in only one dictionary, chosen by whether it is a local card pool
            // path.
            if(isLocalCardPoolPath(path)){
                if(_localCardPoolInfoDict.TryGetValue(path, out var cardPoolInfo)){
                    return cardPoolInfo;
                }
            }
            else{
                if(_cachedCardPoolInfoDict.TryGetValue(path, out var cardPoolInfo)){
                    return cardPoolInfo;
                }
            }
            
            return null;
        }

        /// <summary>
        /// 获取指定的卡池信息。
        /// </summary>
        public Controllers.CardPoolInfo getCardPoolInfo(ICardPoolReference cardPoolRef){
            // Only one tier is searched, chosen by isLocalCardPool. Afterwards the creating info
            // is checked, which is how a pool from createCardPool is found before it is saved.
            if (cardPoolRef == null)
                return null;
            if(isLocalCardPool(cardPoolRef)){
                var local = _localCardPoolInfoDict.Values.FirstOrDefault(p => p.CompareCardPool(cardPoolRef));
                if(local != null){
                    return local;
                }
            }
            else{
                var cached = _cachedCardPoolInfoDict.Values.FirstOrDefault(p => p.CompareCardPool(cardPoolRef));
                if(cached != null){
                    return cached;
                }
            }

            if(_creatingCardPoolInfo != null && _creatingCardPoolInfo.CompareCardPool(cardPoolRef)){
                return _creatingCardPoolInfo;
            }
            
            return null;
        }

        /// <summary>
        /// 获取最新的本地卡池信息。
        /// </summary>
        public Controllers.CardPoolInfo getLocalCardPoolInfo(long cardPoolId){
            // The id is first turned into a local reference; a null reference makes
            // getCardPoolInfo return null.
            var cardPoolRef = getLocalCardPoolReference(cardPoolId);
            return getCardPoolInfo(cardPoolRef);
        }
        
        /// <summary>
        /// 获取所有本地和缓存卡池信息
        /// </summary>
        public Controllers.CardPoolInfo[] getAllCardPoolInfos(){
            // The order is the creating info, then local infos, then cached infos, with no removal
            // of duplicates.
            var list = new List<Controllers.CardPoolInfo>();
            if(_creatingCardPoolInfo != null){
                list.Add(_creatingCardPoolInfo);
            }
            list.AddRange(_localCardPoolInfoDict.Values);
            list.AddRange(_cachedCardPoolInfoDict.Values);
            return list.ToArray();
        }

        /// <summary>
        /// 获取所有本地卡池信息。
        /// </summary>
        public Controllers.CardPoolInfo[] getLocalCardPoolInfos(){
            // Hidden pool ids are filtered out after the lists are joined, so a hidden creating
            // pool is excluded too.
            var list = new List<Controllers.CardPoolInfo>();
            if(_creatingCardPoolInfo != null){
                list.Add(_creatingCardPoolInfo);
            }
            list.AddRange(_localCardPoolInfoDict.Values);
            return list
                .Where(p => !isCardPoolHidden(p.cardPoolId))
                .ToArray();
        }
        #endregion
        #region 检测并获取CardPool

        /// <summary>
        /// 获取卡池。
        /// 优先尝试加载卡池。
        /// 如果没有找到卡池文件，就尝试从缓存中获取。
        /// 返回的tuple不会为空，如果卡池没有找到则返回两个空。
        /// </summary>
        public async Task<(Controllers.CardPoolInfo cardPoolInfo, CardPool cardPool)> getOrLoadCardPool(ICardPoolReference poolRef, bool handleException = false){
            //获取本地卡池
            if(tryGetCardPool(poolRef, out var pool)){
                // On a memory hit, the info is looked up with the same reference and could be null
                // if only the pool is registered.
                var info = getCardPoolInfo(poolRef);
                return (info, pool);
            }
            //未找到，从硬盘中加载卡池
            var path = getCardPoolPath(poolRef);
            // A known path means the info was loaded but the pool was not. loadCardPool then picks
            // the tier from that path.
            if(path != null){
                return await loadCardPool(path, handleException);
            }
            //未找到，从缓存中找
            var re = await loadCachedCardPool(poolRef, true);
            if(re.cardPooInfo != null && re.cardPool != null){
                return re;
            }
            return (null, null);
        }

        /// <summary>
        /// 获取最新的本地卡池。
        /// </summary>
        public CardPool getLocalCardPool(long cardPoolId){
            // This returns null when the reference is null or no loaded pool matches it.
            var cardPoolRef = getLocalCardPoolReference(cardPoolId);
            return getCardPool(cardPoolRef);
        }

        /// <summary>
        /// 获取指定的卡池。
        ///
        /// 该卡池应当是已经加载的，只能获取已经加载的卡池。
        /// </summary>
        public CardPool getCardPool(ICardPoolReference cardPoolRef){
            if(cardPoolRef == null){
                return null;
            }
            // The lookup goes through tryGetCardPool, so nothing is loaded here.
            if(tryGetCardPool(cardPoolRef, out var cardPool)){
                return cardPool;
            }
            return null;
        }
        
        /// <summary>
        /// 尝试获取指定的卡池。
        ///
        /// 该卡池应当是已经加载的，只能获取已经加载的卡池。
        /// </summary>
        public bool tryGetCardPool(ICardPoolReference cardPoolRef, out CardPool cardPool){
            if(cardPoolRef == null){
                cardPool = null;
                return false;
            }
            // The tier is chosen by isLocalCardPool, and the first key matching through
            // CompareCardPool wins. With no match, FirstOrDefault gives a default pair whose Value
            // is null, so the method returns false.
            if(isLocalCardPool(cardPoolRef)){
                cardPool = _localCardPoolDict.FirstOrDefault(p => CardPoolReferenceHelper.CompareCardPool(cardPoolRef, p.Key)).Value;
            }
            else{
                cardPool = _cachedCardPoolDict.FirstOrDefault(p => CardPoolReferenceHelper.CompareCardPool(cardPoolRef, p.Key)).Value;
            }

            return cardPool != null;
        }

        /// <summary>
        /// 尝试获取指定的本地卡池。
        ///
        /// 该卡池应当是已经加载的，只能获取已经加载的卡池。
        /// </summary>
        public bool tryGetLocalCardPool(long cardPoolId, out CardPool cardPool){
            // A null reference from getLocalCardPoolReference makes this return false with a null
            // pool.
            var cardPoolRef = getLocalCardPoolReference(cardPoolId);
            return tryGetCardPool(cardPoolRef, out cardPool);
        }
        #endregion
        #region static static 获取卡池资源

        /// <summary>
        /// 获取卡池使用的图片资源（本机绝对路径）。
        /// </summary>
        public static string[] getCardPoolImages(Controllers.CardPoolInfo info, CardPool cardPool){
            // The HashSet removes duplicate paths. For example, if the info image and two skins
            // resolve to the same file, it appears once.
            var imageFiles = new HashSet<string>();
            // The key itself is added as a path, then every translation of the matching localized
            // resource. If no resource matches, only the key is added.
            void addLocalizedResource(IEnumerable<LocalizedResource> resources, string key){
                addImagePath(key);
                var r = LocalizeHelper.getLocalizedObject<string, LocalizedResource>(resources, key);
                if(r == null){
                    return;
                }
                var imageLangs = r.getAllTranslations(false);
                foreach(var lang in imageLangs){
                    addImagePath(lang);
                }
            }

            // Null or empty paths are ignored, as are paths under StreamingAssets or Resources, so
            // only other files are returned.
            void addImagePath(string path){
                if(string.IsNullOrEmpty(path)){
                    return;
                }
                if(PathExtensions.isStreamingAssetsPath(path, out _)
                   || PathExtensions.isResourcesPath(path, out _)){
                    return;
                }
                imageFiles.Add(path);
            }

            // The info image is resolved against the info's own localized resources. Card and buff
            // skin images are resolved against the pool's localizedResourceList.
            addLocalizedResource(info.localizedResources, info.imageResPathKey);
            foreach(var skin in cardPool.cardSkinList){
                addLocalizedResource(cardPool.localizedResourceList, skin.imagePathKey);
            }
            foreach(var skin in cardPool.buffSkinList){
                addLocalizedResource(cardPool.localizedResourceList, skin.imagePathKey);
            }
            return imageFiles.ToArray();
        }
        
        /// <summary>
        /// 获取卡池使用的音频资源（本机绝对路径）。
        /// </summary>
        public static string[] getCardPoolSounds(CardPool cardPool){
            // Only card skins are scanned. Empty paths and paths under StreamingAssets or
            // Resources are skipped, just as for images.
            var soundFiles = new HashSet<string>();

            foreach(var skinData in cardPool.cardSkinList){
                var allSounds = skinData.getAllSoundRefs();
                foreach(var sound in allSounds){
                    string s = sound.path;
                    if(!string.IsNullOrEmpty(s) && !PathExtensions.isStreamingAssetsPath(s, out _)
                                                && !PathExtensions.isResourcesPath(s, out _)){
                        soundFiles.Add(s);
                    }
                }
            }
            
            return soundFiles.ToArray();
        }

        /// <summary>
        /// 获取卡池使用的所有外部资源（本机绝对路径）
        /// </summary>
        public static ValueTuple<ResourceType, string>[] getCardPoolResources(Controllers.CardPoolInfo info, CardPool cardPool){
            // Images are tagged Image and listed first, and sounds are tagged Audio. Because the
            // two sets are separate, a path used as both would appear twice.
            var resources = getCardPoolImages(info, cardPool)
                .Select(i => (ResourceType.Image, i));
            var sounds = getCardPoolSounds(cardPool)
                .Select(s => (ResourceType.Audio, s));
            return resources.Concat(sounds).ToArray();
        }
        
        public static string[] getCardPoolInfoLocalizedStringKeys(Controllers.CardPoolInfo cardPoolInfo){
            // The result always has exactly one entry, which may be null, because a HashSet
            // accepts a null element.
            var list = new HashSet<string>(){
                cardPoolInfo.cardPoolNameKey
            };
            return list.ToArray();
        }
        
        public static string[] getCardPoolInfoLocalizedResourceKeys(Controllers.CardPoolInfo cardPoolInfo){
            // This likewise has one entry, holding the image key even when it is null.
            var list = new HashSet<string>(){
                cardPoolInfo.imageResPathKey
            };
            return list.ToArray();
        }
        
        /// <summary>
        /// 获取卡池使用的字符串语言键
        /// </summary>
        public static string[] getCardPoolLocalizedStringKeys(CardPool cardPool){
            // Keys shared across skins appear once. Unlike the image and sound helpers, null keys
            // are not filtered out.
            var list = new HashSet<string>();
            foreach(var card in cardPool.cardSkinList){
                list.Add(card.nameKey);
                list.Add(card.subnameKey);
                list.Add(card.descKey);
            }
            foreach(var skin in cardPool.buffSkinList){
                list.Add(skin.nameKey);
                list.Add(skin.descKey);
            }

            return list.ToArray();
        }
        
        /// <summary>
        /// 获取卡池使用的外部资源语言键
        /// </summary>
        public static string[] getCardPoolLocalizedResourceKeys(CardPool cardPool){
            // These are raw keys, not resolved files, so no StreamingAssets or Resources filtering
            // applies here.
            var list = new HashSet<string>();
            foreach(var card in cardPool.cardSkinList){
                list.Add(card.imagePathKey);
            }
            foreach(var buff in cardPool.buffSkinList){
                list.Add(buff.imagePathKey);
            }
            return list.ToArray();
        }
        
        #endregion
        #region 杂项

        /// <summary>
        /// Local pools are searched before cached ones. A match needs the same pool id and a
        /// buffDefineList containing this buff. The returned key carries a specific version; if
        /// several versions match, the first in dictionary enumeration order wins.
        /// </summary>
        public ICardPoolReference getCardPoolReferenceOfBuff(BuffDefine buff){
            if(buff == null){
                return null;
            }
            //优先在本地卡池中查找
            var localCardPoolReference = _localCardPoolDict
                .FirstOrDefault(p => p.Key.CardPoolID == buff.cardPoolId 
                                     && p.Value.buffDefineList.Contains(buff)).Key;
            if(localCardPoolReference != null){
                return localCardPoolReference;
            }
            //其次在缓存卡池中查找
            var cachedCardPoolReference = _cachedCardPoolDict
                .FirstOrDefault(p => p.Key.CardPoolID == buff.cardPoolId 
                                     && p.Value.buffDefineList.Contains(buff)).Key;
            if(cachedCardPoolReference != null){
                return cachedCardPoolReference;
            }
            return null;
        }

        /// <summary>
        /// This mirrors getCardPoolReferenceOfBuff but checks cardDefineList. It returns null when
        /// neither tier holds the card under its pool id.
        /// </summary>
        public ICardPoolReference getCardPoolReferenceOfCard(CardDefine card){
            if(card == null){
                return null;
            }
            //优先在本地卡池中查找
            var localCardPoolReference = _localCardPoolDict
                .FirstOrDefault(p => p.Key.CardPoolID == card.cardPoolId 
                                     && p.Value.cardDefineList.Contains(card)).Key;
            if(localCardPoolReference != null){
                return localCardPoolReference;
            }
            //其次在缓存卡池中查找
            var cachedCardPoolReference = _cachedCardPoolDict
                .FirstOrDefault(p => p.Key.CardPoolID == card.cardPoolId 
                                     && p.Value.cardDefineList.Contains(card)).Key;
            if(cachedCardPoolReference != null){
                return cachedCardPoolReference;
            }
            return null;
        }
        #endregion

    }
}
