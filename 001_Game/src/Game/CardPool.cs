using System;
using System.Collections.Generic;

namespace Game
{
    public partial class CardPool
    {
        /// <summary>
        /// 图片压缩后保存的路径，本地化资源中的键按它改写
        /// </summary>
        public static string compressGeneratedImagePath(long cardPoolId, List<LocalizedResource> localizedResources, string imagePathKey)
        {
            throw new NotImplementedException();
        }
    }
}
