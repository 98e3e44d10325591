/*
 * Packs card pools into zip archives, imports them back, and reads and writes per-language text
 * and resource paths for buffs, cards and pool info. Export writes the define file, a JSON
 * manifest holding a base64 SHA-256 of that file, and each texture and sound the pool references
 * that exists on disk. Import checks the manifest, signature, pool id and edit time before it
 * writes anything, then saves the files under the persistent data path and loads the pool. Getters
 * and setters share one pattern: a skin or pool info holds a key, and the pool's localized lists
 * map that key to translations per language. External .mo catalogs are cached per pool id and
 * copied into a pool's string list, and a keyword registry supplies translated keyword names and
 * descriptions and finds keywords in card text.
 */
using System.Collections;
using System.Collections.Generic;
using Controllers;
using BJSYGameCore;
using UnityEngine;
using TouhouCardEngine;
using System.Linq;
using System;
using System.IO.Compression;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Security.Cryptography;
using UI;
using MukioI18n;
using System.Text.RegularExpressions;
using System.Globalization;
using TouhouCardEngine.Shared;

namespace Game{
    public partial class CardManager : Manager {
        #region 卡池打包和导入

        private async Task exportCardPool(CardPoolInfo cardPoolInfo, string cardPoolDefineFile, CardPool cardPool, string exportPath) {
            var imageFiles = getCardPoolImages(cardPoolInfo, cardPool);
            var soundFiles = getCardPoolSounds(cardPool);
            byte[] bytes;
            using (var fs = System.IO.File.OpenRead(cardPoolDefineFile)) {
                // The hash is taken over the define file as it is on disk. Its base64 form becomes
                // the manifest signature, which importCardPool compares against the define entry
                // inside the archive.
                bytes = SHA256.Create().ComputeHash(fs);
            }
            var manifest = new CardPoolPackManifest(cardPoolInfo, Convert.ToBase64String(bytes));
            // 创建连接缓冲区
            using (var ms = new MemoryStream()) {
                // leaveOpen keeps the memory stream usable after the archive is disposed.
                // Disposing the archive finishes writing the zip, so the copy to the output file
                // must come after this using block ends.
                using (var archive = new ZipArchive(ms, ZipArchiveMode.Create, leaveOpen: true)) {
                    // 写入定义文件
                    await archive.CreateEntryFromFileAsync(cardPoolDefineFile, CardPoolPackDefine);
                    // 写入清单
                    archive.CreateEntryFromData(Encoding.UTF8.GetBytes(JsonHelper.toJson(manifest, false)), CardPoolPackManifest);

                    // 写入各个图片
                    foreach (var image in imageFiles) {
                        // A missing texture is logged and skipped, so the package is still
                        // produced without it. Only FileNotFoundException is caught here; any
                        // other IO error ends the export.
                        try {
                            await archive.CreateEntryFromFileAsync(Path.Combine(_persistentDataPath, textureDirName, image), textureDirName + "/" + image);
                        } catch (FileNotFoundException e) {
                            Debug.LogError("无法找到图片" + e.FileName);
                        }
                    }
                    // 写入各个音频
                    foreach (var sound in soundFiles) {
                        try {
                            await archive.CreateEntryFromFileAsync(Path.Combine(_persistentDataPath, soundDirName, sound), soundDirName + "/" + sound);
                        } catch (FileNotFoundException e) {
                            Debug.LogError("无法找到音频" + e.FileName);
                        }
                    }
                }
                // 写入指定文件
                using (var output = new FileStream(exportPath, FileMode.Create)) {
                    // The stream position sits at the end after writing, so without this rewind
                    // CopyTo would write an empty file.
                    ms.Seek(0, SeekOrigin.Begin);
                    ms.CopyTo(output);
                }
            }
            Debug.Log("卡池文件已打包至" + exportPath);
        }

        /// <summary>
        /// Returns false after showing an error dialog when any check fails, and true once the pool
        /// is saved and loaded. Every check (manifest present, version, duplicate pool id, define
        /// present, signature, id and edit time) runs before the first file is written. A rejected
        /// package therefore leaves nothing behind except the folders that prepareCardpoolDir
        /// creates.
        /// </summary>
        async Task<bool> importCardPool(string importPath) {
            // 准备文件夹
            prepareCardpoolDir();
            // 读取用来导入的压缩文件
            using (var fs = System.IO.File.OpenRead(importPath)) {
                // The archive is opened read-only over the file stream, and both stay open until
                // the end, because the define, texture and sound entries are read from it at
                // several later steps.
                using (var archive = new ZipArchive(fs, ZipArchiveMode.Read)) {
                    // 读取和初始化清单
                    var manifestEntry = archive.GetEntry(CardPoolPackManifest);
                    // Without a manifest there is no version, id or signature to check, so the
                    // package is rejected as the wrong format.
                    if (manifestEntry == null) {
                        Debug.Log("导入的Manifest不存在");
                        game.ui.dialog.ShowConfirm(game.i18n._("错误"), game.i18n._(ERROR_WRONG_FORMAT));
                        return false;
                    }
                    var json = await manifestEntry.ReadStringAsync(Encoding.UTF8);
                    var manifest = JsonHelper.fromJson<CardPoolPackManifest>(json);
                    // 先检查Manifest
                    if (manifest.FileVersion != 1) {
                        game.ui.dialog.ShowConfirm(game.i18n._("错误"), game.i18n._(ERROR_WRONG_VERSION));
                        return false;
                    }
                    Debug.Log($"即将导入的卡池ID：{manifest.CardPoolID}，作者id：{SnowflakeGenerator.GetPlayerKeyFromId(manifest.CardPoolID)}");
                    // 检查该卡池是否已存在
                    var matchingPools = _localCardPoolInfoDict.Where(kv => kv.Value.cardPoolId == manifest.CardPoolID);
                    // A pool with the same id already in the local dictionary blocks the import.
                    // The dialog shows both the manifest's name and the name of the pool already
                    // installed.
                    if (matchingPools.Count() > 0) {
                        var cardPoolName = getCardPoolName(matchingPools.First().Value);
                        game.ui.dialog.ShowConfirm(game.i18n._("错误"), game.i18n._(ERROR_ALREADY_EXISTS, manifest.Name, cardPoolName));
                        return false;
                    }
                    // 读取定义文件
                    var defineEntry = archive.GetEntry(CardPoolPackDefine);
                    // The manifest alone is not enough; without the define entry there is nothing
                    // to hash or parse.
                    if (defineEntry == null) {
                        Debug.Log("导入的Define不存在");
                        game.ui.dialog.ShowConfirm(game.i18n._("错误"), game.i18n._(ERROR_WRONG_FORMAT));
                        return false;
                    }
                    // 检查签名
                    // 仅版本1有效，基于压缩包内原始定义文件
                    if (manifest.FileVersion == 1) {
                        var definePathBytes = defineEntry.GetSHA256();
                        // Compares the base64 hash of the define entry with the manifest's
                        // Signature; any difference rejects the package.
                        if (Convert.ToBase64String(definePathBytes) != manifest.Signature) {
                            game.ui.dialog.ShowConfirm(game.i18n._("错误"), game.i18n._(ERROR_SIGNATURE_NOT_MATCH));
                            return false;
                        }
                        // 解压文件
                        using (var defineStream = new MemoryStream(defineEntry.Decompress())) {
                            // 读取卡池ID
                            var (info, supportsI18n) = parseCardPoolInfo(defineStream);

                            // 解析定义文件
                            var pool = parseCardPoolStream(info, supportsI18n, defineStream);
                            // 卡池ID和修改时间需要和清单中的一致
                            if (info.cardPoolId != manifest.CardPoolID || info.editTime != manifest.Revision) {
                                // The parsed define must agree with the manifest on both pool id
                                // and edit time. A mismatch is reported with the same signature
                                // error, so a manifest cannot be paired with a different define
                                // file.
                                game.ui.dialog.ShowConfirm(game.i18n._("错误"), game.i18n._(ERROR_SIGNATURE_NOT_MATCH));
                                return false;
                            }
                            // 文件处理
                            // 导入图片
                            var imageFiles = getCardPoolImages(info, pool);
                            // A HashSet means an image referenced by several cards or buffs is
                            // written only once.
                            var imageEntries = new HashSet<ZipArchiveEntry>();
                            foreach (var image in imageFiles) {
                                var imageEntryName = textureDirName + "/" + image;
                                // Rejects entry names that resolve outside the texture folder. For
                                // example, an image named "../x.png" becomes "<data>/x.png" after
                                // GetFullPath, which does not start with "<data>/<textures>/", so
                                // it is skipped with a warning.
                                if (!isPathInside(Path.Combine(_persistentDataPath, textureDirName), Path.Combine(_persistentDataPath, imageEntryName))) {
                                    Debug.LogWarning("导入的图片" + imageEntryName + "路径无效");
                                    continue;
                                }
                                // A referenced image that is missing from the archive is skipped,
                                // and the import goes on without it.
                                var imageEntry = archive.GetEntry(imageEntryName);
                                if (imageEntry == null) {
                                    Debug.LogWarning("导入的图片" + imageEntryName + "不存在");
                                    continue;
                                }
                                imageEntries.Add(imageEntry);
                            }

                            // 导入音频
                            var soundFiles = getCardPoolSounds(pool);
                            var soundEntries = new HashSet<ZipArchiveEntry>();
                            foreach (var sound in soundFiles) {
                                var soundEntryName = soundDirName + "/" + sound;
                                // The same containment check as for images, applied to the sound
                                // folder.
                                if (!isPathInside(Path.Combine(_persistentDataPath, soundDirName), Path.Combine(_persistentDataPath, soundEntryName))) {
                                    Debug.LogWarning("导入的音频" + soundEntryName + "路径无效");
                                    continue;
                                }
                                var soundEntry = archive.GetEntry(soundEntryName);
                                if (soundEntry == null) {
                                    Debug.LogWarning("导入的音频" + soundEntryName + "不存在");
                                    continue;
                                }
                                soundEntries.Add(soundEntry);
                            }
                            // 先直接保存Define文件
                            var definePath = Path.Combine(_persistentDataPath, _cardPoolDirName, $"{manifest.CardPoolID}.{_cardPoolFilePostfix}");
                            // The first write to disk happens here, only after all of the checks
                            // above have passed.
                            await defineEntry.SaveToAsync(definePath);
                            // 保存图片文件
                            foreach (var imageEntry in imageEntries) {
                                var imageEntryName = imageEntry.FullName;
                                // Each asset is written to the persistent data path joined with
                                // its full entry name, so it lands in the same relative folder it
                                // had inside the archive.
                                await imageEntry.SaveToAsync(Path.Combine(_persistentDataPath, imageEntryName));
                            }
                            // 保存音频文件
                            foreach (var soundEntry in soundEntries) {
                                var soundEntryName = soundEntry.FullName;
                                await soundEntry.SaveToAsync(Path.Combine(_persistentDataPath, soundEntryName));
                            }
                            // 载入卡池
                            await loadLocalCardPool(definePath, false);
                        }
                    }
                }
            }
            // Reached only when every check passed and the files were saved.
            return true;
        }

        /// <summary>
        /// The fixed entry name the define file gets inside a package, shared by export and import.
        /// </summary>
        string CardPoolPackDefine => "cardpool." + _cardPoolFilePostfix;

        /// <summary>
        /// Tells whether path, once resolved, lies under baseDir. A trailing separator is added to
        /// the base so that "&lt;data&gt;/textures2/a" is not counted as inside
        /// "&lt;data&gt;/textures".
        /// </summary>
        private static bool isPathInside(string baseDir, string path) {
            // An empty or null base stands for the current directory. Existing trailing separators
            // of either kind are trimmed before exactly one is added back.
            var fullBase = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(path);
            // Ordinal comparison is case-sensitive and ignores culture, so only an exact prefix of
            // the resolved base counts.
            return fullPath.StartsWith(fullBase, StringComparison.Ordinal);
        }
        #endregion

        #region 细化的本地化
        #region 增益

        /// <summary>
        /// The return value of setCardPoolLocalizedString is written back to the key, because the
        /// "SOURCE" language replaces the key itself instead of adding a translation. A null skin
        /// is ignored.
        /// </summary>
        public void setBuffName(ICardPoolReference poolRef, BuffSkin skin, string language, string translation) {
            if (skin == null) {
                return;
            }
            skin.nameKey = setCardPoolLocalizedString(poolRef, skin.nameKey, language, translation);
        }

        /// <summary>
        /// Looks up the skin by id, then translates its name key into the current game language.
        /// </summary>
        public string getBuffName(ICardPoolReference poolRef, int id) {
            return getBuffName(poolRef, getBuffSkin(poolRef, id));
        }

        public string getBuffName(ICardPoolReference poolRef, BuffSkin skin) {
            return getLocalizedBuffName(poolRef, skin, game.lang.getLanguage());
        }

        /// <summary>
        /// Searches only local card pools, by the buff's cardPoolId. The first skin whose buffId
        /// matches is used, and language falls back to the current game language when null. If the
        /// pool or skin cannot be found, a translated "unknown buff" text is returned.
        /// </summary>
        public string getBuffName(BuffDefine buff, string language = null) {
            if (tryGetLocalCardPool(buff.cardPoolId, out var pool)) {
                var skin = pool.buffSkinList.FirstOrDefault(s => s.buffId == buff.id);
                if (skin != null) {
                    return LocalizeHelper.localize(pool.localizedStringList, skin.nameKey, language ?? game.lang.getLanguage());
                }
            }
            return game.lang._("未知增益");
        }

        /// <summary>
        /// A null skin or an unresolvable pool yields the translated "unknown buff" text. Otherwise
        /// the name key is looked up in the pool's localized string list.
        /// </summary>
        public string getLocalizedBuffName(ICardPoolReference poolRef, BuffSkin skin, string language) {
            if (skin == null) {
                return game.lang._("未知增益");
            }
            if (!tryGetCardPool(poolRef, out var pool)) {
                return game.lang._("未知增益");
            }
            return LocalizeHelper.localize(pool.localizedStringList, skin.nameKey, language);
        }

        public void setBuffDesc(ICardPoolReference poolRef, BuffSkin skin, string language, string translation) {
            if (skin == null) {
                return;
            }
            skin.descKey = setCardPoolLocalizedString(poolRef, skin.descKey, language, translation);
        }

        public string getBuffDesc(ICardPoolReference poolRef, int id) {
            return getBuffDesc(poolRef, getBuffSkin(poolRef, id));
        }

        public string getBuffDesc(ICardPoolReference poolRef, BuffSkin skin) {
            return getLocalizedBuffDesc(poolRef, skin, game.lang.getLanguage());
        }

        /// <summary>
        /// Both failure cases return the translated KEYWORD_DESC_UNKNOWN text instead of an empty
        /// description.
        /// </summary>
        public string getLocalizedBuffDesc(ICardPoolReference poolRef, BuffSkin skin, string language) {
            if (skin == null) {
                return game.lang._(KEYWORD_DESC_UNKNOWN);
            }
            if (!tryGetCardPool(poolRef, out var pool)) {
                return game.lang._(KEYWORD_DESC_UNKNOWN);
            }
            return LocalizeHelper.localize(pool.localizedStringList, skin.descKey, language);
        }

        /// <summary>
        /// Image paths live in the pool's localized resource list, not its string list, so they can
        /// differ per language.
        /// </summary>
        public void setBuffImagePath(ICardPoolReference poolRef, BuffSkin skin, string language, string translation) {
            if (skin == null) {
                return;
            }
            skin.imagePathKey = setCardPoolLocalizedResource(poolRef, skin.imagePathKey, language, translation);
        }

        public string getBuffImagePath(ICardPoolReference poolRef, int id) {
            return getBuffImagePath(poolRef, getBuffSkin(poolRef, id));
        }

        public string getBuffImagePath(ICardPoolReference poolRef, BuffSkin skin) {
            return getLocalizedImagePath(poolRef, skin, game.lang.getLanguage());
        }

        /// <summary>
        /// Returns null rather than a placeholder when the skin or pool is missing, so callers must
        /// handle a missing image path.
        /// </summary>
        public string getLocalizedImagePath(ICardPoolReference poolRef, BuffSkin skin, string language) {
            if (skin == null) {
                return null;
            }
            if (!tryGetCardPool(poolRef, out var pool)) {
                return null;
            }
            return LocalizeHelper.localize(pool.localizedResourceList, skin.imagePathKey, language);
        }
        #endregion

        #region 卡牌

        /// <summary>
        /// Same pattern as setBuffName, but for a card skin's name key.
        /// </summary>
        public void setCardName(ICardPoolReference poolRef, CardSkinData skin, string language, string translation) {
            if (skin == null) {
                return;
            }
            skin.nameKey = setCardPoolLocalizedString(poolRef, skin.nameKey, language, translation);
        }

        public string getCardName(ICardPoolReference poolRef, int id) {
            return getCardName(poolRef, getCardSkin(poolRef, id));
        }

        public string getCardName(ICardPoolReference poolRef, CardSkinData skin) {
            return getLocalizedCardName(poolRef, skin, game.lang.getLanguage());
        }

        /// <summary>
        /// Falls back to the translated "unknown card" text when the skin is null or its pool
        /// cannot be resolved.
        /// </summary>
        public string getLocalizedCardName(ICardPoolReference poolRef, CardSkinData skin, string language) {
            if (skin == null) {
                return game.lang._("未知卡牌");
            }
            if (!tryGetCardPool(poolRef, out var pool)) {
                return game.lang._("未知卡牌");
            }
            return LocalizeHelper.localize(pool.localizedStringList, skin.nameKey, language);
        }

        /// <summary>
        /// Searches only local pools, using the first skin whose id equals the card id. language
        /// defaults to the current game language.
        /// </summary>
        public string getCardName(CardDefine card, string language = null) {
            if (tryGetLocalCardPool(card.cardPoolId, out var pool)) {
                var skin = pool.cardSkinList.FirstOrDefault(s => s.id == card.id);
                if (skin != null) {
                    return LocalizeHelper.localize(pool.localizedStringList, skin.nameKey, language ?? game.lang.getLanguage());
                }
            }
            return game.lang._("未知卡牌");
        }

        public void setCardSubname(ICardPoolReference poolRef, CardSkinData skin, string language, string translation) {
            if (skin == null) {
                return;
            }
            skin.subnameKey = setCardPoolLocalizedString(poolRef, skin.subnameKey, language, translation);
        }

        public string getCardSubname(ICardPoolReference poolRef, int cardId) {
            return getCardSubname(poolRef, getCardSkin(poolRef, cardId));
        }

        public string getCardSubname(ICardPoolReference poolRef, CardSkinData skin) {
            return getLocalizedCardSubname(poolRef, skin, game.lang.getLanguage());
        }

        /// <summary>
        /// A missing subname gives an empty string, so callers can show it without a null check.
        /// </summary>
        public string getLocalizedCardSubname(ICardPoolReference poolRef, CardSkinData skin, string language) {
            if (skin == null) {
                return string.Empty;
            }
            if (!tryGetCardPool(poolRef, out var pool)) {
                return string.Empty;
            }
            return LocalizeHelper.localize(pool.localizedStringList, skin.subnameKey, language);
        }

        public void setCardDesc(ICardPoolReference poolRef, CardSkinData skin, string language, string translation) {
            if (skin == null) {
                return;
            }
            skin.descKey = setCardPoolLocalizedString(poolRef, skin.descKey, language, translation);
        }

        /// <summary>
        /// Resolves the skin by id and translates its description key through getLocalizedString.
        /// </summary>
        public string getCardDesc(ICardPoolReference poolRef, int id) {
            var skin = getCardSkin(poolRef, id);
            return getLocalizedString(poolRef, skin.descKey);
        }

        public string getLocalizedString(ICardPoolReference poolRef, string descKey) {
            return getLocalizedString(poolRef, descKey, game.lang.getLanguage());
        }

        /// <summary>
        /// Unlike the other getters, an unresolvable pool returns the raw key itself instead of a
        /// placeholder text.
        /// </summary>
        public string getLocalizedString(ICardPoolReference poolRef, string strKey, string language) {
            if (!tryGetCardPool(poolRef, out var pool)) {
                return strKey;
            }
            return LocalizeHelper.localize(pool.localizedStringList, strKey, language);
        }

        public void setCardImagePath(ICardPoolReference poolRef, CardSkinData skin, string language, string translation) {
            if (skin == null) {
                return;
            }
            skin.imagePathKey = setCardPoolLocalizedResource(poolRef, skin.imagePathKey, language, translation);
        }

        public string getCardImagePath(ICardPoolReference poolRef, int id) {
            return getCardImagePath(poolRef, getCardSkin(poolRef, id));
        }

        public string getCardImagePath(ICardPoolReference poolRef, CardSkinData skin) {
            return getLocalizedImagePath(poolRef, skin, game.lang.getLanguage());
        }

        /// <summary>
        /// The card-skin overload of the image path lookup. It returns null on a null skin or a
        /// missing pool, like the buff version.
        /// </summary>
        public string getLocalizedImagePath(ICardPoolReference poolRef, CardSkinData skin, string language) {
            if (skin == null) {
                return null;
            }
            if (!tryGetCardPool(poolRef, out var pool)) {
                return null;
            }
            return LocalizeHelper.localize(pool.localizedResourceList, skin.imagePathKey, language);
        }
        #endregion

        #region 卡池

        /// <summary>
        /// Pool-level text is stored in the info's own localizedStrings list rather than in a
        /// CardPool, so names can be translated without the full pool.
        /// </summary>
        public void setCardPoolName(CardPoolInfo info, string language, string translation) {
            if (info == null) {
                return;
            }
            info.cardPoolNameKey = setCardPoolInfoLocalizedString(info, info.cardPoolNameKey, language, translation);
        }

        public string getCardPoolName(CardPoolInfo info) {
            return getLocalizedCardPoolName(info, game.lang.getLanguage());
        }

        /// <summary>
        /// The serializable info keeps its name as plain text. The translation is found by scanning
        /// for an entry whose value equals that text and reading the current language from it. If
        /// no entry or translation matches, the raw name is returned.
        /// </summary>
        public string getCardPoolName(SerializableCardPoolInfo info) {
            if (info == null) {
                return game.lang._("未知卡池");
            }
            var str = info.cardPoolName;
            var language = game.lang.getLanguage();
            foreach (var item in info.localizedStrings) {
                if (item.value == str) {
                    if (item.dictionary.TryGetValue(language, out var translated)) {
                        return translated;
                    }
                }
            }
            return str;
        }

        /// <summary>
        /// A null reference gives the translated "unknown pool" text. Otherwise the info is
        /// resolved from the reference and named in the current language.
        /// </summary>
        public string getCardPoolName(ICardPoolReference poolRef) {
            if (poolRef == null) {
                return game.lang._("未知卡池");
            }
            return getLocalizedCardPoolName(getCardPoolInfo(poolRef), game.lang.getLanguage());
        }

        /// <summary>
        /// A null info gives the translated "unknown pool" text; otherwise the lookup is left to
        /// the info itself.
        /// </summary>
        public string getLocalizedCardPoolName(CardPoolInfo info, string language) {
            if (info == null) {
                return game.lang._("未知卡池");
            }
            return info.getCardPoolName(language);
        }

        public void setCardPoolImagePath(CardPoolInfo info, string language, string translation) {
            if (info == null) {
                return;
            }
            info.imageResPathKey = setCardPoolInfoLocalizedResource(info, info.imageResPathKey, language, translation);
        }

        public string getCardPoolImagePath(CardPoolInfo info) {
            return getLocalizedCardPoolImagePath(info, game.lang.getLanguage());
        }

        /// <summary>
        /// Returns null for a null info, so a missing pool image path has to be handled by the
        /// caller.
        /// </summary>
        public string getLocalizedCardPoolImagePath(CardPoolInfo info, string language) {
            if (info == null) {
                return null;
            }
            return info.getCardPoolImagePath(language);
        }

        /// <summary>
        /// Returns the first resource entry whose value equals key. It returns null when the pool
        /// is missing or no entry matches.
        /// </summary>
        public LocalizedResource getLocalizedResourceFromPool(ICardPoolReference poolRef, string key) {
            if (!tryGetCardPool(poolRef, out var pool)) {
                return null;
            }
            return pool.localizedResourceList.FirstOrDefault(res => res.value == key);
        }

        #endregion

        
        #endregion

        #region 批量本地化
        // 本地化信息格式
        // key为key
        // value为<语言，翻译>

        private string setLocalizedString(List<LocalizedString> set, string key, string language, string translation) {
            // "SOURCE" means the text itself is the key. The translation is returned to become the
            // caller's new key, and no list entry is created. For example, setting "SOURCE" to
            // "Burn" makes the name key "Burn", and a later "en" translation is stored under
            // "Burn".
            if (language == "SOURCE") {
                return translation;
            }
            // For any other language, the entry for key is found or created, so the first
            // translation of a new key adds it to the list. The key is returned unchanged.
            var localized = LocalizeHelper.getLocalizedObject(set, key);
            if (localized == null) {
                localized = new LocalizedString(key);
                set.Add(localized);
            }
            localized.setTranslation(language, translation);
            return key;
        }

        /// <summary>
        /// The resource counterpart of setLocalizedString, with the same "SOURCE" rule and
        /// find-or-create behaviour over LocalizedResource entries.
        /// </summary>
        private string setLocalizedResource(List<LocalizedResource> set, string key, string language, string translation) {
            if (language == "SOURCE") {
                return translation;
            }
            var localized = LocalizeHelper.getLocalizedObject(set, key);
            if (localized == null) {
                localized = new LocalizedResource(key);
                set.Add(localized);
            }
            localized.setTranslation(language, translation);
            return key;
        }


        /// <summary>
        /// When the pool cannot be resolved, the key is returned unchanged, so the caller's
        /// assignment leaves the skin as it was.
        /// </summary>
        private string setCardPoolLocalizedString(ICardPoolReference poolRef, string key, string language, string translation) {
            if (!tryGetCardPool(poolRef, out var pool)) {
                return key;
            }
            return setLocalizedString(pool.localizedStringList, key, language, translation);
        }

        private string setCardPoolLocalizedResource(ICardPoolReference poolRef, string key, string language, string translation) {
            if (!tryGetCardPool(poolRef, out var pool)) {
                return key;
            }
            return setLocalizedResource(pool.localizedResourceList, key, language, translation);
        }

        /// <summary>
        /// A null info returns the key unchanged, so the assignment in the caller does nothing.
        /// </summary>
        private string setCardPoolInfoLocalizedString(CardPoolInfo cardPoolInfo, string key, string language, string translation) {
            if (cardPoolInfo == null) {
                return key;
            }
            return setLocalizedString(cardPoolInfo.localizedStrings, key, language, translation);
        }

        private string setCardPoolInfoLocalizedResource(CardPoolInfo cardPoolInfo, string key, string language, string translation) {
            if (cardPoolInfo == null) {
                return key;
            }
            return setLocalizedResource(cardPoolInfo.localizedResources, key, language, translation);
        }
        #endregion

        #region 外部翻译

        (I18n, CultureInfo[]) getOrLoadCardPoolI18n(CardPoolInfo poolInfo, CardPool pool) {
            // 先看看这个卡池是否需要加载翻译
            if (cardPoolI18nDict.TryGetValue(poolInfo.cardPoolId, out var translation)) {
                return translation;
            }
            string prefix = null;
            // Only pool id 1 has external catalogs. Every other pool gets (null, null), and that
            // result is not cached.
            if (poolInfo.cardPoolId == 1) {
                prefix = cardPoolMoPrefixClassic;
            } else {
                return (null, null);
            }

            // 为各个翻译加载文件
            try {
                IEnumerable<string> files;
                const string postfix = "*.mo";
                // In the editor, unless streaming assets are enabled for it, the catalog list
                // comes from the editor folder; otherwise it comes from streaming assets.
                if (Application.isEditor && !_enableStreamingAssetsInEditor) {
                    files = game.fileManager.getFiles(Path.GetFullPath(editorCardPoolMoDirectory), postfix);
                } else {
                    files = game.fileManager.getStreamingFiles(cardPoolMoDirectory, postfix);
                }
                var i18n = new I18n();
                var cultures = new List<CultureInfo>();
                foreach (var filePath in files) {
                    // Takes the language tag from a file name of the form "<prefix>.<lang>.mo".
                    // For example, "<prefix>.zh_CN.mo" gives "zh_CN", which becomes culture
                    // "zh-CN" below. Files that do not match are ignored.
                    var match = Regex.Match(filePath, $@"{prefix}\.([a-zA-Z\-_]+)\.mo");
                    if (match.Success) {
                        var language = match.Groups[1].Value;
                        var file = Path.Combine(cardPoolMoDirectory, $"{prefix}.{language}.mo");
                        // Underscores are turned into hyphens so that the tag forms a name
                        // CultureInfo can accept.
                        var culture = new CultureInfo(language.Replace('_', '-'));
                        i18n.LoadFile(file, culture);
                        cultures.Add(culture);
                    }
                }
                var tr = (i18n, cultures.ToArray());
                // Added only after every file has loaded. A failure partway through therefore
                // stores nothing, and the next call tries again.
                cardPoolI18nDict.Add(poolInfo.cardPoolId, tr);
                return tr;
            } catch (Exception e) {
                // Any error while listing or loading files is logged with the pool's name, and the
                // caller receives (null, null).
                Debug.LogError("加载卡池" + getCardPoolName(poolInfo) + "翻译文件失败：" + e.Message);
            }
            return (null, null);
        }

        /// <summary>
        /// Copies translations from the cached catalogs into the pool's localized string list,
        /// keyed by culture name such as "zh-CN". It does nothing when no catalog is available for
        /// the pool.
        /// </summary>
        void importCardPoolI18n(CardPoolInfo cardPoolInfo, CardPool cardPool) {
            var (i18n, cultures) = getOrLoadCardPoolI18n(cardPoolInfo, cardPool);
            if (i18n == null) {
                return;
            }
            // Finds or creates the entry for key and sets the translation for one language. Empty
            // keys are skipped, so skins without a subname or description add no entries.
            void updateLocalizedString(string language, string key, string value) {
                if (string.IsNullOrEmpty(key)) {
                    return;
                }
                var old = cardPool.getLocalizedString(key);
                if (old == null) {
                    old = new LocalizedString(key);
                    cardPool.localizedStringList.Add(old);
                }
                old.setTranslation(language, value);
            }
            // Each catalog is read with context strings that keep card names, subnames and
            // descriptions (and buff names and descriptions) apart, even when two of them share
            // the same key text.
            foreach (var culture in cultures) {
                var catalog = i18n.GetCatalog(culture);
                // 导入卡牌翻译
                foreach (var card in cardPool.cardDefineList) {
                    // Only cards that have a skin are translated, and the first skin with a
                    // matching id is used.
                    var skin = cardPool.cardSkinList.FirstOrDefault(s => s.id == card.id);
                    if (skin != null) {
                        var name = catalog.GetParticularString(cardNameContext, skin.nameKey);
                        var subname = catalog.GetParticularString(cardSubnameContext, skin.subnameKey);
                        var desc = catalog.GetParticularString(cardDescContext, skin.descKey);
                        updateLocalizedString(culture.Name, skin.nameKey, name);
                        updateLocalizedString(culture.Name, skin.subnameKey, subname);
                        updateLocalizedString(culture.Name, skin.descKey, desc);
                    }
                }
                // 导入增益翻译
                foreach (var buff in cardPool.buffDefineList) {
                    // Buff skins are matched by buffId rather than by id, the same rule that
                    // getBuffName uses.
                    var skin = cardPool.buffSkinList.FirstOrDefault(s => s.buffId == buff.id);
                    if (skin != null) {
                        var name = catalog.GetParticularString(buffNameContext, skin.nameKey);
                        var desc = catalog.GetParticularString(buffDescContext, skin.descKey);
                        updateLocalizedString(culture.Name, skin.nameKey, name);
                        updateLocalizedString(culture.Name, skin.descKey, desc);
                    }
                }
            }
        }
        #endregion

        #region 关键词

        /// <summary>
        /// Registers the built-in keywords when the manager wakes, before any description lookup
        /// needs them.
        /// </summary>
        void onAwake_Keywords() {
            loadBuiltinKeywords();
        }

        /// <summary>
        /// 增加关键词描述信息，以便卡牌描述中自动插入关键词文本
        /// </summary>
        /// <param name="key">关键词NameKey</param>
        /// <param name="name">名称</param>
        /// <param name="desc">描述</param>
        public void addKeywordInfo(string key, string name, string desc) {
            // Keywords added without a type are recorded with the bool evaluation type.
            addKeywordInfo(key, name, desc, typeof(bool));
        }

        /// <summary>
        /// 增加关键词描述信息，以便卡牌描述中自动插入关键词文本
        /// </summary>
        /// <param name="key">关键词NameKey</param>
        /// <param name="name">名称</param>
        /// <param name="desc">描述</param>
        /// <param name="type">求值类型</param>
        public void addKeywordInfo(string key, string name, string desc, Type type) {
            // The entry is keyed by its name key, which is the same key used later by
            // tryGetKeywordInfo and getKeywordsInDescription.
            keywordInfos.Add(key, new KeywordInfo {
                name = name,
                desc = desc,
                key = key,
                type = type
            });
        }

        public bool tryGetKeywordInfo(string keyword, out KeywordInfo info) {
            return keywordInfos.TryGetValue(keyword, out info);
        }

        /// <summary>
        /// Returns null when the keyword is not registered, instead of an out flag.
        /// </summary>
        public KeywordInfo getKeywordInfo(string keyword) {
            if (this.tryGetKeywordInfo(keyword, out var info)) {
                return info;
            }
            return null;
        }

        /// <summary>
        /// 批量获取关键词文本
        /// </summary>
        /// <param name="keywords"></param>
        /// <param name="names"></param>
        /// <param name="descs"></param>
        public void getKeywordTexts(string[] keywords, out string[] names, out string[] descs) {
            // A null array gives count 0, so both outputs come back as empty arrays.
            int count = keywords?.Length ?? 0;
            names = new string[count];
            descs = new string[count];
            for (int i = 0; i < count; i++) {
                var keyword = keywords[i];
                // A null keyword leaves null at the same index in both outputs, so the three
                // arrays stay aligned.
                if (keyword == null)
                    continue;
                names[i] = this.getKeywordName(keyword);
                descs[i] = this.getKeywordDesc(keyword);
            }
        }

        /// <summary>
        /// 获取关键词名称
        /// </summary>
        /// <param name="keyword">关键词名称</param>
        /// <returns></returns>
        public string getKeywordName(string keyword) {
            if (this.tryGetKeywordInfo(keyword, out var info)) {
                // The stored name is translated under the keyword-name context, and an unknown
                // keyword gets a translated placeholder in the same context.
                return game.lang._p("关键词名称", info.name);
            }
            return game.lang._p("关键词名称", "未知关键词");
        }

        /// <summary>
        /// 获取关键词的解释
        /// </summary>
        /// <param name="keyword"></param>
        /// <returns></returns>
        public string getKeywordDesc(string keyword) {
            if (this.tryGetKeywordInfo(keyword, out var info)) {
                // Descriptions use their own context. An unknown keyword gets the translated
                // KEYWORD_DESC_UNKNOWN text.
                return game.lang._p(CONTEXT_KEYWORD_DESCRIPTION, info.desc);
            }
            return game.lang._p(CONTEXT_KEYWORD_DESCRIPTION, KEYWORD_DESC_UNKNOWN);
        }

        /// <summary>
        /// 获取描述中出现的关键词列表
        /// </summary>
        /// <param name="desc"></param>
        /// <returns></returns>
        public string[] getKeywordsInDescription(string desc) {
            // A null or empty description yields an empty array without checking any keyword.
            if (string.IsNullOrEmpty(desc)) {
                return Array.Empty<string>();
            }
            var list = new List<string>();
            foreach (var keyword in keywordInfos.Keys) {
                var name = getKeywordName(keyword);
                // For each registered keyword, its translated name is inserted into the translated
                // KEYWORD_MATCH_PATTERN and matched against desc. This costs one regex match per
                // registered keyword, and results follow the order of the registry's keys.
                var pattern = game.lang._(KEYWORD_MATCH_PATTERN, name);
                if (Regex.IsMatch(desc, pattern)) {
                    list.Add(keyword);
                }
            }
            return list.ToArray();
        }
        #endregion
    }
}
