using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Game
{
    public partial class CardManager
    {
        /// <summary>
        /// 卡池文件的本地保存路径
        /// </summary>
        public string getLocalCardPoolPath(string path)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 把path指向的图片保存到卡池的资源中
        /// </summary>
        /// <returns>是否保存成功</returns>
        public Task<bool> saveImageFromPath(long cardPoolId, string path, bool compress)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 修正图片资源的路径，本地化资源中的键也一起修正
        /// </summary>
        /// <returns>修正后的路径</returns>
        public Task<string> getFixedResourcePath(List<LocalizedResource> localizedResources, string imagePathKey)
        {
            throw new NotImplementedException();
        }
    }
}
