using MukioI18n;
using TouhouCardEngine;
using TouhouCardEngine.Builders;

namespace Game
{
    public static partial class EffectEditorLibrary
    {
        #region 常量变量字段属性等

        #region 常量

        /// <summary>
        /// 节点名称
        /// </summary>
        [TranslateMsg("节点名称")]
        public const string EDITOR_NODE_NAME_GET_CARD_SNAPSHOT_CARD = "获取卡牌快照对应卡牌";

        /// <summary>
        /// 节点名称
        /// </summary>
        [TranslateMsg("节点名称")]
        public const string EDITOR_NODE_NAME_GET_CARD_SNAPSHOT_CARD_DEFINE = "获取卡牌快照卡牌定义";

        /// <summary>
        /// 节点名称
        /// </summary>
        [TranslateMsg("节点名称")]
        public const string EDITOR_NAME_NODE_IS_CARD_SNAPSHOT_TYPE = "卡牌快照类型判断";

        /// <summary>
        /// 节点名称
        /// </summary>
        [TranslateMsg("节点名称")]
        public const string EDITOR_NODE_NAME_CARD_SNAPSHOT_HAS_KEYWORDS = "卡牌快照关键词判断";

        /// <summary>
        /// 节点名称
        /// </summary>
        [TranslateMsg("节点名称")]
        public const string EDITOR_NODE_NAME_CARD_SNAPSHOT_GET_PROPERTY = "获取卡牌快照属性";

        /// <summary>
        /// 节点名称
        /// </summary>
        [TranslateMsg("节点名称")]
        public const string EDITOR_NODE_NAME_CARD_SNAPSHOT_GET_COST = "获取卡牌快照花费";

        /// <summary>
        /// 节点名称
        /// </summary>
        [TranslateMsg("节点名称")]
        public const string EDITOR_NODE_NAME_CARD_SNAPSHOT_GET_ATTACK = "获取卡牌快照攻击力";

        /// <summary>
        /// 节点名称
        /// </summary>
        [TranslateMsg("节点名称")]
        public const string EDITOR_NODE_NAME_CARD_SNAPSHOT_GET_MAX_LIFE = "获取卡牌快照最大生命值";

        /// <summary>
        /// 节点名称
        /// </summary>
        [TranslateMsg("节点名称")]
        public const string EDITOR_NODE_NAME_CARD_SNAPSHOT_GET_CURRENT_LIFE = "获取卡牌快照当前生命值";

        /// <summary>
        /// 节点名称
        /// </summary>
        [TranslateMsg("节点名称")]
        public const string EDITOR_NODE_NAME_CARD_SNAPSHOT_GET_OWNER = "获取卡牌快照拥有者";

        /// <summary>
        /// 节点名称
        /// </summary>
        [TranslateMsg("节点名称")]
        public const string EDITOR_NODE_NAME_CARD_SNAPSHOT_GET_ARMOR = "获取卡牌快照护甲值";

        /// <summary>
        /// 节点名称
        /// </summary>
        [TranslateMsg("节点名称")]
        public const string EDITOR_NODE_NAME_CARD_SNAPSHOT_HAS_BATTLECRY = "卡牌快照具有宣言";

        /// <summary>
        /// 节点名称
        /// </summary>
        [TranslateMsg("节点名称")]
        public const string EDITOR_NODE_NAME_CARD_SNAPSHOT_HAS_DEATHRATTLE = "卡牌快照具有遗言";

        /// <summary>
        /// 节点名称
        /// </summary>
        [TranslateMsg("节点名称")]
        public const string EDITOR_NODE_NAME_CARD_SNAPSHOT_IS_TRAP = "卡牌快照是否是陷阱";

        /// <summary>
        /// 编辑器-节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        public const string EDITOR_NODE_NAME_GET_CARD_SNAPSHOT_TAG_LIST = "获取卡牌快照标签列表";

        /// <summary>
        /// 编辑器-节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        public const string EDITOR_NODE_NAME_CARD_SNAPSHOT_HAS_TAG = "卡牌快照拥有标签";


        /// <summary>
        /// 编辑器/卡牌快照-节点名称
        /// </summary>
        [TranslateMsg("编辑器/卡牌快照-节点名称")]
        public const string EDITOR_NODE_CARD_SNAPSHOT_IS_CHARGED = "卡牌快照是否已蓄力";

        /// <summary>
        /// 编辑器/卡牌快照-节点名称
        /// </summary>
        [TranslateMsg("编辑器/卡牌快照-节点名称")]
        public const string EDITOR_NODE_CARD_SNAPSHOT_GET_CHARGED_LEVEL = "获取卡牌快照蓄力层数";

        #endregion

        #endregion
    }
}
