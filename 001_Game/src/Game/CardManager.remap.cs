/*
 * Walks a pool's cards and passes each image name and each action graph key through one step. That
 * step replaces an image wider and higher than 512 with a resized, saved copy, then rewrites the
 * key and its localized value and translations to the new path. A copy of the pool info is saved
 * afterwards if it is dirty.
 */
using System;
using System.Collections.Generic;
using BJSYGameCore;
using System.IO;
using System.IO.Compression;
using System.Linq;
using TouhouCardEngine;
using UnityEngine;
using System.Text;
using System.Collections;
using TouhouCardEngine.Shared;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace Game
{
	public partial class CardManager : Manager
	{
		async Task<string> remapAndCacheCardPool(Controllers.CardPoolInfo cardPoolInfo, CardPool cardPool)
		{
			var replacedImages = new Dictionary<string, string>();
			// Keeps the old key when the remap step returns empty, meaning the image was not
			// replaced; the localized lookup still uses the old key.
			Func<IEnumerable<LocalizedResource>, string, Task<string>> func = async (resources, key) =>
			{
				var oldKey = key;
				var newKey = await _remapCacheImage(key);
				if(!string.IsNullOrEmpty(newKey)){
					key = newKey;
				}
				var localized = LocalizeHelper.getLocalizedObject(resources, oldKey);
				if (localized != null)
				{
					localized.value = key;
					foreach (var e in localized.getAllLanguages())
					{
						var p = localized.getTranslation(e);
						if (p != null)
						{
							var newVal = await _remapCacheImage(p);
							if (!string.IsNullOrEmpty(newVal))
							{
								localized.setTranslation(e, newVal);
							}
						}
					}
				}
				return key;
			};
			foreach (var cardDefine in cardPool.cards.ToArray())
			{
				var newImgName = await func(
					cardDefine.imageLocalized, cardDefine.imageName
				);
				cardDefine.imageName = newImgName;
				// Walks the action nodes breadth first: node.actions holds indices into
				// cardDefine.actions, which are queued after all the top-level nodes.
				Queue<int> indexs = new Queue<int>();
				for (var i = 0; i < cardDefine.actions.Count; ++i)
				{
					indexs.Enqueue(i);
				}
				while (indexs.Count > 0)
				{
					var idx = indexs.Dequeue();
					var node = cardDefine.actions[idx];
					if (node.graph != null)
					{
						var newGraphKey =
							await func(
								cardDefine.actionsLocalized.actionGraphsLocalized, node.graph
							);
						node.graph = newGraphKey;
					}
					if (node.actions != null)
					{
						foreach (var i in node.actions)
						{
							indexs.Enqueue(i);
						}
					}
				}
			}

			Controllers.CardPoolInfo newInfo = new Controllers.CardPoolInfo(cardPoolInfo);
			if (newInfo.isDirty)
			{
				await saveCardPool(newInfo);
			}

			return isLocalCardPoolPath(newInfo.resIdentifier) ? newInfo.cardPoolName : newInfo.resIdentifier;

			async Task<string> _remapCacheImage(string imagePath)
			{
				const int maxSize = 512;
				if (string.IsNullOrEmpty(imagePath)) { return imagePath; }
				if (replacedImages.TryGetValue(imagePath, out string image))
				{
					return image;
				}
				// Stays empty for an image that fails to load or is not large, for example
				// 1024×300, whose height is under 512.
				string path = "";
				var sprite = await loadImage(cardPool, imagePath, false);

				if (sprite == null)
				{
					Debug.LogWarning($"卡图 {imagePath} 加载失败，跳过缩放检查");
				}
				else if (sprite.texture.width > maxSize && sprite.texture.height > maxSize)
				{
					var texture = ResizeImage(sprite.texture, maxSize, maxSize);
					path = await saveImage(cardPool.cardPoolId, texture, true, 90);
					Debug.Log($"卡图 {imagePath} 已缩小，新路径为 {path}");
				}
				// Empty results are cached too, so each distinct path is loaded at most once per
				// call.
				replacedImages[imagePath] = path;
				return path;
			}
		}
	}
}
