/*
 * Loads card pool files from disk or streaming assets into dictionaries, and manages the skins,
 * effect types and event definitions of loaded pools, along with export and import through file
 * dialogs. loadCardPoolInfosToDict reads only the header info of each file through
 * loadCardPoolInfoToDict. loadCardPoolToDict parses a whole pool, loads its dependencies first by
 * recursion, then stores, fixes and localizes it. Both loaders pass through
 * removeConflictCardPoolInfo, which keeps at most one local and one non-local path per pool id in
 * the info dictionary. The skin and event helpers find pools through tryGetCardPool and read or
 * edit their lists in place.
 */
using BJSYGameCore;
using BJSYGameCore.UI.Components;
using Controllers;
using MoonSharp.Interpreter;
using MukioI18n;
using SFB;
using Network;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using TouhouCardEngine;
using TouhouCardEngine.Interfaces;
using TouhouCardEngine.Shared;
using TouhouHeartstone;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Serialization;
using static Controllers.ModifierHintPresets;
using System.IO;
using System.IO.Compression;

namespace Game {
	using UI;

	public partial class CardManager : Manager {

		/// <summary>
		/// Read-only views of backing fields; prepareCardpoolDir combines cardPoolDirName with the
		/// persistent data path.
		/// </summary>
		public string cardPoolDirName => _cardPoolDirName;
		public string editorCardPoolDirName => _editorCardPoolDirName;
		public string cardPoolFilePostfix => _cardPoolFilePostfix;

		public long[] standardCardPoolsId => _standardCardPoolsId;
		/// <summary>
		/// Visits the pool in a fixed order: each card's generated effects, each buff's effects,
		/// the action defines, then the rule logics. A null callback skips its whole category
		/// because of the ?.Invoke calls.
		/// </summary>
		void iterateActionGraphs(CardPool cardPool, Action<CardDefine, GeneratedEffect> cardAction, Action<BuffDefine, GeneratedEffect> buffAction, Action<GeneratedActionDefine> defineAction, Action<GeneratedRuleLogic> ruleLogicAction) {
			foreach (var card in cardPool.cardDefineList) {
				foreach (var effect in card.getGeneratedEffects()) {
					cardAction?.Invoke(card, effect);
				}
			}
			foreach (var buff in cardPool.buffDefineList) {
				foreach (var effect in buff.effectList) {
					buffAction?.Invoke(buff, effect);
				}
			}
			foreach (var define in cardPool.actionDefineList) {
				defineAction?.Invoke(define);
			}
			foreach (var rule in cardPool.ruleLogicList) {
				ruleLogicAction?.Invoke(rule);
			}
		}

		/// <summary>
		/// Removes every entry whose pool id matches and whose path has the same local-or-not
		/// status as isLocal. For example, with {a(local): id 5, b(streaming): id 5}, calling with
		/// id 5 and isLocal true removes only a, so a local copy and a non-local copy of one pool
		/// can coexist.
		/// </summary>
		void removeConflictCardPoolInfo(Dictionary<string, CardPoolInfo> targetDict, long cardPoolId, bool isLocal) {
			var toRemoveCardPoolPaths = targetDict.Where(kv => {
				var cardPoolInfo = kv.Value;
				return cardPoolInfo.cardPoolId == cardPoolId && isLocalCardPoolPath(kv.Key) == isLocal;
			}).Select(kv => kv.Key).ToArray();
			foreach (var path in toRemoveCardPoolPaths) {
				targetDict.Remove(path);
			}
		}

		/// <summary>
		/// Keeps only the localized entries whose value is among the keys gathered from the info.
		/// Anything the info no longer refers to is dropped from both lists.
		/// </summary>
		void removeInfoInvalidLocalizations(CardPoolInfo cardPoolInfo) {
			var localizedStringKeys = getCardPoolInfoLocalizedStringKeys(cardPoolInfo);
			var localizedResourceKeys = getCardPoolInfoLocalizedResourceKeys(cardPoolInfo);

			cardPoolInfo.localizedStrings.RemoveAll(localized => {
				var isValid = localizedStringKeys.Contains(localized.value);
				return !isValid;
			});
			cardPoolInfo.localizedResources.RemoveAll(localized => {
				var isValid = localizedResourceKeys.Contains(localized.value);
				return !isValid;
			});
		}

		/// <summary>
		/// Same pruning as removeInfoInvalidLocalizations, applied to the full pool's string and
		/// resource lists.
		/// </summary>
		void removeInvalidLocalizations(CardPool cardPool) {
			string[] localizedStringKeys = getCardPoolLocalizedStringKeys(cardPool);
			string[] localizedResourceKeys = getCardPoolLocalizedResourceKeys(cardPool);

			cardPool.localizedStringList.RemoveAll(localized => {
				bool isValid = localizedStringKeys.Contains(localized.value);
				return !isValid;
			});
			cardPool.localizedResourceList.RemoveAll(localized => {
				var isValid = localizedResourceKeys.Contains(localized.value);
				return !isValid;
			});
		}

		/// <summary>
		/// Makes sure the card pool, texture and sound folders exist under the persistent data path
		/// before files are read from them or written to them.
		/// </summary>
		void prepareCardpoolDir() {
			string cardPoolDirPath = Path.Combine(_persistentDataPath, cardPoolDirName);
			string textureDirPath = Path.Combine(_persistentDataPath, textureDirName);
			string soundDirPath = Path.Combine(_persistentDataPath, soundDirName);
			if (!Directory.Exists(cardPoolDirPath)) {
				Directory.CreateDirectory(cardPoolDirPath);
			}
			if (!Directory.Exists(textureDirPath)) {
				Directory.CreateDirectory(textureDirPath);
			}
			if (!Directory.Exists(soundDirPath)) {
				Directory.CreateDirectory(soundDirPath);
			}
		}

		/// <summary>
		/// 使用路径填充卡池信息字典
		/// </summary>
		async Task loadCardPoolInfosToDict(Dictionary<string, CardPoolInfo> targetDict, string[] fileList) {
			Debug.Log($"开始读取卡池信息");
			// Clearing first means the dictionary ends up holding only the files in this list.
			targetDict.Clear();

			// Files load one at a time in list order, so each file's conflict removal sees the
			// earlier entries; of two local files with the same pool id, the later one stays.
			for (int i = 0; i < fileList.Length; i++) {
				string filePath = fileList[i];
				await loadCardPoolInfoToDict(targetDict, filePath);
			}

			// Old-format migration runs only after every file is loaded, because dependency ids
			// are resolved against the whole dictionary. An id matches every info with that pool
			// id, so a pool present at both a local and a non-local path yields two references,
			// and an id with no match yields none.
			foreach (var kv in targetDict) {
				var poolInfo = kv.Value;
				if (poolInfo.dependencyRefs == null && poolInfo.dependencies != null) {
					// 旧格式
					var depRefs = poolInfo.dependencies.SelectMany(depPoolId => targetDict.Values.Where(p => p.cardPoolId == depPoolId))
						.Select(poolInfo => CardPoolReferenceHelper.ToReference(poolInfo));
					poolInfo.dependencies = null;
					poolInfo.dependencyRefs = depRefs.ToArray();
				}
			}

			Debug.Log($"卡池信息读取完毕，共{fileList.Length}个卡池");
		}

		async Task<CardPoolInfo> loadCardPoolInfoToDict(Dictionary<string, CardPoolInfo> targetDict, string path) {
			try {
				Debug.Log($"开始读取卡池信息{path}");

				// relativePath is used only by the text branch below, where the streaming reader
				// takes the relative path and not the full one.
				bool isStreamingAsset = path.isStreamingAssetsPath(out var relativePath);

				// 校验文件magic和版本是不是和卡池格式对应
				// 不是的话当Text格式读
				using (Stream fileStream = 
					   isStreamingAsset
					   ? await game.fileManager.getStreamingFileStreamAsync(path) 
					   : await game.fileManager.getFileStreamAsync(path)) {

					// 读取magic (2) + 信息长度 (2) + 1 字节
					byte[] lenBytes = new byte[5];
					// Reads the 5-byte header that decides whether the file is binary or text.
					fileStream.Read(lenBytes, 0, lenBytes.Length);

					const int INFO_LENGTH_READ_LENGTH = 5;
					// The file counts as binary when its first two bytes are 'z' and 'p'; anything
					// else is read as a text pool. Bytes 2 and 3 hold the JSON info length as an
					// Int16 in machine byte order: bytes 0x10,0x00 on a little-endian machine give
					// 16.
					if (lenBytes.Length == INFO_LENGTH_READ_LENGTH && lenBytes[0] == 'z' && lenBytes[1] == 'p') {
						// 二进制卡池
						int jsonLength = BitConverter.ToInt16(lenBytes, 2);

						byte[] jsonBuffer = new byte[jsonLength];
						fileStream.Read(jsonBuffer, 0, jsonLength);

						CardPoolInfo poolInfo;
						try {
							// A deserialization error is wrapped as a FormatException, and the
							// outer catch logs it and returns null.
							poolInfo = JsonHelper.fromBytes<SerializableCardPoolInfo>(jsonBuffer).toInfo();
						} catch (Exception e) {
							throw new FormatException($"反序列化卡池信息{path}失败：{e}", e);
						}

						// The conflict removal must come before Add. Add throws if this exact path
						// is already a key, and the outer catch turns that into a logged error and
						// a null result.
						removeConflictCardPoolInfo(targetDict, poolInfo.cardPoolId, isLocalCardPoolPath(path));
						targetDict.Add(path, poolInfo);

						// The author key and timestamp are taken from the pool id and used only
						// for the log line.
						var author = SnowflakeGenerator.GetPlayerKeyFromId(poolInfo.cardPoolId);
						DateTime time = SnowflakeGenerator.GetTimestampFromId(poolInfo.cardPoolId);
						Debug.Log($"读取路径：{path}上的卡池{poolInfo}完毕，作者：{author}，时间戳：{time}");

						return poolInfo;
					} else {
						// 文本卡池
						string[] fileContent;

						if (isStreamingAsset) {
							// The reader is called with 0 and 1, and only fileContent[0] is used
							// as the info text.
							fileContent = await game.fileManager.readStreamingTextFile(relativePath, 0, 1);
						} else {
							fileContent = await game.fileManager.readTextFile(path, 0, 1);
						}

						// An empty file logs a warning and returns null without changing the
						// dictionary.
						if (fileContent == null || fileContent.Length < 1) {
							Debug.LogWarning($"读取卡池信息{path}为空");
							return null;
						}
						var poolInfo = parseCardPoolInfo(fileContent[0]);

						removeConflictCardPoolInfo(targetDict, poolInfo.cardPoolId, isLocalCardPoolPath(path));
						targetDict.Add(path, poolInfo);

						var author = SnowflakeGenerator.GetPlayerKeyFromId(poolInfo.cardPoolId);
						DateTime time = SnowflakeGenerator.GetTimestampFromId(poolInfo.cardPoolId);
						Debug.Log($"读取路径：{path}上的卡池{poolInfo}完毕，作者：{author}，时间戳：{time}");

						return poolInfo;
					}
				}
			} catch (Exception e) {
				// Every failure is logged here and becomes a null result, so callers cannot tell
				// an empty file from a broken one.
				Debug.LogError($"读取卡池信息{path}失败：{e}");
			}
			return null;
		}

		/// <summary>
		/// 使用路径填充卡池字典
		/// </summary>
		async Task<(CardPoolInfo info, CardPool cardPool)> loadCardPoolToDict(Dictionary<string, CardPoolInfo> infoDict, Dictionary<ICardPoolReference, CardPool> poolDict, string path, bool handleException = false) {
			try {
				Stream stream;
				if (path.isStreamingAssetsPath(out var relativePath)) {
					stream = await game.fileManager.getStreamingFileStreamAsync(path);
				} else {
					stream = await game.fileManager.getFileStreamAsync(path);
				}

				using (stream) {
					// An empty or missing stream throws like any other error and is handled
					// according to handleException.
					if (stream is null || stream.Length <= 0) {
						throw new FileLoadException($"卡池文件{path}为空");
					}
					// The same open stream is passed on to parseCardPoolStream below, so the info
					// and the pool body come from one read of the file.
					var (cardPoolInfo, isBinary) = parseCardPoolInfo(stream);

					removeConflictCardPoolInfo(infoDict, cardPoolInfo.cardPoolId, isLocalCardPoolPath(path));
					// The indexer overwrites an existing entry for this path, whereas
					// loadCardPoolInfoToDict uses Add, which throws on duplicates.
					infoDict[path] = cardPoolInfo;

					// 加载卡池依赖
					if (cardPoolInfo.dependencyRefs != null && cardPoolInfo.dependencyRefs.Length > 0) {
						// Dependencies load depth first, before this pool's body is parsed. A
						// dependency is skipped when it has no path (a built-in pool) or is
						// already in poolDict.
						foreach (var depRef in cardPoolInfo.dependencyRefs) {
							string depPath = getCardPoolPath(depRef);
							// 没有路径的是内置卡池
							if (!string.IsNullOrEmpty(depPath) && !poolDict.ContainsKey(depRef)) {
								// handleException passes down, so with false a failing dependency
								// aborts the loading of this pool too.
								await loadCardPoolToDict(infoDict, poolDict, depPath, handleException);
							}
						}
					}

					CardPool cardPool = parseCardPoolStream(cardPoolInfo, isBinary, stream);
					// The pool is keyed by a reference built from its info, so later lookups must
					// build an equal reference.
					poolDict[CardPoolReferenceHelper.ToReference(cardPoolInfo)] = cardPool;

					// Fixing and i18n import run after the pool is already in poolDict, in this
					// order.
					await fixCardPool(cardPoolInfo, cardPool);
					importCardPoolI18n(cardPoolInfo, cardPool);

					var author = SnowflakeGenerator.GetPlayerKeyFromId(cardPoolInfo.cardPoolId);
					DateTime time = SnowflakeGenerator.GetTimestampFromId(cardPoolInfo.cardPoolId);
					Debug.Log($"加载卡池{cardPoolInfo}成功，卡池作者：{author}，时间戳：{time}");
					return (cardPoolInfo, cardPool);
				}
			} catch (Exception e) {
				// With handleException set, the failure is logged and (null, null) is returned;
				// otherwise throw; rethrows with the original stack.
				if (handleException) {
					Debug.LogError($"卡池{path}加载失败：{e}");
					return (null, null);
				} else {
					throw;
				}
			}
		}

		/// <summary>
		/// Builds a new skin for the card but does not add it to the pool; callers pass it to
		/// addCardSkin. The skinId is one past the highest existing id: existing ids 1 and 3 give
		/// 4, and no skins give 1. Throws KeyNotFoundException when no local pool has this id.
		/// </summary>
		public CardSkinData createSkin(long cardPoolId, int cardDefineId) {
			var poolRef = getLocalCardPoolReference(cardPoolId);
			if (tryGetCardPool(poolRef, out var pool)) {
				var skin = new CardSkinData() {
					id = cardDefineId,
					skinName = "新建皮肤"
				};
				var skins = getAllCardSkins(poolRef, cardDefineId);
				IEnumerable<int> skinIds = skins.GroupBy(c => c.skinId).Select(g => g.Key);
				if (skinIds.Count() > 0) {
					skin.skinId = skinIds.Max() + 1;
				} else {
					skin.skinId = 1;
				}
				return skin;
			} else {
				throw new KeyNotFoundException($"不存在卡池{cardPoolId}");
			}
		}

		public CardSkinData[] cloneCardSkins(ICardPoolReference poolRef, int cardId) {
			return cloneCardSkins(getAllCardSkins(poolRef, cardId));
		}

		/// <summary>
		/// Each skin is copied with the CardSkinData copy constructor, so editing the result does
		/// not touch the array passed in.
		/// </summary>
		public CardSkinData[] cloneCardSkins(CardSkinData[] skins) {
			return Array.ConvertAll(skins, s => new CardSkinData(s));
		}

		/// <summary>
		/// Appends without checking for an existing skin with the same card and skin id.
		/// </summary>
		public void addCardSkin(long cardPoolId, CardSkinData cardSkin) {
			var cardPool = getLocalCardPool(cardPoolId);
			if (cardPool is null) {
				throw new KeyNotFoundException($"不存在卡池{cardPoolId}");
			}
			cardPool.cardSkinList.Add(cardSkin);
		}

		public void removeAllCardSkins(long cardPoolId, int cardDefineId) {
			var cardPool = getLocalCardPool(cardPoolId);
			if (cardPool is null) {
				throw new KeyNotFoundException($"不存在卡池{cardPoolId}");
			}
			// Removes every skin of this card, whatever its skinId.
			cardPool.cardSkinList.RemoveAll(s => s.id == cardDefineId);
		}

		public void removeSkin(long cardPoolId, int cardDefineId, int skinId) {
			var cardPool = getLocalCardPool(cardPoolId);
			if (cardPool != null) {
				cardPool.cardSkinList.RemoveAll(s => s.id == cardDefineId && s.skinId == skinId);
			} else {
				throw new KeyNotFoundException($"不存在卡池{cardPoolId}");
			}
		}

		/// <summary>
		/// A null card yields null; otherwise the card's own pool is found and its default skin is
		/// looked up there.
		/// </summary>
		public CardSkinData getDefaultSkin(CardDefine cardDefine) {
			if (cardDefine == null) {
				return null;
			}
			var poolRef = getCardPoolReferenceOfCard(cardDefine);
			return getDefaultSkin(poolRef, cardDefine.id);
		}

		public CardSkinData getDefaultSkin(ICardPoolReference cardPoolRef, int cardId) {
			if (tryGetDefaultCardSkin(cardPoolRef, cardId, out var skin)) {
				return skin;
			}
			return null;
		}

		/// <summary>
		/// The default skin is the first matching skin in the pool's cardSkinList order, not the
		/// one with the lowest skinId.
		/// </summary>
		public bool tryGetDefaultCardSkin(ICardPoolReference cardPoolRef, int cardId, out CardSkinData skin) {
			if (cardPoolRef == null) {
				skin = null;
				return false;
			}
			var skinDatas = getAllCardSkins(cardPoolRef, cardId);
			skin = skinDatas.FirstOrDefault();
			return skin != null;
		}

		/// <summary>
		/// getCardSkin and tryGetCardSkin are plain aliases of the default-skin lookups.
		/// </summary>
		public CardSkinData getCardSkin(ICardPoolReference cardPoolRef, int cardId) {
			return getDefaultSkin(cardPoolRef, cardId);
		}

		public CardSkinData getCardSkin(CardDefine cardDefine) {
			return getDefaultSkin(cardDefine);
		}

		public bool tryGetCardSkin(ICardPoolReference cardPoolRef, int cardId, out CardSkinData skin) {
			return tryGetDefaultCardSkin(cardPoolRef, cardId, out skin);
		}

		/// <summary>
		/// Returns only the skins the pool defines itself; an unknown pool gives an empty array.
		/// </summary>
		public CardSkinData[] getAllCardSkins(ICardPoolReference cardPoolRef, int cardId) {
			var skins = new List<CardSkinData>();

			// 获取卡池自定义的皮肤
			if (tryGetCardPool(cardPoolRef, out var cardPool)) {
				skins.AddRange(cardPool.cardSkinList.Where(s => s.id == cardId));
			}
			return skins.ToArray();
		}

		/// <summary>
		/// Index 3 makes an aura, 2 an event effect, 1 a passive effect, and any other value,
		/// including out-of-range ones, an active effect. Init runs before the graph's nodes are
		/// defined with the local node definer.
		/// </summary>
		public GeneratedEffect createEffectByIndex(int index) {
			var ag = new ActionGraph();
			GeneratedEffect genEffect;
			if (index == 3) {
				genEffect = new GeneratedAura(ag);
			} else if (index == 2) {
				genEffect = new GeneratedEventEffect(ag);
			} else if (index == 1) {
				genEffect = new GeneratedPassiveEffect(ag);
			} else {
				genEffect = new GeneratedActiveEffect(ag);
			}
			genEffect.Init();
			INodeDefiner definer = getLocalNodeDefiner();
			ag.DefineNodes(definer);
			return genEffect;
		}

		public string[] getEffectNames() {
			// Each name is localized through game.lang._p with an empty context, in the order
			// stored in _effectTypeNames.
			return _effectTypeNames.Select(n => game.lang._p("", n)).ToArray();
		}

		/// <summary>
		/// Maps back to the indexes createEffectByIndex accepts; any effect type not listed gives
		/// 0.
		/// </summary>
		public int getEffectTypeIndex(GeneratedEffect effect) {
			if (effect is GeneratedAura) {
				return 3;
			} else if (effect is GeneratedEventEffect) {
				return 2;
			} else if (effect is GeneratedPassiveEffect) {
				return 1;
			} else {
				return 0;
			}
		}

		public static EventReference getEventReferenceOfGeneratedAction(ActionReference gen) {
			string name = GeneratedActionDefine.getEventName(gen);
			return new EventReference(gen.cardPoolId, name);
		}
		public static EventReference getEventReferenceOfAction(GeneratedActionDefine gen) {
			string name = gen.getEventName();
			return new EventReference(gen.cardPoolId, name);
		}
		/// <summary>
		/// Null arg or define gives null. Generated event defines resolve through their action
		/// reference, and all others get pool id 0 with the name from EventHelper.
		/// </summary>
		public static EventReference getEventReferenceOfEventArg(IEventArg arg) {
			if (arg is null || arg.define is null) { return null; }
			if(arg.define is GeneratedEventDefine e) {
				return getEventReferenceOfGeneratedAction(e.actionReference);
			}
			return new EventReference(0, EventHelper.getName(arg.define));
		}

		/*
		 * Get Event Definition
		 */
		public EventDefine getEventDefine(ICardPoolReference cardPoolRef, string name, bool includeHidden = true) {
			// Built-in pools are searched in the built-in defines, which is the only place
			// includeHidden applies. Other pools use their own eventDefineList, and an unknown
			// pool gives null.
			if (cardPoolRef is null) {
				return null;
			}
			if (isBuiltinCardPool(cardPoolRef)) {
				return EventDefineHelper.FindEventDefine(game.eventManager.getOrLoadBuiltinEventDefines(includeHidden), name);
			}
			if (tryGetCardPool(cardPoolRef, out var cardPool)) {
				return EventDefineHelper.FindEventDefine(cardPool.eventDefineList, name);
			}
			return null;
		}

		public EventDefine getLocalEventDefine(EventReference eventRef, bool includeHidden = true) {
			return getEventDefineInEnv(eventRef, getLocalCardPoolReferences(), includeHidden);
		}

		public EventDefine getEventDefineInEnv(EventReference eventRef, IEnumerable<ICardPoolReference> env, bool includeHidden = true) {
			if (eventRef == null) {
				return null;
			}
			// The pool id is resolved inside the given environment, so the same id can map to
			// different pools in different environments.
			ICardPoolReference cardPoolRef = getCardPoolReferenceInEnv(eventRef.cardPoolId, env);
			return getEventDefine(cardPoolRef, eventRef.eventName, includeHidden);
		}

		public EventDefine[] getEventDefines(ICardPoolReference cardPoolRef) {
			if (cardPoolRef is null) {
				return Array.Empty<EventDefine>();
			}
			if (tryGetCardPool(cardPoolRef, out var cardPool)) {
				return getEventDefines(cardPool);
			}
			return Array.Empty<EventDefine>();
		}

		/// <summary>
		/// Built-in defines come first, then each included pool's defines in argument order. A null
		/// array adds nothing, and an unknown pool adds an empty list.
		/// </summary>
		public EventDefine[] getAllEventDefines(bool includeHidden = true, params ICardPoolReference[] includedCardPools) {
			var defs = new List<EventDefine>();
			defs.AddRange(game.eventManager.getOrLoadBuiltinEventDefines(includeHidden));
			if (includedCardPools != null) {
				foreach (var poolRef in includedCardPools) {
					defs.AddRange(getEventDefines(poolRef));
				}
			}
			return defs.ToArray();
		}

		public EventTriggerTime getEventTriggerTime(ICardPoolReference cardPoolRef, string name, bool includeHidden = true) {
			// A null reference returns null at once, with no fallback to built-in events.
			if (cardPoolRef is null) {
				return null;
			}
			// The pool's own definitions take precedence; the built-in definitions are checked
			// only when the pool has no match or is not loaded.
			if (tryGetCardPool(cardPoolRef, out var cardPool)) {
				var time = EventDefineHelper.getEventTriggerTimeByName(cardPool.eventDefineList, name);
				if (time != null) {
					return time;
				}
			}
			var builtinTime = EventDefineHelper.getEventTriggerTimeByName(game.eventManager.getOrLoadBuiltinEventDefines(includeHidden), name);
			if (builtinTime != null) {
				return builtinTime;
			}
			return null;
		}

		public EventReference[] getLocalActionBindedEventsRecursive(ActionReference actionRef) {
			if (actionRef == null) {
				return null;
			}
			return getLocalActionBindedEventsRecursive(actionRef.cardPoolId, actionRef.defineId);
		}

		public EventReference[] getLocalActionBindedEventsRecursive(long poolId, int actionId) {
			return getActionBindedEventsRecursive(poolId, actionId, getLocalCardPoolReferences());
		}

		public EventReference[] getActionBindedEventsRecursive(ActionReference actionRef, IEnumerable<ICardPoolReference> poolSet) {
			if (actionRef == null) {
				return null;
			}
			return getActionBindedEventsRecursive(actionRef.cardPoolId, actionRef.defineId, poolSet);
		}

		public EventReference[] getActionBindedEventsRecursive(long poolId, int actionId, IEnumerable<ICardPoolReference> poolSet) {
			ICardPoolReference cardPoolRef = getCardPoolReferenceInEnv(poolId, poolSet);
			// Built-in actions are resolved by the event manager. An event-type generated action
			// returns its own event first, followed by the child events the event manager appends,
			// and any other action gives an empty array.
			if (isBuiltinCardPool(cardPoolRef)) {
				return game.eventManager.getBuiltinActionBindedEventsRecursive(actionId);
			}
			if (getActionDefine(cardPoolRef, actionId) is GeneratedActionDefine gen && gen.type == NodeDefineType.Event) {
				var evtRef = getEventReferenceOfAction(gen);
				var list = new List<EventReference>() { evtRef };
				game.eventManager.getActionChildrenEventsNonAlloc(gen, list);
				return list.ToArray();
			}
			return Array.Empty<EventReference>();
		}

		/// <summary>
		/// Does nothing when no local pool has this id; the same holds for removeEventDefine.
		/// </summary>
		void addEventDefine(long cardPoolId, EventDefine define) {
			var cardPoolRef = getLocalCardPoolReference(cardPoolId);
			if (tryGetCardPool(cardPoolRef, out var cardPool)) {
				cardPool.eventDefineList.Add(define);
			}
		}

		void removeEventDefine(long cardPoolId, string eventName) {
			var cardPoolRef = getLocalCardPoolReference(cardPoolId);
			if (tryGetCardPool(cardPoolRef, out var cardPool)) {
				// Removes every event define with this name, not only the first.
				cardPool.eventDefineList.RemoveAll(e => e.eventName == eventName);
			}
		}

		EventDefine[] getEventDefines(CardPool cardPool) {
			return cardPool.eventDefineList.ToArray();
		}

		public async Task<string> exportCardPool(CardPoolInfo cardPoolInfo) {
			if (cardPoolInfo == null) {
				return null;
			}
			// Built-in and innate pools cannot be exported; a dialog is shown and null returned.
			if (isBuiltinCardPool(cardPoolInfo.cardPoolId) || isInnateCardPool(cardPoolInfo)) {
				game.ui.dialog.ShowConfirm(game.i18n._("提示"),
					game.i18n._(ERROR_BUILTIN_CARDPOOL),
					null
				);
				return null;
			}
			string poolPath = null;
			// The file path is found by comparing each local info with the given one, and the
			// first match wins.
			foreach(var kv in _localCardPoolInfoDict) {
				if(CardPoolReferenceHelper.CompareCardPool(kv.Value, cardPoolInfo)) {
					poolPath = kv.Key;
					break;
				}
			}
			var cardPool = _localCardPoolDict[CardPoolReferenceHelper.ToReference(cardPoolInfo)];
			if(poolPath == null) { return null; }


			// The suggested file name is the pool name plus the pack extension. An empty result
			// from the save panel means the user cancelled, and null is returned.
			string defaultFileName = getCardPoolName(cardPoolInfo) + "." + CardPoolPackExt;
			var exportPath = StandaloneFileBrowser.SaveFilePanel("", "", defaultFileName, CardPoolPackExt);
			
			if (string.IsNullOrEmpty(exportPath)) {
				return null;
			}
			await exportCardPool(cardPoolInfo, poolPath, cardPool, exportPath);
			return exportPath;
		}

		/// <summary>
		/// Writes the bytes to the path picked in the save panel; cancelling gives null and writes
		/// nothing.
		/// </summary>
		public async Task<string> exportAnyFile(byte[] bytes, string defaultFileName, string extension) {
			var exportPath = StandaloneFileBrowser.SaveFilePanel("", "", defaultFileName, extension);

			if (string.IsNullOrEmpty(exportPath)) {
				return null;
			}
			await File.WriteAllBytesAsync(exportPath, bytes);
			return exportPath;
		}

		public async Task<bool> importCardPool() {
			// The panel allows a single selection, and an empty result means the user cancelled,
			// so false is returned.
			var paths = StandaloneFileBrowser.OpenFilePanel("", "", CardPoolPackExt, false);
			if(paths.Length == 0) { return false; }
			string path = paths[0];
			return await importCardPool(path);
		}
	}
}
