using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Controllers;
using TouhouCardEngine;
using UnityEngine;

namespace Game
{
    public partial class CardManager
    {
        /// <summary>
        /// 卡池文件的本地保存路径。A local path stays; a pool with no file yet (the one being
        /// created) or a downloaded one is given a path by its id in the local pool folder.
        /// </summary>
        public string getLocalCardPoolPath(string path)
        {
            if (isLocalCardPoolPath(path))
                return path;
            var cardPoolInfo = string.IsNullOrEmpty(path) ? _creatingCardPoolInfo : getCardPoolInfo(path);
            return cardPoolInfo == null ? null : allocCardPoolPathById(cardPoolInfo);
        }

        /// <summary>
        /// 把path指向的图片保存到卡池的资源中，文件名取path的文件名。When compressing, an image wider
        /// and higher than 512 is shrunk and the result is a JPG; an image that is already there
        /// and needs no change is not written again. A missing file is looked for under the other
        /// image extension, as the loaders do.
        /// </summary>
        /// <returns>是否保存成功</returns>
        public async Task<bool> saveImageFromPath(long cardPoolId, string path, bool compress)
        {
            if (string.IsNullOrEmpty(path))
                return false;
            const int maxSize = 512;
            var cardPoolRef = getLocalCardPoolReference(cardPoolId);
            var cardPoolInfo = getCardPoolInfo(cardPoolRef);
            if (cardPoolInfo == null)
                return false;
            var sourcePath = getFullResourcePath(cardPoolRef, ResourceType.Texture, path);
            var bytes = await loadResourceBytes(ResourceType.Texture, sourcePath);
            if (bytes == null && (path.EndsWith(".png") || path.EndsWith(".jpg")))
            {
                sourcePath = Path.ChangeExtension(sourcePath, path.EndsWith(".png") ? "jpg" : "png");
                bytes = await loadResourceBytes(ResourceType.Texture, sourcePath);
            }
            var texture = new Texture2D(2, 2);
            if (bytes == null || !texture.LoadImage(bytes))
            {
                Debug.LogWarning($"无法读取图片{path}");
                return false;
            }
            var savePath = Path.Combine(getCardPoolResourceDirectory(cardPoolInfo, ResourceType.Texture), Path.GetFileName(path));
            var large = texture.width > maxSize && texture.height > maxSize;
            if (sourcePath == savePath && (!compress || (!large && path.EndsWith(".jpg"))))
                return true;
            if (compress && large)
                texture = ResizeImage(texture, maxSize, maxSize);
            await game.fileManager.saveFile(savePath, compress ? texture.EncodeToJPG(90) : texture.EncodeToPNG());
            return true;
        }

        /// <summary>
        /// 修正图片资源的路径，本地化资源中的键也一起修正：backslashes become slashes, and a path
        /// into the image folder becomes relative to it, naming the existing file when the other
        /// image extension is the one on disk.
        /// </summary>
        /// <returns>修正后的路径</returns>
        public Task<string> getFixedResourcePath(List<LocalizedResource> localizedResources, string imagePathKey)
        {
            if (string.IsNullOrEmpty(imagePathKey))
                return Task.FromResult(imagePathKey);
            var dir = getExternalResourceDirectory(ResourceType.Texture);
            var path = imagePathKey.Replace('\\', '/');
            if (Path.IsPathRooted(path) && isPathInside(dir, path))
                path = Path.GetRelativePath(dir, path).Replace('\\', '/');
            if (!Path.IsPathRooted(path) && !path.isStreamingAssetsPath(out _) && !path.isResourcesPath(out _) &&
                (path.EndsWith(".png") || path.EndsWith(".jpg")) && !File.Exists(Path.Combine(dir, path)))
            {
                var other = Path.ChangeExtension(path, path.EndsWith(".png") ? "jpg" : "png");
                if (File.Exists(Path.Combine(dir, other)))
                    path = other;
            }
            CardPool.replaceLocalizedResourceKey(localizedResources, imagePathKey, path);
            return Task.FromResult(path);
        }
    }
}
