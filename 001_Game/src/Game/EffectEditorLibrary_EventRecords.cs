using MukioI18n;
using TouhouCardEngine;
using TouhouCardEngine.Builders;
using TouhouCardEngineEditor;

namespace Game
{
    public static partial class EffectEditorLibrary
    {
        #region 常量变量字段属性等

        #region 常量

        /// <summary>
        /// EventStorageRecordVariable节点事件参数名称
        /// </summary>
        public const string EVENT_RECORD_VARIABLE_NODE_EVENT_PARAM_KEY = "record";

        /// <summary>
        /// 编辑器/事件记录_获取变量_节点名称
        /// </summary>
        [TranslateMsg("编辑器/事件记录_获取变量_节点名称")]
        public const string EDITOR_NODE_EVENT_RECORD_GET_VARIABLE = "获取事件记录变量";

        /// <summary>
        /// 编辑器/事件记录-节点名称
        /// </summary>
        [TranslateMsg("编辑器/事件记录-节点名称")]
        public const string EDITOR_NODE_NAME_CAST_EVENT_RECORD_TYPE = "转换事件记录类型";

        /// <summary>
        /// 编辑器/事件记录_事件记录类型判断_节点名称
        /// </summary>
        [TranslateMsg("编辑器/事件记录_事件记录类型判断_节点名称")]
        public const string EDITOR_NODE_EVENT_CHECK_EVENT_RECORD_TYPE = "事件记录类型判断";

        /// <summary>
        /// 编辑器/事件记录_获取本局游戏事件记录_节点名称
        /// </summary>
        [TranslateMsg("编辑器/事件记录_获取本局游戏事件记录_节点名称")]
        public const string EDITOR_NODE_EVENT_GET_EVENT_RECORDS_THIS_GAME = "获取本局游戏事件记录";

        /// <summary>
        /// 编辑器/事件记录_获取本回合事件记录_节点名称
        /// </summary>
        [TranslateMsg("编辑器/事件记录_获取本回合事件记录_节点名称")]
        public const string EDITOR_NODE_EVENT_GET_EVENT_RECORDS_THIS_TURN = "获取本回合事件记录";

        /// <summary>
        /// 编辑器/事件记录_获取前X-Y回合内的事件记录_节点名称
        /// </summary>
        [TranslateMsg("编辑器/事件记录_获取前X-Y回合内的事件记录_节点名称")]
        public const string EDITOR_NODE_EVENT_GET_EVENT_RECORDS_IN_TURNS_BEFORE = "获取前X-Y回合内的事件记录";

        /// <summary>
        /// 编辑器/事件记录_获取卡牌在某事件时的快照_节点名称
        /// </summary>
        [TranslateMsg("编辑器/事件记录_获取卡牌在某事件时的快照_节点名称")]
        public const string EDITOR_NODE_EVENT_GET_CARD_SNAPSHOT_OF_CARD_ON_EVENT = "获取卡牌在某事件时的快照";

        /// <summary>
        /// 编辑器/事件记录_参数名称
        /// </summary>
        [TranslateMsg("编辑器/事件记录_参数名称", "节点参数名称")]
        public const string EDITOR_PARAM_NAME_EVENT_RECORDS = "事件记录集合";

        #endregion

        #endregion
    }
}
