using System;
using System.Collections.Generic;
using System.IO;

namespace Game
{
    public partial class CardPool
    {
        /// <summary>
        /// 图片压缩后保存的路径，本地化资源中的键按它改写。
        /// A generated (hash-named) PNG is compressed to a JPG of the same name; any other key stays
        /// as it is.
        /// </summary>
        public static string compressGeneratedImagePath(long cardPoolId, List<LocalizedResource> localizedResources, string imagePathKey)
        {
            if (string.IsNullOrEmpty(imagePathKey) || !CardManager.isHashNamedImage(imagePathKey) || !imagePathKey.EndsWith(".png"))
                return imagePathKey;
            var path = Path.ChangeExtension(imagePathKey, "jpg");
            replaceLocalizedResourceKey(localizedResources, imagePathKey, path);
            return path;
        }

        /// <summary>
        /// Points every value and translation equal to oldKey at newKey.
        /// </summary>
        internal static void replaceLocalizedResourceKey(List<LocalizedResource> localizedResources, string oldKey, string newKey)
        {
            if (localizedResources == null || oldKey == newKey)
                return;
            foreach (var resource in localizedResources)
            {
                if (resource.value == oldKey)
                    resource.value = newKey;
                foreach (var language in resource.getAllLanguages())
                {
                    if (resource.getTranslation(language) == oldKey)
                        resource.setTranslation(language, newKey);
                }
            }
        }
    }
}
