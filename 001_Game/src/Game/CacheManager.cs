/*
 * Keeps downloaded card, picture and sound resources on disk under a cache directory in Unity's
 * persistent data path, with one subdirectory per resource type. Tracked files sit in a
 * least-recently-used list, and once their total size would pass MaxSize the oldest are deleted to
 * make room. The save and read methods and the IResourceProvider stream methods first check that
 * the id resolves inside its type's directory. They then record the write or hit in the LRU list
 * and pass the I/O to the file manager or to a FileStream. Reads and size lookups use the card
 * manager's card pools and external images and sounds before the cached copy, and init must run
 * first because it sets CacheDir and builds the list from disk.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Linq;
using System.Collections.Generic;

using TouhouCardEngine;
using BJSYGameCore;
using UnityEngine;
using Controllers;
using NGettext;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

using Random = UnityEngine.Random;

namespace Game
{
	public class CacheManager : Manager, IResourceProvider
	{
		/// <summary>
		/// Size limit in bytes. Eviction in addLRU only runs while it is positive, so 0 or the -1
		/// set by OnConfigChange turns eviction off.
		/// </summary>
		public long MaxSize { get; set; }
		
		/// <summary>
		/// 缓存目录路径
		/// </summary>
		public string CacheDir { get; private set; }
		
		[SerializeField] private string dirName = "cache";
		
		/// <summary>
		/// One tracked cache file: its path, which is also its key in cacheIndexer, and the byte
		/// size counted into totalSize.
		/// </summary>
		private class FileItem
		{
			public string path;
			public long size;

			public FileItem(string path, long size)
			{
				this.path = path;
				this.size = size;
			}
		}

		/// <summary>
		/// Sum of the sizes of every tracked item. It is raised on add, lowered on eviction and
		/// reset by rebuildLRU.
		/// </summary>
		private long totalSize;
		/// <summary>
		/// Ordered by recency: the first node is the most recently added or visited file, and the
		/// last node is evicted first.
		/// </summary>
		private LinkedList<FileItem> cacheItems = new LinkedList<FileItem>();
		/// <summary>
		/// Maps a path to its list node, so a hit can move the node to the front without scanning
		/// the list.
		/// </summary>
		private Dictionary<string, LinkedListNode<FileItem>> cacheIndexer = new Dictionary<string, LinkedListNode<FileItem>>();

		[SerializeField]
		private MainManager main;

		/// <summary>
		/// CacheDir is only set here, so every other member that builds a path depends on this call
		/// running first.
		/// </summary>
		public void init()
		{
			CacheDir = Path.Combine(Application.persistentDataPath, dirName);

			prepareDirectory(ResourceTypeHelper.GetString(ResourceType.Card));
			prepareDirectory(ResourceTypeHelper.GetString(ResourceType.Pic));
			prepareDirectory(ResourceTypeHelper.GetString(ResourceType.Sound));
			rebuildLRU();
		}

		/// <summary>
		/// 获取缓存文件应保存在的路径
		/// </summary>
		/// <param name="type"></param>
		/// <param name="id"></param>
		/// <returns></returns>
		public string GetCachePath(string type, string id)
		{
			return Path.Combine(CacheDir, type, id);
		}

		/// <summary>
		/// 获取缓存文件应保存在的路径
		/// </summary>
		/// <param name="type"></param>
		/// <param name="id"></param>
		/// <returns></returns>
		public string GetCachePath(ResourceType type, string id)
		{
			return GetCachePath(ResourceTypeHelper.GetString(type), id);
		}


		public string GetCacheResourcePath(string type)
		{
			return Path.Combine(CacheDir, type);
		}


		public string GetCacheResourcePath(ResourceType type)
		{
			return GetCacheResourcePath(ResourceTypeHelper.GetString(type));
		}

		/// <summary>
		/// Rejects ids that escape the type directory before asking the file manager, so such ids
		/// report false rather than throw.
		/// </summary>
		public bool FileExists(ResourceType type, string id)
		{
			if (!isInResourceDir(ResourceTypeHelper.GetString(type), id))
			{
				return false;
			}
			return main.fileManager.isFileExist(GetCachePath(type, id));
		}

		public Task SaveCache(ResourceType type, string id, byte[] bytes)
		{
			if (!isInResourceDir(ResourceTypeHelper.GetString(type), id))
			{
				throw new InvalidDataException();
			}
			var filePath = GetCachePath(type, id);

			// The file is registered, and may evict older files, before the asynchronous write
			// starts. The returned task only covers the write.
			addLRU(filePath, bytes.Length);

			return main.fileManager.saveFile(filePath, bytes);
		}

		public Task<byte[]> ReadCache(ResourceType type, string id)
		{
			if (!isInResourceDir(ResourceTypeHelper.GetString(type), id))
			{
				throw new InvalidDataException();
			}
			var filePath = GetCachePath(type, id);

			// The hit is recorded before the read completes. Paths that were never tracked leave
			// the list unchanged.
			visitLRU(filePath);

			return main.fileManager.readBinaryFile(filePath);
		}

		public string[] GetCachePaths(ResourceType type)
		{
			var resourcePath = GetCacheResourcePath(type);

			return main.fileManager.getFiles(resourcePath, "*");
		}

		/// <summary>
		/// Delete failures are ignored, and any file still on disk is picked up again by the rescan
		/// below.
		/// </summary>
		public void ClearCache()
		{
			foreach (var item in cacheItems)
			{
				try
				{
					main.fileManager.deleteFile(item.path);
				}
				catch { }
			}

			rebuildLRU();
		}

	
		/// <summary>
		/// Only these three type names are accepted by GetResourceInfo and the IResourceProvider
		/// methods.
		/// </summary>
		public bool ResourceIsValid(string resType)
		{
			if(resType == "card" || resType == "pic" || resType == "sound")
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		
		/// <summary>
		/// Splits at the first underscore, e.g. "12_3" gives id 12 and version 3. "12_3_4" fails
		/// because "3_4" is not an int, and an id with no underscore returns false.
		/// </summary>
		public bool TryParseCardPool(string id, out long cardPoolId, out int cardPoolVersion)
		{
			cardPoolId = 0;
			cardPoolVersion = 0;
			var firstPos = id.IndexOf('_');
			if (firstPos < 0)
			{
				return false;
			}
			var idString = id.Substring(0, firstPos);
			var versionString = id.Substring(firstPos + 1);
			return (long.TryParse(idString, out cardPoolId) && int.TryParse(versionString, out cardPoolVersion));
		}

		public bool GetResourceInfo(ResourceType resType, string id, out long size)
		{
			return GetResourceInfo(ResourceTypeHelper.GetString(resType), id, out size);
		}
		
		/// <summary>
		/// Fills size with the file length and returns true when the resource is found, and returns
		/// false with size 0 for an unknown type, an escaping id or a missing file.
		/// </summary>
		public bool GetResourceInfo(string resType, string resID, out long size)
		{
			size = 0;
			if(!ResourceIsValid(resType))
			{
				return false;
			}
			if(!isInResourceDir(resType, resID))
			{
				return false;
			}
			// An external copy found through the card manager takes priority. If there is none,
			// the lookup falls through to the cache path below.
			if(resType == "card")
			{
				if(TryParseCardPool(resID, out long id, out int ver))
				{
					var cardPool = card.getCardPoolInfo(new CardPoolReference(id, ver));
					if(cardPool!=null)
					{
						string path = card.getCardPoolPath(cardPool);
						if(System.IO.File.Exists(path))
						{
							var fileinf = new FileInfo(path);
							size = fileinf.Length;
							return true;
						}
					}
				}
			}
			else if(resType == "pic")
			{
				var fileName = string.Format("{0}.jpg", resID);
				var path = card.getExternalImagePath(fileName);
				if(System.IO.File.Exists(path))
				{
					var fileinf = new FileInfo(path);
					size = fileinf.Length;
					return true;
				}
			}
			else if (resType == "sound")
			{
				var fileName = string.Format("{0}.ogg", resID);
				var path = card.getExternalSoundPath(fileName);
				if(System.IO.File.Exists(path))
				{
					var fileinf = new FileInfo(path);
					size = fileinf.Length;
					return true;
				}
			}
						
			var generalPath = GetCachePath(resType, resID);
			if(!System.IO.File.Exists(generalPath))
			{
				return false;
			}
			var file = new FileInfo(generalPath);
			size = file.Length;
			return true;
		}
		
		public long GetCacheSize()
		{
			return totalSize;
		}

		/// <summary>
		/// 重建LRU列表，RLU算法利用文件的访问日期，来判断近期没被访问的旧文件，淘汰以给新文件腾地方
		/// </summary>
		private void rebuildLRU()
		{
			// Everything under CacheDir is scanned, so files in any subdirectory are counted
			// toward totalSize.
			cacheIndexer.Clear();
			cacheItems.Clear();
			totalSize = 0;
			// Files are added oldest-access first, and each addLRU call pushes to the front, so
			// the most recently accessed file ends up at the front; a limit reached during the
			// rebuild therefore evicts from the oldest end.
			var result = Directory.EnumerateFiles(CacheDir, "*", SearchOption.AllDirectories)
				.Select(p => new FileInfo(p))
				.OrderBy(f => f.LastAccessTime);

			foreach (var fileinfo in result)
			{
				addLRU(fileinfo.FullName, fileinfo.Length);
			}
		}

		/// <summary>
		/// 添加一个lru值
		/// </summary>
		/// <param name="path"></param>
		/// <param name="size"></param>
		private void addLRU(string path, long size)
		{
			//先看是否已经存在于列表当中
			if (cacheIndexer.ContainsKey(path))
			{
				//存在
				//就相当于访问了一次
				visitLRU(path);
				// An existing entry is only moved to the front; no new node is added and totalSize
				// is not changed.
				return;
			}
			
			//删除列表尾部的文件，直到足够容纳新添加的文件
			while (totalSize + size > MaxSize && cacheItems.Count > 0 && MaxSize > 0)
			{
				//因为链表是按最近访问排序的，而LRU算法，最近访问过的就不删除
				var last = cacheItems.Last;
				// Evicted files are dropped from both the list and the index and subtracted from
				// totalSize before the delete, so a failed delete still leaves them untracked.
				var item = last?.Value;
				if(item == null)
				{
					cacheItems.RemoveLast();
					continue;
				}
				cacheIndexer.Remove(item.path);
				cacheItems.RemoveLast();
				totalSize -= item.size;
				try
				{
					File.Delete(Path.Combine(CacheDir, item.path));
				}
				catch { }
			}
			// The new node goes to the front, so the file counts as the most recently used.
			cacheIndexer[path] = cacheItems.AddFirst(new FileItem(path, size));
			totalSize += size;
		}

		/// <summary>
		/// LRU算法里的命中操作，会把字典中已叶子放到最近访问的一端
		/// </summary>
		/// <param name="path"></param>
		private void visitLRU(string path)
		{
			//如果不存在就不进行任何操作
			if (!cacheIndexer.ContainsKey(path))
			{
				return;
			}
			
			var node = cacheIndexer[path];
			cacheItems.Remove(node);
			cacheItems.AddFirst(node);
		}

		/// <summary>
		/// 动态调整缓存大小
		/// </summary>
		/// <param name="config"></param>
		private void OnConfigChange(ConfigManager.PlayerConfig config)
		{
			if (config.CacheSize<0) {
				MaxSize = -1;
				return;
			}
			// CacheSize is counted in units of 512 MiB after doubling and rounding. For example,
			// 1.5 becomes RoundToInt(3.0) = 3, which gives 3 × 512 MiB = 1,610,612,736 bytes.
			var magnification=Mathf.RoundToInt(config.CacheSize*2)*1024L*1024L*512;
			MaxSize = magnification;
		}
		
		/// <summary>
		/// Null or empty ids are refused. Both sides are resolved with GetFullPath, so an id such
		/// as "../x" that leaves the type directory fails the prefix test.
		/// </summary>
		private bool isInResourceDir(string resType, string resID)
		{
			if (string.IsNullOrEmpty(resID))
			{
				return false;
			}
			var parent = Path.GetFullPath(GetCacheResourcePath(resType));
			// The trailing separator stops a sibling directory whose name merely starts with the
			// type name from passing the prefix check.
			if (!parent.EndsWith(Path.DirectorySeparatorChar.ToString()))
			{
				parent += Path.DirectorySeparatorChar;
			}
			var path = Path.GetFullPath(Path.Combine(parent, resID));
			return path.StartsWith(parent, StringComparison.Ordinal);
		}
		
		private void prepareDirectory(string name)
		{
			var dir = Path.Combine(CacheDir, name);
			if (!Directory.Exists(dir))
			{
				Directory.CreateDirectory(dir);
			}
		}
		
		/// <summary>
		/// MaxSize only follows config changes raised after this subscription.
		/// </summary>
		protected override void onAwake()
		{
			base.onAwake();
			
			config.OnConfigChange += OnConfigChange;
		}

		#region ExternalResourceProvider

		/// <summary>
		/// Registers the declared size in the LRU list before the file exists, so older files may
		/// be evicted first. FileMode.Create truncates any existing file at that path.
		/// </summary>
		Stream IResourceProvider.OpenWriteResource(string resType, string resID, long size)
		{
			if(!ResourceIsValid(resType))
			{
				throw new InvalidDataException();
			}
			if(!isInResourceDir(resType, resID))
			{
				throw new InvalidDataException();
			}

			var parent = Path.Combine(CacheDir, resType);
			var path = Path.Combine(parent, resID);
						
			if(!Directory.Exists(parent))
			{
				Directory.CreateDirectory(parent);
			}
			addLRU(path, size);
			return new FileStream(path, FileMode.Create, FileAccess.Write);
		}

		Stream IResourceProvider.OpenReadResource(string resType, string resID)
		{
			if(!ResourceIsValid(resType))
			{
				throw new InvalidDataException();
			}
			if(!isInResourceDir(resType, resID))
			{
				throw new InvalidDataException();
			}
			
			
			// Card pools, external images and sounds are opened from the card manager's locations
			// without touching the LRU list. Only the cache fallback records a hit.
			if(resType == "card")
			{
				if(TryParseCardPool(resID, out long id, out int ver))
				{
					var cardPool = card.getCardPoolInfo(new CardPoolReference(id, ver));
					if(cardPool!=null)
					{
						string path = card.getCardPoolPath(cardPool);
						return File.OpenRead(path);
					}
				}
			}
			else if(resType == "pic")
			{
				var fileName = string.Format("{0}.jpg", resID);
				if(card.isExternalImageExists(fileName))
				{
					var path = card.getExternalImagePath(fileName);
					return File.OpenRead(path);
				}
			}
			else if (resType == "sound")
			{
				var fileName = string.Format("{0}.ogg", resID);
				if(card.isExternalSoundExists(fileName))
				{
					var path = card.getExternalSoundPath(fileName);
					return File.OpenRead(path);
				}
			}
			
			var generalPath = GetCachePath(resType, resID);
			if(!File.Exists(generalPath))
			{
				// Thrown when no external copy was returned and nothing is cached under this type
				// and id.
				throw new FileNotFoundException();
			}
			visitLRU(generalPath);
			return File.OpenRead(generalPath);
		}

		bool IResourceProvider.ResourceInfo(string resType, string resID, out long size)
		{
			return GetResourceInfo(resType, resID, out size);
		}

		#endregion

		/// <summary>
		/// Both accessors read through main on every use, so main must be assigned before they are
		/// reached.
		/// </summary>
		private ConfigManager config { get { return main.config; } }
		private CardManager card { get { return main.card; } }
	}
}
