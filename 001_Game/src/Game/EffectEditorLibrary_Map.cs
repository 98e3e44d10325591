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
        /// 编辑器-节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        public const string EDITOR_NODE_NAME_CREATE_MAP = "创建映射集合";

        /// <summary>
        /// 编辑器-节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        public const string EDITOR_NODE_NAME_SET_MAP = "设置映射";

        /// <summary>
        /// 编辑器-节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        public const string EDITOR_NODE_NAME_REMOVE_MAP = "移除映射";

        /// <summary>
        /// 编辑器-节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        public const string EDITOR_NODE_NAME_HAS_MAP = "是否存在映射";

        /// <summary>
        /// 编辑器-节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        public const string EDITOR_NODE_NAME_GET_MAP_VALUE = "获取映射值";

        /// <summary>
        /// 编辑器-节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        public const string EDITOR_NODE_NAME_GET_MAP_KEYS = "获取映射的所有键";

        /// <summary>
        /// 编辑器-节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        public const string EDITOR_NODE_NAME_GET_MAP_VALUES = "获取映射的所有值";

        /// <summary>
        /// 编辑器-参数名称
        /// </summary>
        [TranslateMsg("编辑器-参数名称", "节点参数名称")]
        public const string EDITOR_PARAM_NAME_KEY_VALUE_PAIRS = "键值对";

        /// <summary>
        /// 编辑器-参数名称
        /// </summary>
        [TranslateMsg("编辑器-参数名称", "节点参数名称")]
        public const string EDITOR_PARAM_NAME_MAP = "映射集合";

        /// <summary>
        /// 编辑器-参数名称
        /// </summary>
        [TranslateMsg("编辑器-参数名称", "节点参数名称")]
        public const string EDITOR_PARAM_NAME_KEY = "键";

        #endregion

        #endregion
    }
}
