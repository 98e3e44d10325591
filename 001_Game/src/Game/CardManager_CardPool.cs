/*
 * Loads, saves, classifies and repairs card pools for the card manager. A pool file is read in two
 * calls: parseCardPoolInfo(Stream) reads the header and info and leaves the stream at the pool
 * body, then parseCardPoolStream reads the body. The body is read either as binary (marker,
 * length, info bytes, pool bytes) or as text (info JSON on the first line, pool JSON after it).
 * Text pools go through a version ladder of parsers, and newer serializable pools have their
 * per-language skins merged into one localized string table. fixCardPool rewrites the action
 * graphs of a loaded pool to current action references. The path and id checks decide whether a
 * pool is builtin, standard, local or hidden.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using BJSYGameCore;
using Controllers;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MukioI18n;
using TouhouCardEngine;
using TouhouCardEngine.Shared;
using TouhouHeartstone;
using UI;
using UnityEngine;

namespace Game
{
	public partial class CardManager : Manager
	{
		#region 卡池

		/// <summary> 返指定的卡池 </summary>
		public ICardPoolReference getCardPoolReferenceInEnv(long cardPoolId, IEnumerable<ICardPoolReference> set)
		{
			// A null set yields null even for the builtin pool id, because this check runs before
			// the builtin check.
			if (set == null)
			{
				return null;
			}

			// The builtin pool (id 0) is answered from the cached reference without searching the
			// set.
			if (isBuiltinCardPool(cardPoolId))
			{
				return builtinCardPoolReference;
			}

			ICardPoolReference res = set.FirstOrDefault(p => p.CardPoolID == cardPoolId);
			if (res != null)
			{
				return CardPoolReferenceHelper.ToReference(res);
			}

			return null;
		}

		/// <summary> 获取本地卡池的引用 </summary>
		public ICardPoolReference getLocalCardPoolReference(long cardPoolId)
		{
			// The pool being created is checked first and gets a fresh reference with version 0,
			// because it is not yet among the local pool infos.
			if (isCreatingCardPool(cardPoolId))
			{
				return new CardPoolReference(cardPoolId, 0);
			}

			if (isBuiltinCardPool(cardPoolId))
			{
				return builtinCardPoolReference;
			}

			// Searches by pool id over the values, not by dictionary key, so the key of
			// _localCardPoolInfoDict does not have to be the pool id.
			CardPoolInfo info = _localCardPoolInfoDict.Values.FirstOrDefault(p => p.cardPoolId == cardPoolId);
			if (info == null)
			{
				return null;
			}

			return CardPoolReferenceHelper.ToReference(info);
		}

		/// <summary> 获取所有的卡池的引用，用于比较两个环境是否相同 </summary>
		public ICardPoolReference[] getAllCardPoolReferences()
		{
			var res = getAllCardPoolInfos().Select(i => CardPoolReferenceHelper.ToReference(i)).ToArray();
			return res;
		}

		/// <summary> 获取所有本地卡池的引用 </summary>
		public ICardPoolReference[] getLocalCardPoolReferences()
		{
			var res = getLocalCardPoolInfos().Select(i => CardPoolReferenceHelper.ToReference(i)).ToArray();
			return res;
		}

		/// <summary>
		///     分析卡池中过期的节点
		/// </summary>
		/// <returns></returns>
		public ObsoleteNodeHintInfo[] getObsoleteNodeGraphs(CardPool cardPool)
		{
			// A set, so equal hints collected from several obsolete nodes of the same owner
			// collapse into one entry.
			HashSet<ObsoleteNodeHintInfo> list = new HashSet<ObsoleteNodeHintInfo>();
			// Each of the four callbacks walks the nodes of one kind of graph and tags any hit
			// with its owner: a card, buff, action define or rule.
			iterateActionGraphs(cardPool, checkCardEffect, checkBuffEffect, checkActionDefine, checkRuleLogic);
			var res = list.ToArray();
			return res;

			void checkObsoleteNode(Node node, ObsoleteNodeHintInfo hintInfo)
			{
				// Only action nodes refer to an action define. Other node kinds are never
				// reported.
				if (!(node is ActionNode actionNode))
				{
					return;
				}
				var define = getLocalActionDefine(actionNode.defineRef);
				// A node counts as obsolete when its define can no longer be resolved locally, or
				// when the define carries an obsolete message.
				if (define == null || define.obsoleteMsg != null)
				{
					list.Add(hintInfo);
				}
			}

			void checkCardEffect(CardDefine card, GeneratedEffect effect)
			{
				foreach (var node in effect.graph.nodes)
				{
					checkObsoleteNode(node, ObsoleteNodeHintInfo.card(card.id));
				}
			}

			void checkBuffEffect(BuffDefine buff, GeneratedEffect effect)
			{
				foreach (var node in effect.graph.nodes)
				{
					checkObsoleteNode(node, ObsoleteNodeHintInfo.buff(buff.id));
				}
			}

			void checkActionDefine(GeneratedActionDefine define)
			{
				foreach (var node in define.graph.nodes)
				{
					checkObsoleteNode(node, ObsoleteNodeHintInfo.action(define.defineId));
				}
			}

			void checkRuleLogic(GeneratedRuleLogic logic)
			{
				foreach (var node in logic.graph.nodes)
				{
					checkObsoleteNode(node, ObsoleteNodeHintInfo.rule(logic.id));
				}
			}
		}

		/// <summary>
		///     从json解析卡池信息
		/// </summary>
		public CardPoolInfo parseCardPoolInfo(string line)
		{
			try
			{
				// Tries the newer serializable info shape first. A BSON serialization error falls
				// back to reading the plain CardPoolInfo shape.
				var serInfo = JsonHelper.fromJson<SerializableCardPoolInfo>(line);
				return serInfo.toInfo();
			}
			catch (BsonSerializationException)
			{
				return JsonHelper.fromJson<CardPoolInfo>(line);
			}
		}

		/// <summary>
		///     从Stream解析卡池信息，并自动判断是否是二进制格式
		/// </summary>
		public (CardPoolInfo, bool) parseCardPoolInfo(Stream stream)
		{
			// Binary header: bytes 0–1 are the marker 'z','p', bytes 2–3 hold the info length as a
			// BitConverter Int16, and byte 4 is skipped. A header read shorter than 5 bytes counts
			// as text.
			byte[] headBuff = new byte[5];
			if (stream.Read(headBuff, 0, headBuff.Length) == 5 && headBuff[0] == 'z' && headBuff[1] == 'p')
			{
				// Example: with an info of 300 bytes, bytes 5–304 are the info and the pool body
				// starts at offset 305, which is where this read leaves the stream.
				short infoLength = BitConverter.ToInt16(headBuff, 2);
				headBuff = new byte[infoLength];
				stream.Read(headBuff, 0, infoLength);
				try
				{
					var serInfo = JsonHelper.fromBytes<SerializableCardPoolInfo>(headBuff);
					return (serInfo.toInfo(), true);
				}
				catch (System.Exception ex)
				{
					throw new FormatException($"反序列化卡池的信息失败：{ex}", ex);
				}
			}
			else
			{
				// Text format: rewinds to the start, because the 5-byte header probe consumed part
				// of the first line.
				stream.Seek(0, SeekOrigin.Begin);
				using StreamReader reader = new StreamReader(stream, Encoding.UTF8, true, 1024, true);
				try
				{
					string line = reader.ReadLine();
					// The reader buffers ahead, so the stream position is set by hand to the byte
					// length of the first line. This is where its line break begins.
					var offset = reader.CurrentEncoding.GetByteCount(line);
					stream.Seek(offset, SeekOrigin.Begin);
					char chr;
					// Skips the line break and any blank or control bytes. At end of stream
					// ReadByte gives -1, and cast to char that is neither control nor whitespace,
					// so the loop stops.
					do
					{
						chr = (char) stream.ReadByte();
					} while (char.IsControl(chr) || char.IsWhiteSpace(chr));

					// Steps back one byte so the next reader starts exactly at the first byte of
					// the pool body.
					stream.Seek(stream.Position - 1, SeekOrigin.Begin);
					var res = parseCardPoolInfo(line);
					return (res, false);
				}
				catch (System.Exception e)
				{
					throw new FormatException($"反序列化卡池失败：{e}", e);
				}
			}
		}

		/// <summary>
		///     从Stream解析卡池
		/// </summary>
		public CardPool parseCardPoolStream(CardPoolInfo cardPoolInfo, bool isBinary, Stream stream)
		{
			// The binary flag comes from parseCardPoolInfo(Stream). The stream must still be at
			// the position that call left, just past the info.
			if (isBinary)
			{
				// Takes every remaining byte as the pool body, from the current position to the
				// end.
				byte[] str = new byte[stream.Length - stream.Position];
				stream.Read(str, 0, str.Length);

				try
				{
					var seriPool = JsonHelper.fromBytes<SerializableCardPool>(str);
					// Skin languages are merged before conversion, the same step parseCardPool_v2
					// runs on JSON pools.
					fixSerializableCardPool(seriPool);
					var pool = seriPool.toCardPool(cardPoolInfo.cardPoolId, game, GraphTypes.getTypeByName);
					return pool;
				}
				catch (System.Exception e)
				{
					throw new FormatException($"反序列化卡池{getCardPoolName(cardPoolInfo)}失败：{e}", e);
				}
			}
			else
			{
				// Reads the remaining lines from the current position, so the info line consumed
				// earlier is not part of them.
				StreamReader reader = new StreamReader(stream);
				List<string> list = new List<string>();
				while (!reader.EndOfStream)
				{
					string line = reader.ReadLine();
					list.Add(line);
				}

				try
				{
					var cardPool = parseCardPool(cardPoolInfo, list.ToArray());
					return cardPool;
				}
				catch (System.Exception e)
				{
					throw new FormatException($"反序列化卡池失败：{e}", e);
				}
			}
		}

		/// <summary>
		///     解析卡池
		/// </summary>
		public CardPool parseCardPool(CardPoolInfo cardPoolInfo, string[] lines)
		{
			// The JSON helper is set up on first use, since this can run before anything else has
			// initialized it.
			if (!JsonHelper.isInited)
			{
				JsonHelper.init();
			}

			long cardPoolID = cardPoolInfo.cardPoolId;

			// The checks run from newest to oldest and the first match wins. versionNumber 2 or
			// more uses v2. versionNumber 1, or an older info whose version is at least 0.3, uses
			// the converter path.
			if (cardPoolInfo.versionNumber >= 2)
			{
				var json = String.Join("\n", lines);
				return parseCardPool_v2(json, cardPoolID);
			}

			// versionNumber is tested before the legacy version field, so a pool carrying both is
			// routed by versionNumber.
			if (cardPoolInfo.versionNumber >= 1 || cardPoolInfo.version >= CARD_POOL_VERSION_0_3)
			{
				var json = String.Join("\n", lines);
				return parseCardPool_v1(json, cardPoolID);
			}

			if (cardPoolInfo.version >= CARD_POOL_VERSION_0_2)
			{
				var json = String.Join("\n", lines);
				return parseCardPool_v0_12(json);
			}

			// Version 0.1 stores the whole pool on its first line, so only lines[0] is parsed.
			if (cardPoolInfo.version == CARD_POOL_VERSION_0_1)
			{
				return parseCardPool_v0_12(lines[0]);
			}

			// Anything older falls through to the line-per-section layout.
			return parseCardPool_v0_0(lines);
		}

		/// <summary>
		///     检查二进制是不是卡池的二进制
		/// </summary>
		public bool checkCardPoolHeaderBytes(byte[] data)
		{
			// Only the two-byte marker is checked. The length bytes and byte 4 are not validated.
			return data.Length >= 2 && data[0] == 'z' && data[1] == 'p';
		}

		/// <summary>
		///     尝试解析卡池的字节序列
		/// </summary>
		public bool tryParseCardPoolBytes(byte[] data, out CardPoolInfo cardPoolInfo, out CardPool cardPool)
		{
			using (MemoryStream stream = new MemoryStream(data))
			{
				return tryParseCardPoolBytesStream(stream, out cardPoolInfo, out cardPool);
			}
		}

		/// <summary>
		///     尝试解析卡池的字节流
		/// </summary>
		public bool tryParseCardPoolBytesStream(Stream stream, out CardPoolInfo cardPoolInfo, out CardPool cardPool)
		{
			// The outputs are cleared first, so they are null whenever false is returned.
			cardPoolInfo = null;
			cardPool = null;
			byte[] buffer = new byte[5];
			// The stream must be at the very start of the data, because the header is read from
			// the current position.
			stream.Read(buffer, 0, buffer.Length);
			if (!checkCardPoolHeaderBytes(buffer))
			{
				// False is returned only for a header mismatch. Failures in parsing the info or
				// the pool are thrown as exceptions, not reported through the return value.
				return false;
			}

			short infoLength = BitConverter.ToInt16(buffer, 2);
			buffer = new byte[infoLength];
			stream.Read(buffer, 0, buffer.Length);
			cardPoolInfo = parseCardPoolInfoBytes(buffer);

			// Unlike the binary branch of parseCardPoolStream, the body is converted without the
			// skin-language merge.
			buffer = new byte[stream.Length - stream.Position];
			stream.Read(buffer, 0, buffer.Length);
			cardPool = parseCardPoolBytes(cardPoolInfo.cardPoolId, buffer);
			return true;
		}

		/// <summary>
		///     从字节序列解析卡池的信息
		/// </summary>
		public CardPoolInfo parseCardPoolInfoBytes(byte[] bytes)
		{
			var seriInfo = JsonHelper.fromBytes<SerializableCardPoolInfo>(bytes);
			var info = seriInfo.toInfo();
			return info;
		}

		/// <summary>
		///     从字节序列解析卡池
		/// </summary>
		public CardPool parseCardPoolBytes(long cardPoolId, byte[] bytes)
		{
			var seriPool = JsonHelper.fromBytes<SerializableCardPool>(bytes);
			var pool = seriPool.toCardPool(cardPoolId, game, GraphTypes.getTypeByName);
			return pool;
		}

		/// <returns> cardPoolRef是否是内建卡池 </returns>
		public bool isBuiltinCardPool(ICardPoolReference cardPoolRef)
		{
			if (cardPoolRef == null)
			{
				return false;
			}

			return isBuiltinCardPool(cardPoolRef.CardPoolID);
		}

		/// <returns> cardPoolRef是否是内建卡池 </returns>
		public bool isBuiltinCardPool(long cardPoolId)
		{
			// Id 0 is reserved for the builtin pool. getCardPoolReferenceInEnv and
			// getLocalCardPoolReference short-circuit on the same test.
			return cardPoolId == 0;
		}

		/// <returns> cardPoolRef是否是标准卡池 </returns>
		public bool isInnateCardPool(ICardPoolReference cardPoolRef)
		{
			if (cardPoolRef == null)
			{
				return false;
			}

			return isInnateCardPool(cardPoolRef.CardPoolID);
		}

		/// <returns> cardPoolRef是否是标准卡池 </returns>
		public bool isInnateCardPool(long cardPoolId)
		{
			return _standardCardPoolsId.Contains(cardPoolId);
		}

		/// <summary>
		///     引用的卡池是不是被隐藏了
		/// </summary>
		public bool isCardPoolHidden(long cardPoolId)
		{
			// The pool currently being created is never hidden, whatever its path or id.
			if (_creatingCardPoolInfo != null && _creatingCardPoolInfo.cardPoolId == cardPoolId)
			{
				return false;
			}

			var localPoolRef = getLocalCardPoolReference(cardPoolId);
			if (localPoolRef != null)
			{
				// Both paths are switched to backslashes so that the prefix comparison does not
				// depend on the separator style.
				string poolPath = getCardPoolPath(localPoolRef)?.Replace("/", "\\");
				string editorDirPath = game.pve.getCardPoolFileDirectory()?.Replace("/", "\\");
				// A local pool stored under the pve card pool directory is hidden. Other pools
				// fall back to the explicit hidden-id set.
				if (!string.IsNullOrEmpty(poolPath) && poolPath.StartsWith(editorDirPath))
				{
					return true;
				}
			}

			return _hiddenCardPoolsId.Contains(cardPoolId);
		}

		/// <summary>
		///     卡池是不是本地卡池（第三方卡池）。如果是本地卡池，那么可以重命名或者删除
		/// </summary>
		public bool isLocalCardPoolPath(string path)
		{
			if (string.IsNullOrEmpty(path))
			{
				return false;
			}

			// 全部换成反斜杠
			path = path.Replace("/", "\\");

			// 检查是否是StreamingAssets或Resources
			if (PathExtensions.isStreamingAssetsPath(path, out _) || PathExtensions.isResourcesPath(path, out _))
			{
				return true;
			}

			if (Application.isEditor)
			{
				// 检查是否是编辑器路径
				var editorPath = Path.GetFullPath(_editorCardPoolDirName).Replace("/", "\\");
				if (path.StartsWith(editorPath))
				{
					return true;
				}
			}

			//检查是否是AppData路径
			var appDataPath = Path.Combine(_persistentDataPath, cardPoolDirName).Replace("/", "\\");
			// Matches both a relative path that starts with the card pool directory name and an
			// absolute path under the persistent data directory.
			if (path.StartsWith(cardPoolDirName) || path.StartsWith(appDataPath))
			{
				return true;
			}

			//检查是否是编辑器路径
			var editorPath2 = Path.Combine(_persistentDataPath, game.pve.directory).Replace("/", "\\");
			// The same two forms are accepted for the pve directory.
			if (path.StartsWith(game.pve.directory) || path.StartsWith(editorPath2))
			{
				return true;
			}

			return false;
		}

		/// <summary>
		///     卡池是不是本地卡池（第三方卡池）。如果是本地卡池，那么可以重命名或者删除
		/// </summary>
		public bool isLocalCardPool(ICardPoolReference cardPoolRef)
		{
			if (cardPoolRef == null)
			{
				return false;
			}

			// Builtin, standard and being-created pools count as local without looking at any file
			// path.
			if (isBuiltinCardPool(cardPoolRef) || isInnateCardPool(cardPoolRef))
			{
				return true;
			}

			if (isCreatingCardPool(cardPoolRef))
			{
				return true;
			}

			string path = getCardPoolPath(cardPoolRef);
			return isLocalCardPoolPath(path);
		}

		/// <summary>
		///     检查卡池是否是最新的本地卡池
		/// </summary>
		public bool isLocalCardPoolRefExists(ICardPoolReference cardPoolRef)
		{
			if (cardPoolRef == null)
			{
				return false;
			}

			var loacalPoolInfo = game.card.getLocalCardPoolInfo(cardPoolRef.CardPoolID);
			// The reference is current only if its version equals the local pool's edit time. Any
			// other edit time means the reference points at an older or newer copy.
			return loacalPoolInfo != null && loacalPoolInfo.editTime == cardPoolRef.CardPoolVersion;
		}

		/// <summary>
		///     清除未使用的资源
		/// </summary>
		public async Task clearUnusedResources()
		{
			//获取安全外部资源
			List<string> safeImages = new List<string>();
			List<string> safeSounds = new List<string>();
			foreach (CardPoolInfo poolInfo in getLocalCardPoolInfos())
			{
				// The assets of every local pool are gathered before anything is deleted. A pool
				// that fails to load stops the cleanup, so none of its images and sounds are
				// deleted.
				var pool = (await getOrLoadCardPool(poolInfo, true)).Item2;
				if (pool != null)
				{
					safeImages.AddRange(getCardPoolImages(poolInfo, pool));
					safeSounds.AddRange(getCardPoolSounds(pool));
				}
				else
				{
					return;
				}
			}

			// 清除未使用的图片
			string imgDir = getExternalImageDirectory();
			// Only files directly inside each directory are scanned. A file is kept when its path
			// relative to the directory appears in the collected lists.
			string[] imgPaths = Directory.GetFiles(imgDir);
			for (int i = 0; i < imgPaths.Length; i++)
			{
				var path = imgPaths[i];
				var relativePath = Path.GetRelativePath(imgDir, path);
				if (!safeImages.Contains(relativePath))
				{
					File.Delete(path);
				}
			}

			// 清除未使用的声音
			string sndDir = getExternalSoundDirectory();
			string[] sndPaths = Directory.GetFiles(sndDir);
			for (int i = 0; i < sndPaths.Length; i++)
			{
				var path = sndPaths[i];
				var relativePath = Path.GetRelativePath(sndDir, path);
				if (!safeSounds.Contains(relativePath))
				{
					File.Delete(path);
				}
			}
		}

		/// <summary>
		///     分配一个以卡池名字命名的路径，防止重复
		/// </summary>
		public string allocCardPoolPathByName(CardPoolInfo cardPool)
		{
			var poolName = game.card.getCardPoolName(cardPool);
			// The name comes from getCardPoolName, and the file is placed under the persistent
			// card pool directory with the card pool extension.
			string path = Path.Combine(_persistentDataPath, cardPoolDirName, poolName + "." + cardPoolFilePostfix);
			// Example: if "Pool.ext" exists, it becomes "Pool (0).ext". If that exists too, the
			// regex reads 0 and it becomes "Pool (1).ext". Once a free name is found, the
			// remaining iterations leave the path as it is.
			for (int i = 0; i < 100; i++)
			{
				// 自增编号，直到不重复
				if (File.Exists(path))
				{
					// Throws when the path is still taken on the last of the 100 tries.
					if (i == 99)
					{
						throw new IOException("达到最大文件存储上限");
					}

					var match = Regex.Match(path, @"(?<path>.+)\s\((?<num>\d+)\)\." + cardPoolFilePostfix);
					if (match.Success)
					{
						var num = int.Parse(match.Groups["num"].Value);
						// Replaces the numbered suffix text "(n)" with "(n+1)" in the path string.
						path = path.Replace($"({num})", $"({num + 1})");
					}
					else
					{
						// The first clash inserts " (0)" just before the extension dot.
						path = path.Insert(path.LastIndexOf('.'), " (0)");
					}
				}
			}

			return path;
		}

		/// <summary>
		///     分配一个以卡池Id命名的路径，防止重复，需要保证唯一性
		/// </summary>
		public string allocCardPoolPathById(CardPoolInfo cardPool)
		{
			// No existence check is made: the same id always maps to the same file, so an existing
			// file with that id is overwritten by whoever saves to it.
			string path = Path.Combine(_persistentDataPath, cardPoolDirName, $"{cardPool.cardPoolId}.{cardPoolFilePostfix}");
			return path;
		}

		/// <summary>
		///     弹出一个报错文件已损坏的卡池
		/// </summary>
		public void showCardPoolLoadErrorDialog()
		{
			var title = game.lang._("错误");
			var text = game.lang._(CARD_POOL_LOAD_ERROR_DESC);
			// Shows a confirm dialog with a localized title and text. No callback is passed for
			// the confirm.
			game.ui.dialog.ShowConfirm(title, text, null);
		}

		public async Task fixCardPool(CardPoolInfo cardPoolInfo, CardPool cardPool)
		{
			// Old mass event action ids are mapped to the ids that replace them.
			Dictionary<int, int> massEventNodeMap = new Dictionary<int, int>
			{
				{202002, 202038},
				{202013, 202047},
				{202015, 202040},
				{202034, 202041},
				{202035, 202042},
				{202036, 202043}
			};
			// The builtin action list is captured once and shared by every node migration below.
			var builtinActions = this.builtinActionDefines;

			List<ActionGraph> collectedGraphs = new List<ActionGraph>();
			// All graphs are collected first and migrated afterwards, so the awaiting migration
			// steps run outside the synchronous graph iteration. Entry nodes are upgraded during
			// collection.
			iterateActionGraphs(cardPool, collectCardEffectGraph, collectBuffEffectGraph, collectActionDefineGraph, collectRuleGraph);
			foreach (ActionGraph graph in collectedGraphs)
			{
				await MigrateActionGraph(graph);
			}

			void collectCardEffectGraph(CardDefine card, GeneratedEffect effect)
			{
				collectEffectGraph(effect);
			}

			void collectBuffEffectGraph(BuffDefine buff, GeneratedEffect effect)
			{
				collectEffectGraph(effect);
			}

			void collectRuleGraph(GeneratedRuleLogic logic)
			{
				collectGraph(logic.graph);
			}

			void collectEffectGraph(GeneratedEffect effect)
			{
				if (effect is GeneratedActiveEffect activeEffect)
				{
					migrateEntryNode(activeEffect.entryNode);
				}
				collectGraph(effect.graph);
			}

			void collectActionDefineGraph(GeneratedActionDefine define)
			{
				collectGraph(define.graph);
			}

			void collectGraph(ActionGraph graph)
			{
				collectedGraphs.Add(graph);
			}

			async Task MigrateActionGraph(ActionGraph graph)
			{
				// Iterates over a copy of the node list, in case a migration changes the graph's
				// nodes.
				foreach (var node in graph.nodes.ToArray())
				{
					await MigrateNode(node);
				}
				// After every node is migrated, connections left invalid by the changed ports are
				// removed. The copy lets disconnect modify the connection list.
				foreach (var invalidConnection in graph.connections.OfType<InvalidNodeConnection>().ToArray())
				{
					graph.disconnect(invalidConnection);
				}
			}

			async Task MigrateNode(Node node)
			{
				if (node is ActionNode actionNode)
				{
					await RecartActionNode(actionNode);
				}
			}

			async Task RecartActionNode(ActionNode actionNode)
			{
				// Renaming runs first, so the steps that test defineRef see the resolved
				// reference.
				await RedefineActionNode(actionNode);
				MigrateActionNode_SelectCardInMassEvent(actionNode);
				MigrateActionNode_StdOptionalCard(actionNode);
				MigrateActionNode_SelectCardByRule(actionNode);
				ReplaceActionNodeCardRef(actionNode);
				ReplaceActionNode_MakeControlChoice(actionNode);
				MigrateActionNode_Builtin(actionNode);
				ReplaceActionNode_PauseTimer(actionNode);
				ReplaceActionNode_CardArrangement(actionNode);
			}

			async Task RedefineActionNode(ActionNode actionNode)
			{
				// 处理名称变更的动作
				if (!string.IsNullOrEmpty(actionNode.defineName))
				{
					var defineRef = actionNode.defineRef;
					var existCurrentActionDefine = false;
					if (defineRef != null)
					{
						IEnumerable<ActionDefine> actionDefines = null;
						// A builtin reference is checked against the builtin actions. Any other
						// reference loads its pool to see whether the define id still exists
						// there.
						if (defineRef.cardPoolId == 0)
						{
							actionDefines = builtinActions;
						}
						else
						{
							var cardPoolRef = getCardPoolReferenceInEnv(defineRef.cardPoolId, getAllCardPoolReferences());
							(_, var refCardPool) = await getOrLoadCardPool(cardPoolRef, true);
							if (refCardPool != null)
							{
								actionDefines = refCardPool.actionDefineList;
							}
						}
						if (actionDefines != null)
						{
							existCurrentActionDefine = actionDefines.Any(a => a.defineId == defineRef.defineId);
						}
					}
					// If the reference is missing or unresolved, the old name is looked up in the
					// obsolete-name lists: builtin actions first, then this pool's own actions.
					// The first match wins.
					if (!existCurrentActionDefine)
					{
						ActionReference replaceRef = null;
						// 在内置动作中搜索过期命名
						foreach(var actionDefine in builtinActions)
						{
							if (actionDefine.obsoleteNames?.Contains(actionNode.defineName) == true)
							{
								replaceRef = new ActionReference(0, actionDefine.defineId);
								break;
							}
						}
						// 在当前脚本文件里搜索过期命名
						if (replaceRef == null)
						{
							foreach(var actionDefine in cardPool.actionDefineList)
							{
								if (actionDefine.obsoleteNames?.Contains(actionNode.defineName) == true)
								{
									replaceRef = new ActionReference(actionDefine.cardPoolId, actionDefine.defineId);
									break;
								}
							}
						}
						// 名称失效，很可能是该动作在新版本里已被移除
						if (replaceRef == null)
						{
							Debug.LogError($"动作节点{actionNode.id}的名称未知：{actionNode.defineName}");
							// With no match, the node keeps its old reference and only an error is
							// logged.
							return;
						}
						Debug.LogWarning($"将动作节点{actionNode.id}过期的动作名称{actionNode.defineName}替换为{replaceRef}");
						actionNode.defineRef = replaceRef;
					}
				}
			}

			void MigrateActionNode_SelectCardInMassEvent(ActionNode actionNode)
			{
				if (actionNode.defineRef == null) { return; }
				// No target id in the map is also a key, so one node is remapped at most once even
				// though the loop continues after a match.
				foreach (var kvp in massEventNodeMap)
				{
					var localDefineId = kvp.Key;
					var targetDefineId = kvp.Value;
					if (actionNode.defineRef.isBuiltinReference(localDefineId))
					{
						// Only nodes whose event-array output is actually connected are moved to
						// the new action. An unconnected node keeps its old id.
						var hasInput =
								 actionNode.getOutputPorts<ValueOutput>()
								   .Any(o => o?.define?.type != null 
										  && typeof(IEventArg[]).IsAssignableFrom(o?.define?.type)
										  && o.connections.Count() > 0);
						if (hasInput)
						{
							actionNode.defineRef = new ActionReference(0, targetDefineId);
						}
					}
				}
			}

			void MigrateActionNode_StdOptionalCard(ActionNode actionNode)
			{
				// Every default that is still a card reference is rewritten as a define reference
				// with the same pool id and card id.
				foreach (var idl in actionNode.inputDefaultValues)
				{
					if (idl.value is CardReference defaultRef)
					{
						actionNode.setInputDefaultValue(idl.name, idl.paramIndex, new DefineReference(defaultRef.cardPoolId, defaultRef.cardId));
					}
				}
			}

			void MigrateActionNode_SelectCardByRule(ActionNode actionNode)
			{
				if (actionNode.defineRef.isBuiltinReference(106002))
				{
					var defineParam = actionNode.getInputDefaultValue("buffDefine");
					// An old plain-int buff id is turned into a reference within the pool being
					// fixed, using cardPoolInfo's id.
					if (defineParam is int defineId)
					{
						actionNode.setInputDefaultValue("buffDefine", new DefineReference(cardPoolInfo.cardPoolId, defineId));
					}
				}
			}

			/// <summary>
			/// Older checkers have no target type, and older files link the entry's target output
			/// under its old name: those links move to the first target port.
			/// </summary>
			void migrateEntryNode(ActiveEntryNode entryNode)
			{
				if (entryNode != null)
				{
					upgradeActiveEntryTargets(entryNode);
				}
			}

			/// <summary>
			/// A builtin node whose define does not match its reference (the steps above change only
			/// the reference) gets its define from the builtin pool, and its links and defaults move
			/// to the new ports.
			/// </summary>
			void MigrateActionNode_Builtin(ActionNode actionNode)
			{
				var defineRef = actionNode.defineRef;
				if (defineRef == null || !isBuiltinCardPool(defineRef.cardPoolId))
				{
					return;
				}
				// Returns early when the node's define is already the builtin define with the
				// referenced id. Without this check, nodes that need no change would be
				// re-defined.
				if (actionNode.define != null && isBuiltinCardPool(actionNode.define.cardPoolId) && actionNode.define.defineId == defineRef.defineId)
				{
					return;
				}
				var define = builtinActions.FirstOrDefault(a => a.defineId == defineRef.defineId);
				if (define == null)
				{
					Debug.LogError($"动作节点{actionNode.id}引用的内置动作{defineRef}不存在");
					return;
				}
				actionNode.define = define;
				// Re-defines the node so its ports follow the new define, before links and
				// defaults are carried over by migrateNodePorts.
				actionNode.Define();
				migrateNodePorts(actionNode);
			}
		}

		/// <summary>
		///     序列化
		/// </summary>
		public byte[] serializeCardPool(CardPoolInfo cardPoolInfo, CardPool cardPool)
		{
			var seriCardPoolInfo = new SerializableCardPoolInfo(cardPoolInfo);
			var seriCardPool = new SerializableCardPool(cardPool);
			return serializeCardPool(seriCardPoolInfo, seriCardPool);
		}

		/// <summary>
		///     序列化
		/// </summary>
		public byte[] serializeCardPool(SerializableCardPoolInfo seriCardPoolInfo, SerializableCardPool seriCardPool)
		{
			var infoBuff = JsonHelper.toBytes(seriCardPoolInfo);
			var poolBuff = JsonHelper.toBytes(seriCardPool);
			// The layout mirrors what parseCardPoolInfo(Stream) and tryParseCardPoolBytesStream
			// read: a 5-byte header, the info bytes, then the pool bytes. Example: a 300-byte info
			// and a 2000-byte pool give 2305 bytes.
			var datas = new byte[5 + infoBuff.Length + poolBuff.Length];
			datas[0] = (byte) 'z';
			datas[1] = (byte) 'p';
			// The info length is written as a 16-bit value at offset 2. The readers use
			// BitConverter.ToInt16 at the same offset.
			BitConverter.GetBytes((short) infoBuff.Length).CopyTo(datas, 2);
			// The readers skip byte 4, so its value is not read back.
			datas[4] = 146;
			infoBuff.CopyTo(datas, 5);
			poolBuff.CopyTo(datas, 5 + infoBuff.Length);
			return datas;
		}

		/// <summary>
		///     初始化与卡池相关的东西
		/// </summary>
		void onAwake_CardPool()
		{
			// Every subclass of GeneratedEffect and PropModifier in all loaded assemblies gets a
			// BSON class map, so these subtypes can be serialized and deserialized.
			var allAssemblies = System.AppDomain.CurrentDomain.GetAssemblies();
			foreach (Assembly assembly in allAssemblies)
			{
				var allTypes = assembly.GetTypes();
				foreach (var type in allTypes)
				{
					if (type.IsSubclassOf(typeof(GeneratedEffect)) || type.IsSubclassOf(typeof(PropModifier)))
					{
						// Types that already have a map are skipped, so running this more than
						// once does not register a type twice.
						if (!BsonClassMap.IsClassMapRegistered(type))
						{
							var b = new BsonClassMap(type);
							b.AutoMap();
							BsonClassMap.RegisterClassMap(b);
						}
					}
				}
			}
		}

		/// <summary>
		///     序列化文件并保存为json（很低效的保存方式，推荐用二进制保存）
		/// </summary>
		Task saveSerializableCardPoolToJson(string path, SerializableCardPoolInfo seriCardPoolInfo, SerializableCardPool seriCardPool)
		{
			if (!JsonHelper.isInited)
			{
				JsonHelper.init();
			}

			// The text reader takes the pool info from the first line only, so the info JSON is
			// written without pretty printing.
			var prettyPrint = false;
			return game.fileManager.saveFile(path,
				JsonHelper.toJson(seriCardPoolInfo, prettyPrint),
				JsonHelper.toJson(seriCardPool, prettyPrint)
			);
		}

		/// <summary>
		///     序列化文件并保存为字节码（最高效的保存方式）
		/// </summary>
		Task saveSerializableCardPoolToBytes(string path, SerializableCardPoolInfo seriCardPoolInfo, SerializableCardPool seriCardPool)
		{
			var datas = serializeCardPool(seriCardPoolInfo, seriCardPool);
			return game.fileManager.saveFile(path, datas);
		}

		/// <summary>
		///     解析新版卡池的json数据
		/// </summary>
		CardPool parseCardPool_v2(string json, long cardPoolID)
		{
			var cardPool = JsonHelper.fromJson<SerializableCardPool>(json);
			// The skin merge runs before conversion, so the converted pool only sees the
			// main-language skins and the localized string table.
			fixSerializableCardPool(cardPool);
			var tempPool = cardPool.toCardPool(cardPoolID, game, GraphTypes.getTypeByName);
			return tempPool;
		}

		/// <summary>
		///     解析v0.3版卡池的json数据
		/// </summary>
		CardPool parseCardPool_v1(string json, long cardPoolID)
		{
			// Pools at v0.3 and versionNumber 1 are deserialized into the current serializable
			// shape and then converted. They do not go through the skin merge.
			CardPoolConvertor cardPoolConvertor = new CardPoolConvertor(cardPoolID, JsonHelper.fromJson<SerializableCardPool>(json), game, GraphTypes.getTypeByName);
			return cardPoolConvertor.Convert();
		}

		/// <summary>
		///     解析v0.1版卡池的json数据
		/// </summary>
		CardPool parseCardPool_v0_12(string json)
		{
			return JsonHelper.fromJson<CardPool>(json);
		}

		/// <summary>
		///     解析v0.0版卡池的数据
		/// </summary>
		CardPool parseCardPool_v0_0(string[] lines)
		{
			CardPool cardPool = new CardPool();
			if (lines.Length != 0 && !string.IsNullOrEmpty(lines[0]))
			{
				try
				{
					cardPool.cardDefineList.AddRange(JsonHelper.fromJson<CardDefine[]>(lines[0]));
				}
				catch (System.Exception e)
				{
					throw new FormatException($"反序列化卡池卡牌失败：{e}", e);
				}
			}

			if (lines.Length > 1 && !string.IsNullOrEmpty(lines[1]))
			{
				try
				{
					cardPool.cardSkinList.AddRange(JsonHelper.fromJson<CardSkinData[]>(lines[1]));
				}
				catch (System.Exception e)
				{
					throw new FormatException($"反序列化卡池卡牌皮肤失败：{e}", e);
				}
			}

			if (lines.Length > 3 && !string.IsNullOrEmpty(lines[3]))
			{
				try
				{
					cardPool.buffDefineList.AddRange(JsonHelper.fromJson<GeneratedBuffDefine[]>(lines[3]));
				}
				catch (System.Exception e)
				{
					throw new FormatException($"反序列化卡池增益失败：{e}", e);
				}
			}

			if (lines.Length > 4 && !string.IsNullOrEmpty((lines[4])))
			{
				try
				{
					cardPool.buffSkinList.AddRange(JsonHelper.fromJson<BuffSkin[]>(lines[4]));
				}
				catch (System.Exception e)
				{
					throw new FormatException($"反序列化卡池增益皮肤失败：{e}", e);
				}
			}

			return cardPool;
		}

		/// <summary>
		///     修复无效的皮肤数据
		/// </summary>
		void removeInvalidSkins(CardPool cardPool)
		{
			// Drops card skins whose id matches no card define, and buff skins whose buffId
			// matches no buff define.
			cardPool.cardSkinList.RemoveAll(skin => { return !cardPool.cardDefineList.Exists(c => c.id == skin.id); });
			cardPool.buffSkinList.RemoveAll(skin => { return !cardPool.buffDefineList.Exists(b => b.id == skin.buffId); });
		}

		/// <summary>
		///     修复序列化卡池
		/// </summary>
		void fixSerializableCardPool(SerializableCardPool serializablePool)
		{
			var seriPool = serializablePool;

			var cardSkinList = seriPool.cardSkinList;
			var buffSkinList = seriPool.buffSkinList;
			// Skin lists may be null here, so the language list falls back to empty sequences. The
			// card skin loop below is skipped for a null list; the buff skin loop enumerates
			// buffSkinList directly.
			var langs = (cardSkinList?.Select(s => s._language) ?? Enumerable.Empty<string>()).Concat(buffSkinList?.Select(s => s.language) ?? Enumerable.Empty<string>());

			// The default main language is used when there are no skins. After selection, zh_cn
			// holds whichever language was chosen, not necessarily this one.
			string zh_cn = "zh-Hans";
			if (langs.Count() > 0)
			{
				// 选出使用最多的语言作为主语言
				var cardSkinsWithLang = cardSkinList?.GroupBy(s => s._language).ToArray();
				var buffSkinsWithLang = buffSkinList.GroupBy(s => s.language).ToArray();

				// Picks the language used by the most skins and breaks ties in favour of
				// "zh-Hans". Example: 3 "en", 3 "zh-Hans" and 1 "ja" gives "zh-Hans"; 4 "en" and 3
				// "zh-Hans" gives "en".
				zh_cn = langs.GroupBy(k => k).OrderByDescending(g => g.Count()).ThenBy(g => g.Key == zh_cn ? 0 : 1).FirstOrDefault()?.Key;
			}

			var mainLang = zh_cn;

			// 将所有的多语言重新加到同一个对象
			if (cardSkinList != null)
			foreach (var cardSkinGroup in cardSkinList.GroupBy(s => s._id).Distinct().ToArray())
			{
				foreach (var skinIdGroup in cardSkinGroup.GroupBy(s => s._skinId))
				{
					// The main skin is the one in the chosen language, or the first skin of the
					// group when none uses it. Its texts become the keys for the other
					// translations.
					var mainSkin = skinIdGroup.FirstOrDefault(s => s._language == zh_cn) ?? skinIdGroup.FirstOrDefault();
					var name = mainSkin._name;
					var subname = mainSkin._subname;
					var desc = mainSkin._desc;
					var socketName = mainSkin._imagePath;
					foreach (var skin in skinIdGroup)
					{
						// Skins with no language or the main language stay in the list. Every
						// other skin is folded into the table and removed.
						if (string.IsNullOrEmpty(skin._language) || skin._language == zh_cn)
						{
							continue;
						}

						// 分割多语言文本
						setGlobalLocKeyValue(name, skin._language, skin._name);
						setGlobalLocKeyValue(subname, skin._language, skin._subname);
						setGlobalLocKeyValue(desc, skin._language, skin._desc);
						setGlobalLocKeyValue(socketName, skin._language, skin._imagePath);
						// Removal is safe here because the groups were built from the list before
						// the loop started.
						cardSkinList.Remove(skin);
					}
				}
			}

			// 将所有的多语言重新加到同一个对象
			foreach (int buffId in buffSkinList.Select(s => s.buffId).Distinct().ToArray())
			{
				var skinGroup = buffSkinList.Where(s => s.buffId == buffId).ToArray();
				var mainSkin = skinGroup.FirstOrDefault(s => s.language == zh_cn) ?? skinGroup.FirstOrDefault();
				var name = mainSkin.name;
				var desc = mainSkin.desc;
				var socketName = mainSkin.imagePath;
				foreach (var skin in skinGroup)
				{
					if (string.IsNullOrEmpty(skin.language) || skin.language == zh_cn)
					{
						continue;
					}

					// 分割多语言文本
					setGlobalLocKeyValue(name, skin.language, skin.name);
					setGlobalLocKeyValue(desc, skin.language, skin.desc);
					setGlobalLocKeyValue(socketName, skin.language, skin.imagePath);

					buffSkinList.Remove(skin);
				}
			}

			bool isMainLangCardSkin(SerializableCardSkinData skin)
			{
				return skin._language == mainLang;
			}

			bool isMainLangBuffSkin(SerializableBuffSkin skin)
			{
				return skin.language == mainLang;
			}

			void setGlobalLocKeyValue(string key, string language, string value)
			{
				// An empty main text has no key to hang translations on, so that translation is
				// dropped.
				if (string.IsNullOrEmpty(key))
				{
					return;
				}
				if (serializablePool.localizedStringList == null)
				{
					serializablePool.localizedStringList = new List<SerializableLocalizedString>();
				}
				// Entries are looked up by main-language text. Skins sharing the same main text
				// share one entry, and a later language value overwrites an earlier one.
				var item = serializablePool.localizedStringList.FirstOrDefault(s => s.value == key);
				if (item == null)
				{
					item = new SerializableLocalizedString() { value = key };
					serializablePool.localizedStringList.Add(item);
				}
				item.dictionary = item.dictionary ?? new Dictionary<string, string>();
				item.dictionary[language] = value;
			}
		}

		#endregion
	}
}
