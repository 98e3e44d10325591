/*
 * Describes a replay before it is loaded: both sides' master defines, the card pools it needs to
 * play back, and its display name.
 */
using TouhouCardEngine;

namespace Game.Replays {
    /// <summary>
    /// 回放的简介：双方角色、需要的卡池、名字和文件路径
    /// </summary>
    public class ReplayMeta {
        public DefineReference playerAMasterDefRef;
        public DefineReference playerBMasterDefRef;
        public CardPoolInfoPack[] requiredCardPools;
        public string name;
        /// <summary>
        /// 回放文件的路径，不保存在文件里
        /// </summary>
        public string path;
    }
}
