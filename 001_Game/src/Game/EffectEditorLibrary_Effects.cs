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
        /// 编辑器-参数名称
        /// </summary>
        [TranslateMsg("编辑器-参数名称", "节点参数名称")]
        public const string EDITOR_PARAM_NAME_EFFECT = "效果";

        /// <summary>
        /// 编辑器-参数名称
        /// </summary>
        [TranslateMsg("编辑器-参数名称", "节点参数名称")]
        public const string EDITOR_PARAM_NAME_EFFECT_COLLECTION = "效果集合";

        /// <summary>
        /// 编辑器-参数名称
        /// </summary>
        [TranslateMsg("编辑器-参数名称", "节点参数名称")]
        public const string EDITOR_PARAM_NAME_EFFECT_TAG = "效果标签";

        /// <summary>
        /// 编辑器-参数名称
        /// </summary>
        [TranslateMsg("编辑器-参数名称", "节点参数名称")]
        public const string EDITOR_PARAM_NAME_EFFECT_TYPE = "效果类型";

        /// <summary>
        /// 编辑器-参数名称
        /// </summary>
        [TranslateMsg("编辑器-参数名称", "节点参数名称")]
        public const string EDITOR_PARAM_NAME_BELONGS_TO_CARD_DEFINE = "属于卡牌定义";

        /// <summary>
        /// 编辑器-节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        public const string EDITOR_NODE_NAME_THIS_EFFECT = "该效果";

        /// <summary>
        /// 编辑器-节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        public const string EDITOR_NODE_NAME_EFFECT_HAS_TAG = "效果具有标签";

        /// <summary>
        /// 编辑器-节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        public const string EDITOR_NODE_NAME_GET_EFFECT_PROPERTY = "获取效果属性";

        /// <summary>
        /// 编辑器-节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        public const string EDITOR_NODE_NAME_GET_ALL_CARD_EFFECTS = "获取卡牌的所有效果";

        /// <summary>
        /// 编辑器-节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        public const string EDITOR_NODE_NAME_GET_ALL_BUFF_EFFECTS = "获取增益的所有效果";

        /// <summary>
        /// 编辑器-节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        public const string EDITOR_NODE_NAME_GET_ALL_CARD_DEFINE_EFFECTS = "获取卡牌定义的所有效果";

        /// <summary>
        /// 编辑器-节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        public const string EDITOR_NODE_CHECK_EFFECT_TYPE = "效果类型判断";

        /// <summary>
        /// 编辑器-节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        public const string EDITOR_NODE_GET_EFFECT_TARGETS = "获取效果的合法使用目标";

        /// <summary>
        /// 编辑器-节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        public const string EDITOR_NODE_GET_EFFECT_CARD_DEFINE_OR_BUFF_DEFINE = "获取效果所属卡牌定义或增益定义";

        /// <summary>
        /// 编辑器-节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        public const string EDITOR_NODE_CHECK_EVENT_EFFECT_TYPE = "事件效果类型判断";

        /// <summary>
        /// 编辑器节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        public const string EDITOR_NODE_TRIGGER_EFFECT = "发动效果";

        /// <summary>
        /// 编辑器-参数名称
        /// </summary>
        [TranslateMsg("编辑器-参数名称", "节点参数名称")]
        public const string EDITOR_PARAM_NAME_EFFECT_TRIGGER_EVENT = "发动效果事件";

        /// <summary>
        /// 编辑器-参数名称
        /// </summary>
        [TranslateMsg("编辑器-参数名称", "节点参数名称")]
        public const string EDITOR_PARAM_NAME_IGNORE_TRIGGER_CONDITION = "忽略触发条件";

        #endregion

        #endregion
    }
}
